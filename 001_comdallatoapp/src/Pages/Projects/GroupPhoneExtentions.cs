/*
 * Lets the user pick members of a project on ProjectMember.html and start a conference call to
 * their phone numbers. The constructor loads the current project and builds the title bar, whose
 * label shows how many people are picked and whose right command submits the call. The HTML
 * reports picked users through count_change, asks to switch project through project_change and
 * opens a profile through person_info. Reload and DoLoadFinished push project and group data back
 * to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Acr.UserDialogs;
using com.dallato.app.Model.Project;
using com.dallato.app.Model.Tele;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Po;
using com.dallato.app.Service;
using com.dallato.app.ViewModel.Project;
using com.dallato.Model.Notice;
using Xamarin.Forms;

namespace com.dallato.app.Pages.Projects
{
	public partial class GroupPhoneExtentions : HybridPageExtention
	{
		TitleBar _titleBar;
		Label _lbConfirm;
		
		/// <summary>
		/// Latest selection from the page, replaced rather than merged on every count_change.
		/// </summary>
		List<SendNoticeUser> users;
		/// <summary>
		/// Project shown on the page; it is null when the current project is not found, which makes
		/// Reload send noproject.
		/// </summary>
		ProjectInfo info;

		public event EventHandler OnSelectUserFinish;

		public GroupPhoneExtentions () : base ( new TitleBar () )
		{
			try
			{
				ShowLoading = true;
				users = new List<SendNoticeUser> ();
				info = ProjectService.Instance.GetProject ( ProjectService.Instance.CurrentProjectId );
				var page = Page as HybridPage.HybridPage;
				page.CanClose = true;

				_titleBar = page.TitleView as TitleBar;
				_titleBar.IndicatorIcon = AweIcon.项目下拉指示符;
				_titleBar.Title = info == null ? "" : info.name;

				_lbConfirm = new Label () { Text = "拨打", TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand };
				_titleBar.RightView = new Frame { Padding = new Thickness ( 8, 3, 8, 3 ), HasShadow = false, BackgroundColor = Color.FromHex ( "#80b0dc" ), HorizontalOptions = LayoutOptions.EndAndExpand, Content = _lbConfirm, InputTransparent = true };

				_titleBar.LeftView = new Label () { Text = "取消" };


				// Tapping the title asks the HTML to show its project picker, and the choice comes
				// back through project_change.
				_titleBar.TitleCommand = new Command ( () =>
				{
					Device.BeginInvokeOnMainThread ( () =>
					{
						CallbackFunction ( "show_project" );
					} );

				} );

				_titleBar.RightCommand = new Command ( async () =>
				{
					Logger.Debug(users.ToString());
					// IsSubmiting blocks a second tap while a call request is pending. It is
					// cleared on the empty-selection path and after the try, so it is also cleared
					// after an exception.
					if ( IsSubmiting ) return;
					try
					{
						IsSubmiting = true;
						if ( users.Count <= 0 )
						{
							IsSubmiting = false;
							await Page.DisplayAlert ( "提示", "请选择要拨打的人员", "确定" );
							return;
						}
						IsDirty = false;
						var confCall = new ConfCall ();
						confCall.create_user_id = UserService.Instance.CurrentUserId;
						// The call is built only from the picked users' phone numbers, with the
						// current user as creator; the HTML hears back only on a success status.
						confCall.phone_nums = users.Select ( u => u.phoneNumber ).ToList ();
						var result = await NoticeService.Instance.ConfCall_Server ( confCall );

						Logger.Debug ( result.ToString () );
						Logger.Debug ( result.data.ToString () );
						if ( result.statusCode == com.dallato.app.Model.StatusCode.CODE_成功 )
						{
							CallbackFunction ( "dialPhone_callback", result.statusCode );
						}
					}
					catch ( Exception ex )
					{
						Logger.Debug ( ex.Message );
					}
					IsSubmiting = false;
				} );

			}
			catch ( Exception ex )
			{
				Logger.Debug ( ex.Message );
			}

		}

		protected override string HtmlPageFilename { get { return "ProjectMember.html"; } }

		public override void RegisterExtentions ()
		{
			RegisterCallback ( "count_change", CountChangeAction );
			RegisterCallback ( "person_info", PersonViewAction );
			RegisterCallback ( "project_change", ChangeAction );
		}

		public Action<string> ChangeAction
		{
			get
			{
				return ( data ) =>
				{
					try
					{
							long projectId = Int64.Parse(data);
							info = ProjectService.Instance.GetProject(projectId);
							_titleBar.Title = info.name;
							Reload();
							
					}
					catch(Exception ex)
					{
						Logger.Debug(ex.Message);
					}
				
				};



			}
		}
		public Action<string> PersonViewAction
		{
			get
			{
				return ( data ) =>
				{
					var extension = new My.PersonInfoExtentions ( Int64.Parse(data) );
					AppHelper.PushPage ( extension.Page,false );
				};



			}
		}

		public Action<string> CountChangeAction
		{
			get
			{
				return ( data ) =>
				{
					try
					{
						users = Deserialize<List<SendNoticeUser>> ( data );
						IsDirty = true;
						// With 3 users picked, the label shows the base text followed by "(3)"; a
						// payload that fails to deserialize resets it to the base text.
						if ( users.Count == 0 )
							_lbConfirm.Text = "拨打";
						else

							_lbConfirm.Text = "拨打(" + users.Count + ")";
					}
					catch { _lbConfirm.Text="拨打"; }

				};



			}
		}

		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			Reload ();
			// The argument 0 is passed through to GetMyProjectsViewModel as is.
			CallbackFunction ( "load_project",ProjectService.Instance.GetMyProjectsViewModel (0));
		}
		public void Reload ()
		{
			
			if ( info==null )
			{
			
				CallbackFunction ( "noproject", "" );
				return;
			}
			List<ProjectGroupViewModel> groups = ProjectService.Instance.GetProjectGroups ( info.id );
			
			
			// type is sent as "conf" together with the project fields and the project's groups
			// from ProjectService.
			CallbackFunction ( "loaddata",
				new
				{
					projectId=info.id,
					pname=info.name,
					type = "conf",
					icon_id = info.icon_id,
					membercount = info.member_count,
					groups = groups
				}
				);

		}
	}
}
