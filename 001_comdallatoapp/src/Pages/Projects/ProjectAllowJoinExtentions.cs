/*
 * Runs the Selectjob.html hybrid page where a pending join request is approved by choosing jobs
 * and, if wanted, changing the person's name. The constructor loads the join request, fills an
 * AllowJoinModel and attaches the approval to the title bar's confirm command. The web page
 * reports each change through the "onJob_change" and "allow_changename" callbacks, which update
 * the model. When loading finishes, Reload sends the positions and the request back through
 * "loaddata". On confirm the code validates the input, calls the server, updates the project
 * members, marks the related message confirmed and pops the page.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using com.dallato.app.Po;
using System.Linq;
using com.dallato.app.Model.Project;
using com.dallato.app.Service;
using Acr.UserDialogs;
using com.dallato.app.Service.Api;

namespace com.dallato.app.Pages.Projects
{
	public class ProjectAllowJoinExtentions:HybridPageExtention
	{
		AllowJoinModel allowJoin;
		ProjectJoinRequest _joinRequest;
		/// <summary>
		/// Empty until the web page reports jobs; confirm refuses to go on while it is empty.
		/// </summary>
		List<ProjectJob> _jobs = new List<ProjectJob>();
		#region 属性
		public class ProjectJob{
			public long JobId{ get; set;}
			public string JobName{ get; set;}
			public string JobTitle{ get; set;}
		}

		public class SelectJobEventArgs : EventArgs
		{
			public List<ProjectJob> Jobs { get; set; }
		}
		#endregion
		#region 字段
		TitleBar _titleBar;
		#endregion

		public event EventHandler OnFinishSelectJobs;

		public ProjectAllowJoinExtentions(long joinRequestId,long messageId=0) : base(CreateTitleBar("选择组别", "取消", "确定"))
		{
			
			// The model starts with the requester's name, which the page can then replace through
			// allow_changename.
			_joinRequest = ProjectService.Instance.GetJoinRequest (joinRequestId);
			allowJoin = new AllowJoinModel {
				join_request_id = joinRequestId,
				agree_user_id = UserService.Instance.CurrentUserId,
				personName = _joinRequest.person_name
			};
			ShowLoading = false;
			try{
				// If the host page or its title bar can't be found, the empty catch below drops
				// the error and confirm stays unwired.
				var myPage = this.Page as Pages.HybridPage.HybridPage;
				_titleBar = myPage.TitleView as TitleBar;
				if(_titleBar!=null){
					
					_titleBar.RightCommand = new Command (async () => {
						// The loading dialog opens before validation, so each early return must
						// hide it.
						UserDialogs.Instance.ShowLoading("处理中...");

						if (string.IsNullOrEmpty (allowJoin.personName)) {
							UserDialogs.Instance.HideLoading();
							await Page.DisplayAlert ("提示", "请输入姓名", "确认");
							return;
						}
						if (_jobs.Count <= 0) {
							UserDialogs.Instance.HideLoading();
							await Page.DisplayAlert ("提示", "您没有选定组别或职位", "确认");
							return;
						}
						try {
							var result = await ProjectService.Instance.AllowJoin_Server(allowJoin);
							// On success the member list is updated before the message is
							// confirmed and the page closes.
							if (result.statusCode == Model.StatusCode.CODE_成功) {
								await ProjectService.Instance.UpdateProjectMember(_joinRequest.project_id, result.data);
								// messageId defaults to 0; when no message is found, the confirm
								// step is skipped.
								var message = ProjectMessageService.Instance.GetMessage(messageId);
								if(message!=null)
									ProjectMessageService.Instance.MessageConfirmed(message,true);
								DoCloseEventHandler ();
								AppHelper.PopPage (Page);
								UserDialogs.Instance.HideLoading();
							} else {
								// A failed status shows the server's own status message as a
								// toast.
								UserDialogs.Instance.HideLoading();
								UserDialogs.Instance.WarnToast(result.statusMessage,null,3000);
							}
						} catch (Exception ex) {
							UserDialogs.Instance.HideLoading();
							Common.ExceptionToastHelper.Toast(ex);
						}

					});
				}
			}catch{
			}


		}

		protected override string HtmlPageFilename {
			get { return "Selectjob.html"; }
		}
        
		public override void RegisterExtentions ()
		{
			RegisterCallback ("onJob_change", ChangeJobAction);
			RegisterCallback ("allow_changename", AllowChangeNameAction);

		}

		public Action<string> AllowChangeNameAction {
			get {
				return (data) => {
					IsDirty = true;
					allowJoin.personName = data;
				};
			}
		}

		public Action<string> ChangeJobAction {
			get {
				return (data) => {
					try {
						// Each callback replaces the whole selection, so the page must send the
						// full list every time.
						_jobs = serializer.Deserialize<List<ProjectJob>>(data);

						// Builds lists that end with a comma: jobs 3 and 7 give "3," and then
						// "3,7,".
						allowJoin.job_ids = "";
						allowJoin.job_titles = "";
						foreach (var job in _jobs) {
							allowJoin.job_ids += job.JobId + ",";
							allowJoin.job_titles += job.JobTitle + ",";
						}

					} catch (Exception e) {
						Logger.Debug(e.Message);
					}
                    
				};
			}
		} 

		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			// Data is sent again each time the HTML finishes loading.
			Reload ();
		}

		public void Reload ()
		{
			// Positions are sent sorted by custom_id as Key/Value pairs of id and name.
			var data = new {
					jobs = SysDictService.Instance.GetPositions().OrderBy(p=> p.custom_id).Select(p=> new { Key = p.id, Value = p.code_name }).ToList(),
					join_request = _joinRequest
        	};
		
        		
			CallbackFunction ("loaddata",data);
		}
	}
}
