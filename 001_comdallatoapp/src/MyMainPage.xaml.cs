/*
 * Main content page that hosts a hybrid web view under a custom title bar, which offers logout on
 * the left and shows the app version on the right.
 */
using System;
using System.Xml.Serialization;
using Xamarin.Forms;
using com.dallato.app.Service;
using com.dallato.app.Po;
using XLabs.Forms.Controls;
using XLabs.Web;

namespace com.dallato.app
{
    public partial class MyMainPage : ContentPage
    {
        public MyMainPage()
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            Padding = 0;

            // Device.OnPlatform runs the first action on iOS and the second on Android; on iOS the
            // web view's height is copied from its container on every resize and truncated to a
            // whole number.
            Device.OnPlatform(()=>{
                slWebView.SizeChanged += (s, e) =>
                {
                    webView.HeightRequest = (int)(this.slWebView.Height);
                };
            }, ()=>{
                webView.VerticalOptions = LayoutOptions.FillAndExpand;
            });

            titleBar.LeftView = new Label
            {
                Text = "退出登录",
            };

            titleBar.LeftCommand = new Command(async () => {
                // Logout runs only when the user confirms the dialog; cancelling leaves the
                // session as it is.
                var isQuit = await this.DisplayAlert("退出登录", "您确认要退出吗？", "确认", "取消");
                if (isQuit)
                {
                    AppHelper.Logout();
                }
            });

            string version = AppHelper.Version;
            // The suffix shows whether HTML caching is enabled: "(P)" when on, "(T)" when off.
            if (ConfigService.Instance.HtmlCache)
            {
                version += "(P)";
            }
            else
            {
                version += "(T)";
            }
            titleBar.RightView = new Label
            {
                Text = version,
                HorizontalOptions =LayoutOptions.EndAndExpand
            };
        }

        /// <summary>
        /// Exposes the XAML-defined web view so other code can drive it.
        /// </summary>
        public HybridWebView WebView
        {
            get
            {
                return this.webView;
            }
        }
            
    }
}
