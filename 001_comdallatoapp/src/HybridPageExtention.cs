/*
 * Ties a HybridWebView to the Page that hosts it. The constructors either build a HybridPage host,
 * optionally with a title view, or take a web view and page created elsewhere. Init then resolves
 * services, registers the base JavaScript callbacks and the subclass's RegisterExtentions, and
 * hooks page and web-view events. On appearing, the page is loaded once, from the local HTML
 * directory when ConfigService.HtmlCache is set and from HtmlServerRoot otherwise. Either the
 * load-finished event (iOS) or the document_loaded callback (Android) marks the page loaded and
 * runs DoLoadFinished. Repeated swipes open debug menus, and back navigation asks for confirmation
 * while IsDirty is set.
 */
using Acr.UserDialogs;
using com.dallato.app.Pages;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Properties;
using com.dallato.app.Service;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using XLabs.Forms.Controls;
using XLabs.Ioc;
using XLabs.Platform.Device;
using XLabs.Serialization;

namespace com.dallato.app
{
    /// <summary>
    /// Subclasses supply HtmlPageFilename, which is used both in the load address and as the
    /// analytics page name. They also supply RegisterExtentions, which Init calls after the base
    /// callbacks.
    /// </summary>
    public abstract class HybridPageExtention
    {
        private HybridWebView webView;
        private Page page;
        protected IJsonSerializer serializer;
        protected XLabs.Platform.Services.INetwork network;
        protected IFileHelper fileHelper;
        private bool showLoading;
        protected abstract string HtmlPageFilename { get; }
        /// <summary>
        /// Only the load-finished paths set this. Until it is true, each Appearing event starts
        /// another load, and outside debug mode so does the first right swipe of a series.
        /// </summary>
        private bool loaded = false;
        private string localFilename;

        public event EventHandler OnClose;
        public event EventHandler OnEnterSystemDebugMode;
        public event EventHandler OnEnterPageDebugMode;

        private bool isAppeared = false;
        private bool isMultiPage;
        private bool isDirty = false;
        /// <summary>
        /// Resolved as the object is constructed, before any constructor body or Init runs.
        /// </summary>
        private IOnlineAnalytics _analytics = DependencyService.Get<IOnlineAnalytics>();

        public bool ShowLoading
        {
            get { return showLoading; }
            set { showLoading = value; }
        }

		public virtual bool LocalCache
		{
			get { return true; }
		}
        /// <summary>
        /// A TitleBar title view gets BackCommand on its left button. Any other view, or null,
        /// leaves _titleBar null, so IsSubmiting changes no colours.
        /// </summary>
        public HybridPageExtention(View titleView)
        {
            var host = new HybridPage(this, titleView);

            _titleBar = titleView as TitleBar;
            if (_titleBar != null) {
                _titleBar.LeftCommand = BackCommand;
            }
            
            Init(host.WebView, host);
        }

        public HybridPageExtention()
        {
            var host = new HybridPage(this, null);
            Init(host.WebView, host);
        }
		
		public HybridPageExtention(HybridWebView webView,Page page)
        {
            Init(webView, page);
        }

        private void Init(HybridWebView webView, Page page)
        {
            this.webView = webView;
            this.page = page;
            this.serializer = Resolver.Resolve<IJsonSerializer>();
            this.network = Resolver.Resolve<IDevice>().Network;
            this.fileHelper = DependencyService.Get<IFileHelper>();
            // RegisterExtentions runs inside the base constructor, before the subclass constructor
            // body. It can therefore rely on the subclass's field initializers but not on anything
            // that subclass constructor sets.
            RegisterBaseExtentions();
            RegisterExtentions();

            page.Appearing += Page_Appearing;
            page.Disappearing += Page_Disappearing;
            webView.LeftSwipe += OnLeftSwipe;
            webView.RightSwipe += OnRightSwipe;
            webView.LoadFinished += OnLoadFinished;
            OnEnterPageDebugMode += HybridPageExtention_OnEnterPageDebugMode;
        }

		protected virtual string[] DebugActions()
        {
            return new string[]{};
        }

