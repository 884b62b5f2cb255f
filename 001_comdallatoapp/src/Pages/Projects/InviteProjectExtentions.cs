/*
 * Shows the invite page for one project. The constructor loads the project synchronously and
 * swallows any exception. DoLoadFinished then sends the project's id, icon, QR image id and name
 * to the page.
 */
using com.dallato.app.Model.Project;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Po;
using com.dallato.app.Service;
using Xamarin.Forms;

namespace com.dallato.app.Pages.Projects
{
    public class InviteProjectExtentions : HybridPageExtention
    {
        private TitleBar _titleBar;
        private ProjectInfo _projectInfo;

        public InviteProjectExtentions(long projectId)
            : base(CreateTitleBar("加入项目", "返回", ""))
        {
            try
            {
                //获取项目信息
                _projectInfo = ProjectService.Instance.GetProject(projectId, false, false);
                ShowLoading = true;
            }
            catch
            {
            }
        }

        /// <summary>
        /// No callbacks are registered, so no page action reaches this class.
        /// </summary>
        public override void RegisterExtentions()
        {            
        }

        protected override string HtmlPageFilename
        {
            get { return "ProjectCode.html"; }
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            CallbackFunction("loaddata",
                new { _projectInfo.id, _projectInfo.icon_id, _projectInfo.qrcode_img_id, _projectInfo.name });
            
        }
    }
}
