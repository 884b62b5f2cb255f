/*
 * Shows a project's members on ProjectMember.html and routes taps on members to profile, edit or
 * notification pages. The project is fetched once in the constructor, and its name becomes the
 * title. Reload sends the project id, name, icon and the project's groups to the page. Each time
 * the page appears, it subscribes to member-change messages; the first message for this project
 * unsubscribes and reloads, while changes for other projects leave the subscription in place.
 * Member actions receive JSON deserialized into a CreateProjectMemberModel holding a project id
 * and phone number.
 */
using System;
using Xamarin.Forms;
using com.dallato.app.Service;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Po;
using com.dallato.app.Model;
using Acr.UserDialogs;
using com.dallato.app.Pages.My;
using com.dallato.app.Model.Project;
using com.dallato.app.Pages.Message;

namespace com.dallato.app.Pages.Projects
{
    public class ProjectMemberManageExtentions : HybridPageExtention
    {
        TitleBar _titleBar;

        private long _projectId;

        private ProjectInfo _projectInfo;

        public ProjectMemberManageExtentions(long projectId) : base(HybridPageExtention.CreateTitleBar(
                    "取消",
                    "完成",
                    ""))
        {
            _projectId = projectId;
            ShowLoading = false;
            // This subscription is attached before the lookup below, so a failed fetch still
            // leaves reloading on member changes in place.
            Page.Appearing += Page_Appearing;
            try {
                _projectInfo = ProjectService.Instance.GetProject(_projectId, false, false);
                _titleBar = (Page as HybridPage.HybridPage) .TitleView as TitleBar;
                if (_titleBar != null) {
                    // A failed project lookup is swallowed here, leaving _projectInfo null; Reload
                    // then sends the project id alone.
                    _titleBar.Title = _projectInfo.name;
                }
            } catch {

            }

        }

        public override void RegisterExtentions()
        {
			RegisterCallback("manage_user", ManageUserAction);
			RegisterCallback("memberAdmini", MemberAdminAction);	
			RegisterCallback("person_info", PersonViewAction);
        }

        protected override string HtmlPageFilename
        {
            get {
                return "ProjectMember.html";
            }
        }

        public void GetProjectList()
        {
        }

        void Page_Appearing(object sender, EventArgs e)
        {
            MessagingCenter.Subscribe<ProjectService, ProjectMember>(this, MessagingConstans.Message_ProjectService_ProjectMemberChanged, (data, projectMember) =>
            {
                if (projectMember.project_id == _projectId) {
                    MessagingCenter.Unsubscribe<ProjectService, ProjectMember>(this, MessagingConstans.Message_ProjectService_ProjectMemberChanged);
                    DoLoadFinished();
                }
            }, null);
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();            
            Device.BeginInvokeOnMainThread(()=>{
                Reload();
            });
        }


        public void Reload()
        {
            // Groups are read fresh on each reload, while the name and icon come from the
            // constructor's single fetch.
            var pgs = ProjectService.Instance.GetProjectGroups(_projectId);
			CallbackFunction("loaddata", new
			{
				ProjectId = _projectId,
				Name = _projectInfo == null ? "" : _projectInfo.name,
                HasPrivilege = "admin",
                Icon = _projectInfo == null ? 0 : _projectInfo.icon_id,
				ProjectGroups = pgs
			});
        }

        public Action<string> PersonViewAction
		{
			get
			{
				return new Action<string>((data) =>
				{
					var personInfoView = new PersonInfoExtentions(long.Parse(data));
					AppHelper.PushPage(personInfoView.Page, false);
				}
					);
			}
		}

		public Action<string> ManageUserAction
		{
			get
			{
				return new Action<string>((data) =>
				{
					// The member is looked up by project id and phone number; if that lookup
					// returns null, the edit page shows noprojectmember.
					var cPM = serializer.Deserialize<CreateProjectMemberModel>(data);
					var pm = ProjectService.Instance.GetProjectMember(cPM.projectId, cPM.phoneNumber);
					var userEditView = new ProjectMemberEditExtentions(pm);
					AppHelper.PushPage(userEditView.Page, false);
				}
					);
			}
		}

		public Action<string> MemberAdminAction
		{
			get
			{
				return new Action<string>(async (data) =>
				{
                    // Any failure, including a malformed data string, is logged and the tap is
                    // dropped.
                    try{
    					var cPM = serializer.Deserialize<CreateProjectMemberModel>(data);
    					// Non-admins get no action sheet, so the tap does nothing for them.
    					if (ProjectService.Instance.IsAdmin(cPM.projectId, UserService.Instance.CurrentUserId))
    					{
    						var pm = ProjectService.Instance.GetProjectMember(cPM.projectId, cPM.phoneNumber);
    						// Null is passed for the destruction button, so the sheet offers only
    						// the two actions plus cancel.
    						var action = await Page.DisplayActionSheet(null, "取消", null, "管理编辑", "发通知");
    						switch (action)
    						{
    							case "取消":
                                    break;
    							case "管理编辑":
    								var userEditView = new ProjectMemberEditExtentions(pm);
    								AppHelper.PushPage(userEditView.Page, false);
    								break;
    							case "发通知":
    								// The notification target is the member's user id only when
    								// the member's project is the current project; otherwise 0 is
    								// passed.
    								var inview = new MessageExtentions(cPM.projectId == ProjectService.Instance.CurrentProjectId ? pm.user_id : 0);
    								AppHelper.PushPage(inview.Page, false);
    								break;
    						}
    					}
                    }catch(Exception e){
                        Logger.Debug(e.Message);
                    }
				}
					);
			}
		}


        
    }

}