		protected virtual void DoDebugAction(string action)
        {
            
        }

        /// <summary>
        /// The action sheet holds five fixed labels followed by DebugActions(). The fixed labels,
        /// in order: show the page URI, ask the page for its source (the reply comes through
        /// show_page_source), eval the text of a modal editor when it closes, rerun DoLoadFinished,
        /// and reload with LoadUrl. Every other selection, including the cancel label, reaches
        /// DoDebugAction. A subclass action that reuses a fixed label is taken by the fixed branch
        /// instead.
        /// </summary>
        async void HybridPageExtention_OnEnterPageDebugMode(object sender, EventArgs e)
        {
            var actions = new List<string>();
            actions.AddRange(new string[] {"页面地址","查看源码","执行js","刷新数据","重新加载页面"});
            actions.AddRange(DebugActions());
			var selection = await Page.DisplayActionSheet("开发模式", "取消",null,actions.ToArray()); 

            switch(selection){
                case "页面地址":
                    await Page.DisplayAlert("提示",webView.Uri.AbsoluteUri,"取消");
                    break;
                case "查看源码":
                    webView.CallJsFunction("get_page_source", "show_page_source");
                    break;
                case "执行js":
                    try
                    {
                        // This local page hides the page field. Its Text is read only when the
                        // editor closes, so the eval receives the edited text.
                        var page = new TextViewPage("alert('');");
                        page.OnClose += (s, args) => {
                            webView.CallJsFunction("eval", page.Text);
                        };
                        AppHelper.PushPage(page,true);
                    }catch(Exception exception)
                    {
                        UserDialogs.Instance.WarnToast(exception.Message,null,3000);
                    }
                    break;
                case "刷新数据":
                    DoLoadFinished();
                    break;
                case "重新加载页面":
                    LoadUrl();
                    break;
                default:
                    DoDebugAction(selection);
                    break;
            }
        }

        public bool IsAppeared
        {
            get { return isAppeared; }
            set { isAppeared = value; }
        }

        private int _rightSwipeCount = 0;
        private int _leftSwipeCount = 0;

        /// <summary>
        /// Counts right swipes in a window that opens on the first swipe and lasts 5 s on iOS and 1
        /// s on Android and Windows Phone (OnPlatform order). Reaching 5 swipes in the window, or 1
        /// in debug mode, raises OnEnterSystemDebugMode and resets the count to 0.
        /// </summary>
        private void OnRightSwipe(object sender, EventArgs e)
        {
            _rightSwipeCount++;
            var swipesNeeded = 5;
            if(ConfigService.Instance.IsDebugMode) {
                swipesNeeded = 1;
            }

            if (_rightSwipeCount >= swipesNeeded)
            {
                _rightSwipeCount = 0;
                if(OnEnterSystemDebugMode!=null){
                    OnEnterSystemDebugMode(sender,e);
                }
                
            }

            // In debug mode the count was just reset to 0, so this branch is skipped and neither
            // the load retry nor the reset timer runs. Outside debug mode, the first swipe retries
            // an unfinished load and starts the one-shot reset timer.
            if (_rightSwipeCount == 1)
            {
                if (!loaded)
                {
                    LoadPage();
                }

                Device.StartTimer(TimeSpan.FromSeconds(Device.OnPlatform(5, 1, 1)), () =>
                {
                    _rightSwipeCount = 0;
                    return false;
                });
            }
        }

        /// <summary>
        /// Counts the same way as OnRightSwipe, but reaching the threshold raises
        /// OnEnterPageDebugMode, whose handler from Init shows the page debug menu. Left swipes
        /// never start a load.
        /// </summary>
        private void OnLeftSwipe(object sender, EventArgs e)
        {
            _leftSwipeCount++;
            var swipesNeeded = 5;
            if (ConfigService.Instance.IsDebugMode) {
                swipesNeeded = 1;
            }

            if (_leftSwipeCount >= swipesNeeded)
            {
                _leftSwipeCount = 0;
                if(OnEnterPageDebugMode!=null){
                    OnEnterPageDebugMode(sender,e);
                }
            }

            if (_leftSwipeCount == 1)
            {         
                Device.StartTimer(TimeSpan.FromSeconds(Device.OnPlatform(5, 1, 1)), () =>
                {
                    _leftSwipeCount = 0;
                    return false;
                });
            }
        }

