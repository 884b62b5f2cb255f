/*
 * Hosts an XLabs HybridWebView in a page with no navigation bar, with an optional title view
 * placed above it. The HybridPageExtention passed in decides back-button handling: on a press,
 * multi-page content is first asked to go back, and then the extension decides whether the press
 * is consumed.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using com.dallato.app.Po;
using PCLStorage;
using XLabs.Forms.Controls;
using XLabs.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FormsContentPage = Xamarin.Forms.ContentPage;
using HtmlCache = com.dallato.app.Po.HtmlCache;

namespace com.dallato.app.Pages.HybridPage
{
    public partial class HybridPage : FormsContentPage
    {
        private int _locationHistoryLength;
        private HybridPageExtention _extention;
        private View _titleView;
        private bool _canClose;

        public HybridPage(HybridPageExtention extention, View titleView = null)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            _extention = extention;
            Device.OnPlatform(() =>
            {
                // On iOS the web view's height follows its container on each size change; on
                // Android it fills and expands instead.
                slWebView.SizeChanged += (s, e) => { webView.HeightRequest = (int)slWebView.Height; };
            }, () => { webView.VerticalOptions = LayoutOptions.FillAndExpand; });

            if (titleView != null)
            {
                _titleView = titleView;
                // Index 0 puts the title view above slMain's existing children.
                slMain.Children.Insert(0, titleView);
            }
        }

        public View TitleView
        {
            get { return _titleView; }
        }

        public HybridWebView WebView
        {
            get { return webView; }
        }

        public int LocationHistoryLength
        {
            get { return _locationHistoryLength; }
            set { _locationHistoryLength = value; }
        }

        public bool CanClose
        {
            get { return _canClose; }
            set { _canClose = value; }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override bool OnBackButtonPressed()
        {
            if (_extention.IsMultiPage)
            {
                webView.CallJsFunction("goback");
            }

            // Forms treats a true return as handled, so when OnBackButtonPress returns true this
            // method returns false and the default back navigation proceeds.
            return !_extention.OnBackButtonPress();
        }

    }
}
