/*
 * Edits one project member on MemberEdit.html and saves the changes through ProjectService. Page
 * callbacks write the edited name, role, manager flag and phone-hiding flag straight into the held
 * ProjectMember. When the jobs picker returns a selection, SelectJobs turns it into comma-joined
 * id and title strings on the same object. The title bar's right command sends the member with
 * PutProjectMember and closes the page only on success. When loading finishes, Reload sends the
 * member and its matched positions to the page.
 */
using System;
using Xamarin.Forms;
using com.dallato.app.Service;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Po;
using System.Linq;
using System.Collections.Generic;
using com.dallato.app.Model;
using Acr.UserDialogs;
using com.dallato.app.Pages.My;
using com.dallato.app.Model.Po;
using com.dallato.app.Model.Project;
using com.dallato.app.Pages.Message;

namespace com.dallato.app.Pages.Projects
{

    public class ProjectMemberEditExtentions : HybridPageExtention
    {
        /// <summary>
        /// Null when the page's title view is not a TitleBar; the save command is then never
        /// attached.
        /// </summary>
        TitleBar _titleBar;

        private ProjectMember _projectMember;

        /// <summary>
        /// Last selection returned by the jobs picker, handed back when the picker is reopened so
        /// earlier picks carry over; null until the first selection.
        /// </summary>
        List<ProjectMemberJobsExtentions.ProjectJob> temporaryJobs;

        /// <summary>
        /// The member may be null, as after a failed lookup; Reload then sends noprojectmember
        /// instead of data.
        /// </summary>
        public ProjectMemberEditExtentions(ProjectMember pm) : base(HybridPageExtention.CreateTitleBar(
                    "编辑成员",
                    "取消",
                    "完成"))
        {
            _projectMember = pm;
            ShowLoading = false;
            try {
                _titleBar = (Page as HybridPage.HybridPage) .TitleView as TitleBar;
                if (_titleBar != null) {
                    _titleBar.RightCommand = new Command(async () =>
                    {
                        // The update time is stamped just before sending, so the page can be
                        // popped only after the server reports CODE_成功.
                        _projectMember.update_time = DateTime.Now;
                        var result = await ProjectService.Instance.PutProjectMember(_projectMember);
                        if (result.statusCode != StatusCode.CODE_成功) {
                            // On failure the page stays open with the edits still held in
                            // _projectMember, so saving can be tried again.
                            UserDialogs.Instance.WarnToast("错误", result.statusMessage, 3000);
                        } else {
                            DoCloseEventHandler();
                            AppHelper.PopPage(Page);
                        }
                    });
                }

            } catch {

            }

        }

        protected override string HtmlPageFilename
        {
            get {
                return "MemberEdit.html";
            }
        }

        public override void RegisterExtentions()
        {
            RegisterCallback("name_change", NameChangeAction);
            RegisterCallback("myJobs", MyJobsAction);

            RegisterCallback("hidephone_change", HidePhoneAction);
            RegisterCallback("isManager_change", IsManagerAction);
            RegisterCallback("isAdmin_change", IsAdminAction);
        }

        public Action<string> NameChangeAction {
            get {
                return new Action<string>((data) =>
                {
                    // An empty name is ignored and the stored name kept; unlike the other field
                    // handlers, this one does not set IsDirty.
                    if (!"".Equals(data)) {
                        _projectMember.name = data;
                    }
                }
                );
            }
        }

        public Action<string> MyJobsAction {
            get {
                return new Action<string>((data) =>
                {
                    // Passing temporaryJobs lets the picker show the last unsaved selection rather
                    // than only the member's stored job ids.
                    var view = new ProjectMemberJobsExtentions(_projectMember.id,temporaryJobs);
                    // SelectJobs runs only when the picker confirms with at least one job in its
                    // list.
                    view.OnFinishSelectJobs += SelectJobs;
                    AppHelper.PushPage(view.Page, true);
                }
                );
            }
        }

        public Action<string> IsManagerAction {
            get {
                return new Action<string>((data) =>
                {
                    IsDirty = true;
                    // The page sends the flag as text that bool.Parse reads, such as "true" or
                    // "False".
                    _projectMember.is_manager = bool.Parse(data);
                }
                );
            }
        }

        public Action<string> IsAdminAction {
            get {
                return new Action<string>((data) =>
                {
                    IsDirty = true;
                    var isAdmin = bool.Parse(data);
                    if (isAdmin) {
                        // Admin maps to 管理员 and non-admin to 普通用户; any other stored role is
                        // overwritten either way.
                        _projectMember.role = (byte)ProjectMemberRole.管理员;
                    } else {
                        _projectMember.role = (byte)ProjectMemberRole.普通用户;
                    }
                }
                );
            }
        }

        public Action<string> HidePhoneAction {
            get {
                return new Action<string>((data) =>
                {
                    IsDirty = true;
                    _projectMember.hide_phone_num = bool.Parse(data);
                }
                );
            }
        }


        /// <summary>
        /// Builds comma-separated id and title strings in selection order. For example, jobs (3,
        /// "A") and (7, "B") give job_ids "3,7" and job_custom_titles "A,B"; a single job gets no
        /// comma.
        /// </summary>
        void SelectJobs(object sender, EventArgs e)
        {
            try {

                var jobidStr = "";
                var jobTitleStr = "";
                // Event args of any other type make the as-cast yield null; the resulting
                // exception is swallowed and the member is left unchanged.
                var roles = (e as ProjectMemberJobsExtentions.SelectJobEventArgs).Jobs;
                temporaryJobs = roles;
                for (int i = 0; i < roles.Count; i++) {
                    if (roles.Count == 1) {
                        jobidStr += roles[i].JobId;
                        jobTitleStr += roles[i].JobTitle;
                    } else {
                        if (i == roles.Count - 1) {
                            jobidStr += roles[i].JobId;
                            jobTitleStr += roles[i].JobTitle;
                        } else {
                            jobidStr += roles[i].JobId;
                            jobidStr += ",";
                            jobTitleStr += roles[i].JobTitle;
                            jobTitleStr += ",";
                        }
                    }
                }
                _projectMember.job_ids = jobidStr;
                _projectMember.job_custom_titles = jobTitleStr;
                IsDirty = true;
                CallbackFunction("selectJobs_callback", roles);
            } catch {

            }

        }


        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            Reload();
        }


        public void Reload()
        {
            if(_projectMember == null){
				CallbackFunction("noprojectmember", "");
                return;
            }

			var roleList = SysDictService.Instance.GetPositions();

			var jobIds = _projectMember.GetJobIds();
            // Only positions whose id is among the member's job ids are kept, in the order
            // GetPositions returns them rather than the member's order; JobTitle is left unset.
            var myJob = roleList.Where(p=>jobIds.Contains(p.id)).Select(p=> new ProjectJob() { JobId = p.id, JobName = p.code_name }).ToList();

			CallbackFunction("loaddata", new {
				ProjectMember = _projectMember,
				Jobs = myJob
			});
        }

        /// <summary>
        /// Same shape as ProjectMemberJobsExtentions.ProjectJob but a separate type, so a list of
        /// one cannot be passed as the other.
        /// </summary>
        public class ProjectJob
        {
            public long JobId { get; set; }

            public string JobName { get; set; }

            public string JobTitle { get; set; }
        }


    }
}
