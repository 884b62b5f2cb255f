/*
 * Drives the project switcher page, which binds five page callbacks to actions that switch to,
 * apply for, create, manage or view a project, and pushes the user's project list to the page
 * whenever loading finishes. Each time the page appears, it subscribes once to project-info and
 * project-member change messages from ProjectService. The first such message unsubscribes its own
 * handler and reloads the list through DoLoadFinished. Project ids arrive from the page as strings
 * and are parsed with long.Parse before use.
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
	public class ProjectChangeExtentions : HybridPageExtention
	{
		public ProjectChangeExtentions()
		{
			ShowLoading = false;
			try
			{
                Page.Appearing += Page_Appearing;
			}
			catch
			{
			}
		}

        /// <summary>
        /// Each subscription removes itself inside its own handler, so one change triggers one
        /// reload, and the next Appearing subscribes again. Both message types lead to the same
        /// reload, and neither payload is read.
        /// </summary>
        void Page_Appearing(object sender, EventArgs e)
        {
            MessagingCenter.Subscribe<ProjectService, ProjectInfo>(this, MessagingConstans.Message_ProjectService_ProjectInfoChanged, (data, projectInfo) =>
            {
                MessagingCenter.Unsubscribe<ProjectService, ProjectInfo>(this, MessagingConstans.Message_ProjectService_ProjectInfoChanged);
                DoLoadFinished();
            }, null);
            MessagingCenter.Subscribe<ProjectService, ProjectMember>(this, MessagingConstans.Message_ProjectService_ProjectMemberChanged, (data, projectMember) =>
            {
                MessagingCenter.Unsubscribe<ProjectService, ProjectMember>(this, MessagingConstans.Message_ProjectService_ProjectMemberChanged);
                DoLoadFinished();
            }, null);
        }

        public override void RegisterExtentions()
        {
			// Each name is paired with the value of its property getter, a fresh Action<string>
			// that receives the page's data string.
			RegisterCallback("change_project", ChangeAction);
			RegisterCallback("apply_project", ApplyAction);
			RegisterCallback("create_project", CreateAction);
			RegisterCallback("manage_project", ManageAction);
            RegisterCallback("detail_project", DetailProjectAction);
		}

		protected override string HtmlPageFilename
		{
			get
			{
				return "projectSwitch.html";
			}
		}

		public void GetProjectList()
		{
		}

		public override void DoLoadFinished()
		{
			base.DoLoadFinished();
			Device.BeginInvokeOnMainThread(() =>
			{
				// The 0 argument is passed to GetMyProjectsViewModel as given; the list is pushed
				// to the page on the main thread.
				CallbackFunction("loaddata", ProjectService.Instance.GetMyProjectsViewModel(0));
			});
		}

		public Action<string> ChangeAction
		{
			get
			{
				return new Action<string>((data) =>
				{
					try
					{
						// A non-numeric or empty id makes long.Parse throw before
						// ChangeCurrentProject runs; the catch only logs it, so the page stays
						// open and the current project is unchanged.
						var projectId = long.Parse(data);
						ProjectService.Instance.ChangeCurrentProject(projectId);
						// A successful switch pops this page, returning to the page beneath it.
						AppHelper.PopPage(this.Page);
					}
					catch (Exception e)
					{
						Logger.Debug(e.Message);
					}
				});
			}
		}

		public Action<string> ApplyAction
		{
			get
			{
				return new Action<string>((data) =>
				{
					// The data string is ignored here; apply and create both build a fresh
					// extension and push its page with false as PushPage's second argument.
					var projectListView = new ApplyProjectExtentions();
					AppHelper.PushPage(projectListView.Page, false);
				}
					);
			}
		}

		public Action<string> CreateAction
		{
			get
			{
				return new Action<string>((data) =>
				{
					var projectListView = new CreateProjectExtentions();
                    AppHelper.PushPage(projectListView.Page, false);
				}
					);
			}
		}

		public Action<string> ManageAction
		{
			get
			{
				return new Action<string>((data) =>
				{
					try
					{
						var projectManageView = new ProjectManageExtentions(long.Parse(data));
						AppHelper.PushPage(projectManageView.Page, false);
					}
					catch (Exception e)
					{
						Logger.Debug(e.Message);
					}
				}
					);
			}
		}
        public Action<string> DetailProjectAction
        {
            get
            {
                return new Action<string>((data) =>
                {
                    try
                    {
                        // The role passed to the detail page is the literal "admin" for every
                        // project opened from this list.
                        var role = "admin";
                        var projectDetailView = new DetailProjectExtentions(long.Parse(data), role);
                        AppHelper.PushPage(projectDetailView.Page, false);
                    }
                    catch (Exception e)
                    {
                        Logger.Debug(e.Message);
                    }
                }
                    );
            }
        }
	}
}
