/*
 * Backs the project member page (ProjectMember.html): when it finishes loading, the current
 * project's summary and member groups are pushed into the page as "loaddata". Taps from the page
 * come back through three callbacks: open a person's profile, dial a member, or (for project
 * admins) show a menu to edit the member or send a notice. A debug action shows the same load
 * payload as serialized text.
 */
using com.dallato.app.ViewModel.Project;
using System;
using System.Collections.Generic;
using XLabs.Ioc;
using XLabs.Platform.Services;
using com.dallato.app.Service;

using com.dallato.app.Model;
using com.dallato.app.Pages;
using com.dallato.app.Pages.My;
using com.dallato.app.Pages.Message;
using com.dallato.Model;
using com.dallato.app.Pages.Login;
using com.dallato.app.Pages.HybridPage;
using Acr.UserDialogs;
using com.dallato.app.Po;
using XLabs.Platform.Services.Media;
using PCLStorage;
using System.Runtime.CompilerServices;

namespace com.dallato.app.Pages.Projects
{
	public class ProjectPersonExtentions : HybridPageExtention
	{
		public ProjectPersonExtentions ()
		{
			// Page is created with its loading indicator turned on.
			this.ShowLoading = true;
		}

		public override void RegisterExtentions ()
		{
			RegisterCallback ("person_info", ShowPersonAction);
			RegisterCallback ("call_user", CallPersonAction);
			RegisterCallback ("memberAdmini", MemberAdminAction);
		}

		protected override string HtmlPageFilename { get { return "ProjectMember.html"; } }

		public Action<string> ShowPersonAction {
			get {
				return new Action<string> ((data) => {
					// Here the page sends the bare user id as text; long.Parse throws if it is not
					// a whole number.
					var person = new PersonInfoExtentions (long.Parse (data));
					AppHelper.PushPage (person.Page, false);
				});
			}
		}

		public Action<string> CallPersonAction {
			get {
				return new Action<string> ((data) => {
					// The payload is JSON matching the nested User class; the phone number is
					// dialled as the decimal text of that long.
					var user = serializer.Deserialize<User>(data);

					var phone = Resolver.Resolve<IPhoneService> ();
					phone.DialNumber (user.phoneNum.ToString());
					Logger.Debug (data);
				});
			}
		}

		/// <summary>
		/// Data is pushed only after the web page has loaded, so the page's "loaddata" handler
		/// exists when it is called.
		/// </summary>
		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();

			Reload ();
		}

		/// <summary>
		/// Does nothing when no current project is set. The tuple is sent in a fixed order (id,
		/// name, the literal "call", icon id, member count, groups), which the page script relies
		/// on. Errors while reading groups or calling the page are shown as a toast.
		/// </summary>
		public void Reload ()
		{
			var currentProject = ProjectService.Instance.GetCurrentProjectInfo ();
			if (currentProject != null) {
				try {
					var projectGroups = ProjectService.Instance.GetCurrentProjectGroups ();
					var projectData = new Tuple<long,string,string,long,int,List<ProjectGroupViewModel>> (currentProject.id, currentProject.name, "call", currentProject.icon_id, currentProject.member_count, projectGroups);
					this.CallbackFunction ("loaddata", projectData);
				} catch (Exception e) {
					UserDialogs.Instance.WarnToast (e.Message);
				}
			}
		}


        /// <summary>
        /// Only an admin of the member's project gets the menu; for anyone else the tap does
        /// nothing. The project member record is looked up before the sheet appears, so "管理编辑"
        /// edits that record, while "发通知" opens messaging to the user id. A dismissed sheet falls
        /// to default and does nothing.
        /// </summary>
        public Action<string> MemberAdminAction
        {
            get
            {
                return new Action<string>(async (data) =>
                {
                    try
                    {
                        var user = serializer.Deserialize<User>(data);

                        if (ProjectService.Instance.IsAdmin(user.projectId, UserService.Instance.CurrentUserId))
                        {
                            var pm = ProjectService.Instance.GetProjectMember(user.projectId, user.phoneNum);
                            var action = await Page.DisplayActionSheet(null, "取消", null, "管理编辑", "发通知");

                            switch (action)
                            {
                                case "取消":
                                    return;
                                case "管理编辑":
                                    var pme = new ProjectMemberEditExtentions(pm);
                                    AppHelper.PushPage(pme.Page, false);
                                    return;
                                case "发通知":
                                    var me = new MessageExtentions(user.userId);
                                    AppHelper.PushPage(me.Page, false);
                                    return;
                                default:
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Exposes a single debug action, "data", handled by DoDebugAction.
        /// </summary>
        protected override string[] DebugActions()
        {
            return new[] { "data" };
        }

        /// <summary>
        /// Builds the same tuple as Reload but shows it serialized in a text page instead of
        /// sending it to the web page; with no current project it toasts and stops.
        /// </summary>
        protected override void DoDebugAction(string action)
        {
            if (action == "data")
            {
                var currentProject = ProjectService.Instance.GetCurrentProjectInfo();
                if (currentProject == null)
                {
                    UserDialogs.Instance.WarnToast("没有可用项目");
                    return;
                }

                var projectGroups = ProjectService.Instance.GetCurrentProjectGroups();
                var projectData = new Tuple<long, string, string, long, int, List<ProjectGroupViewModel>>(currentProject.id, currentProject.name, "call", currentProject.icon_id, currentProject.member_count, projectGroups);

                AppHelper.PushPage(new TextViewPage(serializer.Serialize(projectData)), false);
            }

        }

        /// <summary>
        /// Shape of the JSON the page sends for "call_user" and "memberAdmini".
        /// </summary>
        public class User
        {
            public long userId { get; set; }
            public long projectId { get; set; }
            public long phoneNum { get; set; }
        }
    }

}