        /// <summary>
        /// HtmlServerRoot and HtmlPageFilename are joined as plain strings, so the root must end
        /// with its own separator. new Uri throws UriFormatException when the result is not an
        /// absolute URI.
        /// </summary>
        public Uri Url
        {
            get
            {
                return new Uri(ConfigService.Instance.HtmlServerRoot + HtmlPageFilename);
            }
        }

        private string abortQuetion = "您确认要放弃当前操作吗？";
		private TitleBar _titleBar;
		private Color _activeColor;

        /// <summary>
        /// For a Label in the right view this is the text colour, and for a Frame the background
        /// colour. Any other view reads as Color.Default and ignores writes. The accessors
        /// dereference _titleBar, so they need the constructor that takes a TitleBar.
        /// </summary>
        protected Color RightButtonColor{
            get{
                var l = _titleBar.RightView as Label;
                if(l==null){
                    var f = _titleBar.RightView as Frame;
                    if(f==null){
                        return Color.Default;
                    }
                    return f.BackgroundColor;
                }else{
                    return l.TextColor;
                }
            }
            set{
                var l = _titleBar.RightView as Label;
                if(l==null){
                    var f = _titleBar.RightView as Frame;
                    if(f==null){
                        return;
                    }
                    f.BackgroundColor = value;
                }else{
                    l.TextColor = value;
                }
            }
        }

        /// <summary>
        /// Subclass hook. It runs each time loading is reported finished and again from the debug
        /// menu's refresh item, so it has to tolerate repeated calls.
        /// </summary>
        public virtual void DoLoadFinished()
        {
        
        }

        /// <summary>
        /// The page-source script is injected on every platform. Only the iOS branch (first
        /// OnPlatform argument) marks the page loaded and runs DoLoadFinished; on Android,
        /// DocumentLoadedAction does this. Exceptions from DoLoadFinished are swallowed.
        /// </summary>
        private void OnLoadFinished(object sender, EventArgs e)
        {
            webView.InjectJavaScript(Resources.js_get_page_souce);

            Device.OnPlatform(() =>
            {
                try
                {
                    loaded = true;
                    DoLoadFinished();
                    UserDialogs.Instance.HideLoading();
                }
                catch
                {
                }
            }, null, null, null);
        }

        private bool _isSubmiting;

        /// <summary>
        /// Setting true saves the current right-button colour and applies the submitting colour;
        /// setting false restores the saved colour. Two trues in a row save the submitting colour
        /// itself, so each true should be paired with one false.
        /// </summary>
        public bool IsSubmiting {
            get { return _isSubmiting; }
            set { 
                _isSubmiting = value;
                if (_titleBar == null)
                    return;

                if(value){
					_activeColor = RightButtonColor;
                    RightButtonColor = UIConstants.Instance.Color_TitleBar_Submiting;
                }else{
                    RightButtonColor = _activeColor;
                }
            }
        }

        /// <summary>
        /// Both icons are set to AweIcon.noicon. Each label that is not null or empty becomes a
        /// Label view: the left one in the cancel colour, the right one in the confirm colour. The
        /// left label has a default text, while the right one is empty by default, which leaves
        /// RightView unset.
        /// </summary>
        public static TitleBar CreateTitleBar(string title, string leftLabel = "返回", string rightLabel = "")
        {
            
            var titleBar = new TitleBar();
            if(titleBar!=null){
                titleBar.Title = title;
                titleBar.LeftIcon = AweIcon.noicon;
                titleBar.RightIcon = AweIcon.noicon;
            }

            if(!string.IsNullOrEmpty(leftLabel)){
                titleBar.LeftView = new Label
                {
                    Text = leftLabel,
                    TextColor = UIConstants.Instance.Color_TitleBar_Cancel,
                };
            }

            if(!string.IsNullOrEmpty(rightLabel)){
                titleBar.RightView = new Label
                {
                    Text = rightLabel,
                    TextColor = UIConstants.Instance.Color_TitleBar_Confirm,
                };
            }

            return titleBar;
        }

