/*
 * Chooses the first screen and routes page navigation for the app. The App constructor shows
 * HomePage when UserService has a positive CurrentUserId and the login page otherwise. AppHelper
 * keeps static state that every page shares: the navigation root page, the home page, and the
 * version and token strings. Pages are pushed and popped through AppHelper, which ignores a second
 * push or pop arriving within about a second of the previous one. PushPage, PopPage and PopToRoot
 * all go through the page stored by SetNavigationPage, so that page has to be set before they can
 * navigate.
 */
using com.dallato.app.Model;
using com.dallato.app.Pages;
using com.dallato.app.Pages.Login;
using com.dallato.app.Service;
using com.dallato.app.Service.Api;
using com.dallato.Service;
using PCLStorage;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace com.dallato.app
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            // Secure storage is cleared only when the cache version reads -1. The next line then
            // sets it to 1, so if that 1 is read back on a later start the clear is skipped.
            if (HtmlCacheService.Instance.CurrentVersion == -1) {
                SecureStorageService.Instance.Clear();
            }

            HtmlCacheService.Instance.CurrentVersion = 1;

            // Only the login branch stores its page as AppHelper's navigation root here.
            if (UserService.Instance.CurrentUserId > 0) {
                XgService.Instance.RegisterToken();
                MainPage = new NavigationPage(new HomePage());
            } else {

                var login = new LoginExtentions();
                AppHelper.SetNavigationPage(login.Page);
                MainPage = new NavigationPage(login.Page); 
            }
        }
    }

    public static class AppHelper
    {
        private static Page _navigationPage;
        private static HomePage _homePage;
        private static string _version;
        private static string _xgToken;

        public static void SetNavigationPage(Page page)
        {
            _navigationPage = page;
        }

        public static Page RootPage
        {
            get { return _navigationPage; }
        }

        /// <summary>
        /// Repeats the constructor's start-up choice against the running Application and replaces
        /// MainPage, so it reflects the current user id at the time of the call.
        /// </summary>
        public static void StartApp()
        {
            if (UserService.Instance.CurrentUserId > 0) {
                XgService.Instance.RegisterToken();
                Application.Current.MainPage = new NavigationPage(new HomePage());
            } else {
                var login = new LoginExtentions();
                AppHelper.SetNavigationPage(login.Page);
                Application.Current.MainPage = new NavigationPage(login.Page); 
            }
        }

        /// <summary>
        /// The access token and XgToken are cleared before the server log-off is awaited. On
        /// Android, MainPage is then replaced with a fresh login page; other platforms push a login
        /// page built with false onto the current navigation root.
        /// </summary>
        public static async void Logout()
        {
            UserService.Instance.AccessToken = null;
            XgToken = null;

            await XgService.Instance.LogoffToken_Server();
            if(Device.OS == TargetPlatform.Android){
                var login = new LoginExtentions();
                AppHelper.SetNavigationPage(login.Page);
                Application.Current.MainPage = new NavigationPage(login.Page);
            }else{
                var login = new LoginExtentions(false);
                AppHelper.PushPage(login.Page);
            }   
        }

        public static Size ScreenSize { get; set; }

        public static HomePage HomePage
        {
            get { return _homePage; }
            set { _homePage = value; }
        }

        public static string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public static string XgToken
        {
            get { return _xgToken; }
            set { _xgToken = value; }
        }

        /// <summary>
        /// Throttle flag shared by PushPage and PopPage. It is set false when a navigation starts
        /// and set back to true by a one-shot timer one second later, so a double tap within that
        /// second does nothing.
        /// </summary>
        private static bool _canDoNext = true;

        public static void PushPage(Page page,bool isModal=false)
        {
            try{
                if(_canDoNext){
                    _canDoNext = false;
                    if(isModal){                        
                        _navigationPage.Navigation.PushModalAsync(page);
                    }else{
                        _navigationPage.Navigation.PushAsync(page);
                    }

                    Device.StartTimer(TimeSpan.FromSeconds(1),()=>{
                    _canDoNext = true;
                    return false;
                    });
                }

                }catch(Exception e){
                    // Navigation exceptions are logged and not rethrown, so callers never see
                    // them.
                    Logger.Debug(e.Message);
                }
        }

        public static void PopToRoot()
        {
            _navigationPage.Navigation.PopToRootAsync();
        }

        public static void PopPage(Page page)
        {
            try{
            if(_canDoNext){
                _canDoNext = false;
                // The page is closed with PopModalAsync only when it is the top of a non-empty
                // modal stack. Any other page pops the normal navigation stack instead.
                if(_navigationPage.Navigation.ModalStack.Count>0 &&_navigationPage.Navigation.ModalStack.Last()==page){
                _navigationPage.Navigation.PopModalAsync();                
                }else{
                _navigationPage.Navigation.PopAsync();
                }
            Device.StartTimer(TimeSpan.FromSeconds(1),()=>{
                    _canDoNext = true;
                    return false;
                    });
            }
            }catch(Exception e){
                Logger.Debug(e.Message);
            }
        }

        public static void ShowTextView(string text)
        {            
            var page = new TextViewPage(text);
            AppHelper.PushPage(page,true);
        }
    }
}
