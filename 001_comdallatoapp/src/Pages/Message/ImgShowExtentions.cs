/*
 * Opens a hybrid HTML page that displays images, handing it an image list and the selected image
 * id. The constructor only stores the two values. Once the page reports that loading has finished,
 * Reload sends them through the "loaddata" callback. The page's "close_pic" callback pops this
 * page off the navigation stack.
 */
using Acr.UserDialogs;
using System;
using Xamarin.Forms;
using com.dallato.app.Service.Api;
using Xamarin.Forms.Xaml;
using com.dallato.app.Po;
using com.dallato.app.Service;
using XLabs.Serialization;
using XLabs.Caching;
using com.dallato.app.Pages.Projects;

namespace com.dallato.app.Pages.Message
{
    public class ImgShowExtentions : HybridPageExtention
    {
        long _currentImgId;
        string _imglist;
        public ImgShowExtentions(string imglist, long currentImgId)
        {
            _imglist = imglist;
            _currentImgId = currentImgId;
            ShowLoading = true;
        }
        protected override string HtmlPageFilename
        {
            get
            {
                return "imgShow.html";
            }
        }

        public override void RegisterExtentions()
        {
            RegisterCallback("close_pic", ClosePicAction);
        }

        public Action<string> ClosePicAction
        {
            get
            {
                return (data) =>
                {
                    AppHelper.PopPage(Page);
                };
            }
        }
        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            Reload();
        }
        public void Reload()
        {
            // The image list string is forwarded unchanged, and cid carries the image id given to
            // the constructor.
            CallbackFunction("loaddata", new { imgs= _imglist,cid=_currentImgId});
        }
    }
}
