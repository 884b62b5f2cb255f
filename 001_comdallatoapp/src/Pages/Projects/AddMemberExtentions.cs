/*
 * Collects a new project member's name, phone number and jobs from addMember.html and invites that
 * person to the project given to the constructor. The HTML page reports each field through the
 * callbacks registered in RegisterExtentions, which store the values in member, phoneNum and
 * _selectedJobs. The title bar's right command then validates them, fills in the rest of member
 * and sends it to ProjectService. Once the page has loaded, Reload pushes the position list to the
 * HTML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using com.dallato.app.Model;
using com.dallato.app.Model.Project;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Po;
using com.dallato.app.Service;
using com.dallato.app.ViewModel.Project;
using Xamarin.Forms;

namespace com.dallato.app.Pages.Projects
{
	public partial class AddMemberExtentions : HybridPageExtention
	{
		TitleBar _titleBar;
		/// <summary>
		/// Request sent to the server: projectId and adminUserId are set in the constructor, while
		/// memberName, jobIds, job_custom_titles and phoneNumber are filled in on submit.
		/// </summary>
		CreateProjectMemberModel member;

		ProjectMember _projectMember;
		string phoneNum;
		List<ProjectJob> _selectedJobs = new List<ProjectJob> ();

		public AddMemberExtentions ( long projectId )
			: base ( HybridPageExtention.CreateTitleBar ( "单个添加", "返回", "完成" ) )
		{
			try
			{
				_projectMember = new ProjectMember ();
				member = new CreateProjectMemberModel ();
				member.projectId = projectId;
				member.adminUserId = UserService.Instance.CurrentUserId;
				ShowLoading = true;
				var page = Page as HybridPage.HybridPage;
				
				_titleBar = page.TitleView as TitleBar;
				if ( _titleBar != null )
				{
					// Checks run in this order: name, phone present, phone format, at least one
					// job. Each failure hides the loading dialog before its alert and returns
					// without calling the server.
					_titleBar.RightCommand = new Command ( async() =>
					{
						try
						{
							
							UserDialogs.Instance.ShowLoading("处理中...");
							string phonePattern = "^((\\+)?86|((\\+)?86)?)0?1[34578]\\d{9}$";
							if (String.IsNullOrEmpty(member.memberName))
							{
								UserDialogs.Instance.HideLoading();
								await Page.DisplayAlert("提示","请输入姓名","确认");
								return;
							}
							else
							{
								if (String.IsNullOrEmpty(phoneNum))
								{
									UserDialogs.Instance.HideLoading();
									await Page.DisplayAlert("提示","请填写电话号码","确认");
									return;
								}
								else
								{
									bool isMatch = Regex.IsMatch(phoneNum, phonePattern);
									if (isMatch == false)
									{
										UserDialogs.Instance.HideLoading();
										await Page.DisplayAlert("提示","请输入正确的电话号码","确认");
										return;
									}
								}
							}
							if (_selectedJobs.Count <= 0)
							{
								UserDialogs.Instance.HideLoading();
								await Page.DisplayAlert ( "提示", "您没有选定组别或职位", "确认" );
								return;
							}
							// Joins ids and titles with commas and no trailing comma, so jobs with
							// ids 3 and 7 give "3,7". The first two branches do the same thing, so
							// a single job gives just its id.
							string jobIds = "";
							string title = "";
							for (int i = 0; i < _selectedJobs.Count; i++)
							{
								if (_selectedJobs.Count == 1)
								{
									jobIds = jobIds + _selectedJobs[i].JobId;
									title = title + _selectedJobs[i].JobTitle;
								}
								else if (i == _selectedJobs.Count - 1)
								{
									jobIds = jobIds + _selectedJobs[i].JobId;
									title = title + _selectedJobs[i].JobTitle;
								}
								else
								{
									jobIds = jobIds + _selectedJobs[i].JobId + ",";
									title = title + _selectedJobs[i].JobTitle + ",";
								}
							}
							Logger.Debug(title);
							member.jobIds = jobIds;
							member.job_custom_titles = title;
							// The regex allows a prefix ("+86", "86" or "0") before the 11-digit
							// number, which is its last 11 characters.
							member.phoneNumber = long.Parse(phoneNum.Substring(phoneNum.Length - 11));
							// On success, result.data is passed to UpdateProjectMember for this
							// project before the page is popped; otherwise the server's
							// statusMessage is shown and the page stays open.
							var result = await ProjectService.Instance.InvitationMember_Server ( member );
							if ( result.statusCode == com.dallato.app.Model.StatusCode.CODE_成功 )
							{
								
								await ProjectService.Instance.UpdateProjectMember ( member.projectId, result.data  );

								UserDialogs.Instance.HideLoading();
								await Page.DisplayAlert ( "提示", "邀请成功", "确认" );
								AppHelper.PopPage ( Page );

							}
							else
							{
								UserDialogs.Instance.HideLoading();
								await Page.DisplayAlert ( "提示", result.statusMessage, "确认" );
							}
						}
						catch ( Exception ex )
						{
							// Any exception in the handler, including one from the server call or
							// long.Parse, ends here with the loading dialog hidden and a toast
							// shown.
							UserDialogs.Instance.HideLoading();
							Logger.Debug ( ex.Message );
							Acr.UserDialogs.UserDialogs.Instance.WarnToast ( "错误", ex.Message, 3000 );
						}
					} );
				}
			}
			catch
			{
			}
		}

		public override void RegisterExtentions ()
		{
			RegisterCallback ( "changename_member", ChangeNameAction );
			RegisterCallback ( "changephone_member", ChangePhoneNumAction );
			RegisterCallback ( "jobsCategory_member", JobAndCategoryChangeAction );
		}

		protected override string HtmlPageFilename { get { return "addMember.html"; } }

		public Action<string> ChangeNameAction
		{
			get
			{
				return ( data ) =>
				{
					IsDirty = true;
					member.memberName = data;
				};
			}
		}
		public Action<string> ChangePhoneNumAction
		{
			get
			{
				return ( data ) =>
				{
					phoneNum = data;
				};
			}
		}
		public Action<string> JobAndCategoryChangeAction
		{
			get
			{
				return ( data ) =>
				{
					IsDirty = true;
					// Replaces the whole selection with the list the page sends; an empty list
					// makes submit stop at the no-job alert.
					_selectedJobs = Deserialize<List<ProjectJob>> ( data );
				};
			}
		}

		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			Reload ();
		}
		/// <summary>
		/// Sends the page the preselected jobs and all positions. Preselected jobs pair
		/// _projectMember's job ids by index with its job tags, and a missing tag gives an empty
		/// title. Positions are ordered by custom_id and sent as Key/Value pairs of id and
		/// code_name.
		/// </summary>
		public void Reload ()
		{
			var jobs = SysDictService.Instance.GetPositions();
			List<ProjectJob> _selectedJobs = new List<ProjectJob>();
			var lstTags = _projectMember.GetJobTags();
			var lstIds = _projectMember.GetJobIds();
			for (int i = 0; i < lstIds.Count; i++)
			{
				var jid = lstIds[i];
				ProjectJob _projectjob = new ProjectJob()
				{
					JobId = jid,
					JobTitle = lstTags.Count > i ? lstTags[i] : ""
				};
				_selectedJobs.Add(_projectjob);
			}
			var model = new { selectedID = _selectedJobs, 
				userData = jobs.OrderBy ( p => p.custom_id ).Select ( p => new { Key = p.id, Value = p.code_name } ).ToList () };
			CallbackFunction ( "loaddata", model);
		}
		/// <summary>
		/// Used both to deserialize the page's job selection and to send preselected jobs; only
		/// JobId and JobTitle are read here.
		/// </summary>
		public class ProjectJob
		{
			public long JobId { get; set; }
			public string JobName { get; set; }
			public string JobTitle { get; set; }
		}
	}
}
