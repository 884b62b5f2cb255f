/*
 * Lets the user pick jobs for one project member on Job.html and reports the pick back to the page
 * that opened it. The member is loaded by id, falling back to an empty ProjectMember when the
 * lookup throws or returns null. An earlier unsaved selection can be passed in to seed _jobs. The
 * on_change callback replaces _jobs with the deserialized list, and confirming in the title bar
 * raises OnFinishSelectJobs with that list and pops the page. Reload shows _jobs when it holds
 * entries, otherwise the member's stored job ids and tags.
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
using com.dallato.app.Model.Project;
using com.dallato.app.Pages.Message;

namespace com.dallato.app.Pages.Projects
{

    public class ProjectMemberJobsExtentions : HybridPageExtention
    {

        private ProjectMember _projectMember;

        private TitleBar _titleBar;

        public event EventHandler OnFinishSelectJobs;
        /// <summary>
        /// Current selection; it starts empty unless seeded by the constructor and is replaced
        /// whole on each on_change.
        /// </summary>
        List<ProjectJob> _jobs = new List<ProjectJob>();

        public ProjectMemberJobsExtentions(long projectMemberId, List<ProjectJob> temporaryJobs = null) : base(HybridPageExtention.CreateTitleBar(
                    "选择组别",
                    "取消",
                    "确定"))
        {

            try {
                if (temporaryJobs != null) {
                    _jobs = temporaryJobs;
                }
                _projectMember = ProjectService.Instance.GetProjectMember(projectMemberId);
                if (_projectMember == null)
                    _projectMember = new ProjectMember();
            } catch {
                _projectMember = new ProjectMember();
            }
            ShowLoading = false;
            try {
                _titleBar = (Page as HybridPage.HybridPage) .TitleView as TitleBar;
                if (_titleBar != null) {
                    _titleBar.RightCommand = new Command(async () =>
                    {
                        Logger.Debug(_jobs.Count+"");
                        Logger.Debug( _projectMember.job_ids);
                        // Confirming is refused only when there is neither a stored job id string
                        // nor a new selection.
                        if(string.IsNullOrEmpty(_projectMember.job_ids)&&_jobs.Count<=0){
                            await Page.DisplayAlert("提示", "您没有选定组别或职位", "确认");
                            return;
                        }
                        // With stored job ids but no new picks, the page pops without raising the
                        // event, so the opener keeps its current values.
                        if(_jobs.Count>0){
                            OnFinishSelectJobs.Invoke(this, new SelectJobEventArgs(){
                                Jobs = _jobs
                            });
                        }

                        AppHelper.PopPage(this.Page);
                    });
                }

            } catch {

            }

        }

        protected override string HtmlPageFilename
        {
            get {
                return "Job.html";
            }
        }

        public override void RegisterExtentions()
        {
            RegisterCallback("on_change", ChangeJobsAction);
        }

        public Action<string> ChangeJobsAction {
            get {
                return new Action<string>((data) =>
                {
                    try {
                        IsDirty = true;
                        var list = serializer.Deserialize<List<ProjectJob>>(data);
                        // An empty list also clears the stored ids, so confirming after
                        // deselecting everything reaches the empty-selection alert.
                        if(list.Count<=0){
                            _projectMember.job_ids = "";
                        }
                        _jobs = list;
                    } catch (Exception e) {
                        Logger.Debug(e.Message);
                    }
                });
            }
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            Reload();
        }

        public void Reload()
        {
			var list = SysDictService.Instance.GetPositions().ToList();
            var projectPositionJobs = new List<ProjectJob>();
            if(_jobs.Count>0&&_jobs!=null){
                projectPositionJobs = _jobs;
            }else{
                // Tags pair with ids by position; with ids [4, 9] and tags ["X"], job 9 gets an
                // empty title.
                var tags = _projectMember.GetJobTags();
                var ids = _projectMember.GetJobIds();
    			for (int i = 0; i < ids.Count; i++)
    			{
                    var id = ids[i];
    				var pos = new ProjectJob {
                        JobId = id,
                        JobTitle = tags.Count>i?tags[i]:""
                    };
    				projectPositionJobs.Add(pos);
    			}
            }

			CallbackFunction("loaddata", new {
                myJobs = projectPositionJobs,
				jobs = list.OrderBy(p => p.custom_id).Select(p => new { jobTitle = p.code_name, id = p.id }).ToList()
			});
        }

        public class ProjectJob
        {
            public long JobId { get; set; }

            public string JobName { get; set; }

            public string JobTitle { get; set; }
        }

        public class SelectJobEventArgs : System.EventArgs
        {
            public List<ProjectJob>Jobs { get; set; }
        }
    }
}
