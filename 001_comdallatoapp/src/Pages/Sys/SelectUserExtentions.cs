/*
 * Runs the ProjectMember.html hybrid page for choosing which project members get a notice. The
 * constructor seeds the users already chosen and the project, then builds a title bar with the
 * project name, a confirm badge showing the count, and commands that open the project picker or
 * finish. The web page reports the selection through count_change, opens a profile through
 * person_info and switches project through project_change. When loading finishes, the page gets
 * the member groups, the project list and the users chosen earlier. Confirm needs a selection,
 * raises OnSelectUserFinish with the args and pops the page.
 */
using System;
using System.Collections.Generic;
using com.dallato.app.Service;
using Xamarin.Forms;
using com.dallato.Model.Notice;

namespace com.dallato.app.Pages.Sys
{
	public class SelectUserExtentions:HybridPageExtention
	{
		TitleBar _titleBar;
		private Label _lbConfirm;
		#region 属性

		/// <summary>
		/// 选择用户EventArgs
		/// </summary>
		public class SelectUserEventArgs : EventArgs
		{
			public string SelectedUsers { get; set; }
			public Po.ProjectInfo projectInfo {get;set;}
		}
		#endregion

		#region 构造函数
		/// <summary>
		/// A null or empty noticeUser gives an empty starting selection.
		/// </summary>
		public SelectUserExtentions(List<SendNoticeUser> noticeUser = null, long projectId = 0) : base (new TitleBar())
		{
			try {
				this.ShowLoading = true;
                
				selectUsers = new List<SendNoticeUser> ();
				if (noticeUser != null && noticeUser.Count > 0) {
					selectUsers = noticeUser;
				}
				var myPage = this.Page as Pages.HybridPage.HybridPage;
				// args comes from a field initializer, so it already exists here although it is
				// declared lower down.
				args.projectInfo = ProjectService.Instance.GetProject (projectId, false, false);
				_titleBar = myPage.TitleView as TitleBar;



				_lbConfirm = new Label {
					TextColor = Color.White,
					HorizontalOptions = LayoutOptions.CenterAndExpand,
				};
				// The label shows the starting count, e.g. two users already chosen give "确认(2)".
				if (selectUsers.Count == 0) {
					_lbConfirm.Text = "确认";
				} else {
					_lbConfirm.Text = "确认(" + selectUsers.Count + ")";
				}
				// With no project found, the title is left empty.
				_titleBar.Title = args.projectInfo == null ? "" : args.projectInfo.name;
				_titleBar.IndicatorIcon = AweIcon.项目下拉指示符;
				// InputTransparent keeps taps from stopping at the badge, so they reach the title
				// bar's right area.
				_titleBar.RightView = new Frame {
					Padding = new Thickness (8,3,8,3),
					HasShadow = false,
					BackgroundColor = Color.FromHex("#80b0dc"),
					HorizontalOptions = LayoutOptions.EndAndExpand,
					InputTransparent = true,
					Content = _lbConfirm

				};

				_titleBar.LeftView = new Label {
					Text = "返回",
				};
				//配置标题上的事件
				_titleBar.TitleCommand = new Command (() => {
					// Asks the web page to show its project picker.
					Device.BeginInvokeOnMainThread (() => {
						CallbackFunction ("show_project");
					});
				});
				_titleBar.RightCommand = new Command (() => {
					Device.BeginInvokeOnMainThread (async () => {
						// An empty or null selection blocks confirm; count_change sets it to null
						// when the list is empty.
						if (string.IsNullOrEmpty (args.SelectedUsers)) {
							await Page.DisplayAlert ("提示", "请选择通知人员", "确定");
							return;
						}
						if(OnSelectUserFinish != null)
							OnSelectUserFinish (this, args);
						
						AppHelper.PopPage (Page);
					});
				});
			} catch {
			}
		}

		#endregion

		private SelectUserEventArgs args = new SelectUserEventArgs();

		public event EventHandler OnSelectUserFinish;

		protected override string HtmlPageFilename {
			get { return "ProjectMember.html"; }
		}

		public override void RegisterExtentions ()
		{
			
			RegisterCallback ("count_change", CountChangeAction);
			RegisterCallback ("person_info", PersonViewAction);
			RegisterCallback ("project_change", ChangeAction);
		}
		public Action<string> ChangeAction {
			get {
				return (data) => {


					try {
						// A value that fails to parse is logged and leaves the state as it was.
						var projectId = long.Parse(data);

						// The chosen users are cleared only when the project really changes.
						if(args.projectInfo == null || args.projectInfo.id != projectId)
							selectUsers = new List<SendNoticeUser>();
						args.projectInfo = ProjectService.Instance.GetProject (projectId, false, false);
						_titleBar.Title = args.projectInfo.name;
						_lbConfirm.Text = "确认";
						Reload ();
					} catch (Exception e) {
						Logger.Debug(e.Message);
					}
                    
				};
			}

		}

		public Action<string> PersonViewAction {
			get {
				return (data) => {
					// The data is a person id, which opens that person's profile page on top.
					var person = new My.PersonInfoExtentions (long.Parse (data));
					AppHelper.PushPage (person.Page, false);
				};
			}
		}

		public Action<string> CountChangeAction {
			get {
				return (data) => {
                    
					// The raw string is kept as the result even if it fails to parse below; only
					// the label falls back to no count. An empty list clears it again.
					args.SelectedUsers = data;
					Logger.Debug (args.SelectedUsers);
					IsDirty = true;
					try {
						var users = Deserialize<List<SendNoticeUser>> (data);
						if (users.Count == 0) {
							args.SelectedUsers = null;
							_lbConfirm.Text = "确认";
						} else {
							_lbConfirm.Text = "确认(" + users.Count + ")";
						}
					} catch {
						_lbConfirm.Text = "确认";
					}
				};
			}
		}
		private List<SendNoticeUser> selectUsers;
		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();      
			Reload ();
			// Without a project, 0 is sent as the id.
			var projectId = args.projectInfo == null ? 0 : args.projectInfo.id;
			CallbackFunction ("load_project", ProjectService.Instance.GetMyProjectsViewModel(projectId) );

			// Sends the users chosen earlier so the page can mark them as selected.
			CallbackFunction ("selectuser_callback",  new{selectUsers = this.selectUsers, projectId = projectId});
            
		}
		public void Reload ()
		{
			// Without a project, the page is told "noproject" and no group data is sent.
			if (args.projectInfo == null) {
				CallbackFunction ("noproject", "");
				return;
			}
            
			var groups = ProjectService.Instance.GetProjectGroups (args.projectInfo.id);
            
			CallbackFunction ("loaddata", new {
				id = args.projectInfo.id,
				name = args.projectInfo.name,
                    page = "select",
				icon_id = args.projectInfo.icon_id,
				member_count = args.projectInfo.member_count,
				groups = groups
			});
		}
	}
}