        /// <summary>
        /// Builds a new Command on each read. The command raises OnClose and pops the page only
        /// when OnBackButtonPress returns true. On the dirty path that method closes the page
        /// itself once the user confirms.
        /// </summary>
        protected Command BackCommand
        {
            get
            {
                return new Command(() =>
                {
                    if (OnBackButtonPress())
                    {
                        DoCloseEventHandler();
                        AppHelper.PopPage(Page);
                    }
                });
            }
        }

        public void DoCloseEventHandler()
        {
            try
            {
                if (OnClose != null)
                {
                    OnClose(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }

        /// <summary>
        /// Returns true when the page may close at once. While IsDirty is set, it returns false
        /// immediately and shows the alert on the main thread. The confirm button raises OnClose
        /// and pops the page; the other button keeps the page open.
        /// </summary>
        public virtual bool OnBackButtonPress()
        {          
            if (IsDirty)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var cancel = await Page.DisplayAlert("提示", AbortQuetion, "确认", "返回");

                    if (cancel)
                    {
                        if (OnClose != null)
                        {
                            OnClose(this, EventArgs.Empty);
                        }
                        AppHelper.PopPage(Page);
                    }
                });

                return false;
            }
            return true;
        }

        protected virtual string[] ActionSheetButtons()
        {
            return new string[] {};
        }

        /// <summary>
        /// By default the selected name is forwarded to the page's JavaScript function
        /// on_actionsheet_item_selected.
        /// </summary>
        protected virtual void OnActionSheetSelected(string name)
        {
            webView.CallJsFunction("on_actionsheet_item_selected", name);
        }

        public bool IsMultiPage
        {
            get { return isMultiPage; }
            protected set { isMultiPage = value; }
        }

        public bool IsDirty
        {
            get { return isDirty; }
            protected set
            {
                isDirty = value;
            }
        }

        public string AbortQuetion
        {
            get { return abortQuetion; }
            protected set { abortQuetion = value; }
        }

        public void CallbackFunction(string funcName, params object[] result)
        {
            webView.CallJsFunction(funcName, result);
        }

        /// <summary>
        /// Wrapping the action makes the handler run on the UI thread whatever thread the web view
        /// calls it from, so it can touch Xamarin.Forms views. Registration errors are only logged.
        /// </summary>
        public void RegisterCallback(string name, Action<string> action)
        {
            try
            {
                webView.RegisterCallback(name, GetMainThreadAction(action));
            }
            catch (Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }

        /// <summary>
        /// BeginInvokeOnMainThread only queues the call. The returned action therefore comes back
        /// before action(data) runs, and exceptions from action do not reach its caller.
        /// </summary>
        public Action<string> GetMainThreadAction(Action<string> action)
        {
            return (data) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    action(data);
                });
            };
        }

        public bool RemoveCallback(string name)
        {
            return webView.RemoveCallback(name);
        }

        public bool RemoveFunction(string name, Func<string, object[]> func)
        {
            return webView.RemoveNativeFunction(name);
        }

        /// <summary>
        /// With HtmlCache on, the page loads from fileHelper.GetHtmlDir(). The default page gets no
        /// query; a named page gets the current tick count as its query, for example the HTML
        /// directory followed by "a.html?" and the ticks. An exception while building or assigning
        /// the Uri falls back to LoadFromServer.
        /// </summary>
        protected async void LoadUrl(string pageName=null)
        {
            if (ConfigService.Instance.HtmlCache)
            {

                try
                {
                    if (string.IsNullOrEmpty(pageName))
                    {
                        webView.Uri = new Uri(fileHelper.GetHtmlDir()+ HtmlPageFilename);
                    }
                    else
                    {
                        webView.Uri = new Uri(fileHelper.GetHtmlDir()+ pageName+"?"+DateTime.Now.Ticks);
                    }
                }catch
                {
                    LoadFromServer(pageName);
                }
            }
            else
            {
                LoadFromServer(pageName);
                
            }
        }

        /// <summary>
        /// The current tick count is appended as a query, so two loads never request the same
        /// address. Errors while assigning the Uri show as a 3-second toast.
        /// </summary>
        private async void LoadFromServer(string pageName=null)
        {
            string html;
            if (string.IsNullOrEmpty(pageName))
            {
                html = Url.AbsoluteUri;
            }
            else
            {
                html = ConfigService.Instance.HtmlServerRoot + pageName;
            }

            var uri = new Uri(html + "?" + DateTime.Now.Ticks);
            
            try
            {
                webView.Uri = uri;
            }catch(Exception ex){
                UserDialogs.Instance.WarnToast(ex.Message,null,3000);
            }
        }

        /// <summary>
        /// Reports the page start to analytics on every appearance. Once loaded is true, appearing
        /// again does not reload the page.
        /// </summary>
        void Page_Appearing(object sender, EventArgs e)
        {
			_analytics.OnPageStart (HtmlPageFilename);
            isAppeared = true;
            LoadPage();
        }

        void Page_Disappearing(object sender, EventArgs e)
        {
            isAppeared = false;
			_analytics.OnPageEnd (HtmlPageFilename);
        }

        void LoadPage()
        {
            if (!loaded)
            {
                showLoading = false;
                if (showLoading)
                {
                    UserDialogs.Instance.ShowLoading("", MaskType.Gradient);
                }
                try
                {
                    LoadUrl();
                }
                catch (Exception ex)
                {
                    if (showLoading)
                    {
                        UserDialogs.Instance.HideLoading();
                    }
                    UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                }
            }
        }

        /// <summary>
        /// Handler for the document_loaded callback. It acts only on Android (second OnPlatform
        /// argument), where it marks the page loaded and runs DoLoadFinished as the counterpart of
        /// OnLoadFinished's iOS branch. The data argument is ignored.
        /// </summary>
        public Action<string> DocumentLoadedAction
        {
            get
            {
                return (data) =>
                {
                    Device.OnPlatform(null, () =>
                    {
                        try
                        {
                            loaded = true;
                            DoLoadFinished();
                            UserDialogs.Instance.HideLoading();                            
                        }
                        catch
                        {
                        }
                    }, null);
                    
                };
            }
        }

        /// <summary>
        /// Receives the page source that the debug menu's source item requests and shows it in a
        /// modal TextViewPage. Any failure is ignored.
        /// </summary>
        public Action<string> ShowPageSourceAction
        {
            get
            {
                return (data) =>
                {
                    try
                    {
                        AppHelper.ShowTextView(data);
                    }
                    catch
                    {
                    }
                };
            }
        }

        public Page Page
        {
            get { return page; }
        }

        public HybridWebView WebView
        {
            get { return webView; }
        }

        
        public Action<string> IsTopAction
        {
            get
            {
                return (data) =>
                {
                    try
                    {
                    }
                    catch
                    {
                    }
                };
            }
        }

        /// <summary>
        /// Lets page JavaScript close this page under the same one-second throttle as other PopPage
        /// calls. Unlike BackCommand, it does not raise OnClose.
        /// </summary>
        public Action<string> PopupAction
        {
            get
            {
                return (data) =>
                {
                    AppHelper.PopPage(Page);
                };
            }
        }

        /// <summary>
        /// These are the names that page scripts invoke. show_page_source is also the reply target
        /// that the debug menu's source item names.
        /// </summary>
        protected void RegisterBaseExtentions()
        {
            RegisterCallback("istop", IsTopAction);
            RegisterCallback("show_page_source", ShowPageSourceAction);
            RegisterCallback("popup", PopupAction);
            RegisterCallback("document_loaded", DocumentLoadedAction);
        }

        /// <summary>
        /// Uses the serializer resolved in Init, so it already works inside RegisterExtentions.
        /// </summary>
        protected T Deserialize<T>(string data)
        {
            return serializer.Deserialize<T>(data);
        }

        public abstract void RegisterExtentions();
    }//end class
}//end namespace
