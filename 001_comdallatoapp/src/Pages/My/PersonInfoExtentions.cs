/*
 * Shows one user's profile in a hybrid page, combining the user intro from UserService with the
 * user's membership in the current project. The constructor looks up the ProjectMember for a
 * positive user id. When the current user is an admin of the current project and the member
 * exists, it adds an edit button that opens ProjectMemberEditExtentions and reloads on close.
 * LoadData pairs each of the member's job ids with its tag and the matching position name, then
 * sends the user, the member and the job list to the page. Page callbacks dial the member's phone
 * or open a message page to the user.
 */
using Acr.UserDialogs;
using com.dallato.app.Po;
using com.dallato.app.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using XLabs.Ioc;
using XLabs.Platform.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using com.dallato.app.Model.Po;

namespace com.dallato.app.Pages.My
{
    public class PersonInfoExtentions : HybridPageExtention
    {
        /// <summary>
        /// One row of the job list sent to the page: JobName comes from the positions dictionary
        /// and JobTitle from the member's own tag.
        /// </summary>
        public class ProjectJob
        {
            /// <summary>
            /// 职务Id
            /// </summary>
            public long JobId { get; set; }

            /// <summary>
            /// 职务名称
            /// </summary>
            public string JobName { get; set; }

            /// <summary>
            /// 个人职务
            /// </summary>
            public string JobTitle { get; set; }
        }
        private TitleBar _titleBar;
        private Label _lbConfirm;

        ProjectMember pm = null;

        private long _userid;
        public PersonInfoExtentions(long userId):base(HybridPageExtention.CreateTitleBar("详细资料","返回",""))
        {

            var projectId = ProjectService.Instance.CurrentProjectId;
            bool isAdmin = ProjectService.Instance.IsAdmin(ProjectService.Instance.CurrentProjectId, UserService.Instance.CurrentUserId);
            // A userId of 0 or less skips the lookup, so pm stays null, no edit button is shown
            // and the job list stays empty.
            if (userId > 0)
            {
                pm = ProjectService.Instance.GetProjectMemberByUser(projectId, userId);
            }
            var container = Page as HybridPage.HybridPage;
            _titleBar = container.TitleView as TitleBar;
            if(isAdmin&&pm!=null)
            {
                _lbConfirm = new Label() { Text = "编辑", TextColor = Color.White, HorizontalOptions = LayoutOptions.CenterAndExpand };
                _titleBar.RightView = new Frame() { Padding = new Thickness(8, 3, 8, 3), BackgroundColor = Color.FromHex("#64a0d7"), HorizontalOptions = LayoutOptions.EndAndExpand, InputTransparent = true, HasShadow = false, Content = _lbConfirm };
                _titleBar.RightCommand = new Command(() =>
                {
                    // The member is read again when the button is tapped and stored in pm, which
                    // LoadData then uses.
                    pm = ProjectService.Instance.GetProjectMemberByUser(ProjectService.Instance.CurrentProjectId, userId);
                    var projectmemberinfo = new Projects.ProjectMemberEditExtentions(pm);
                    projectmemberinfo.OnClose += (s, e) =>
                    {
                        LoadData();
                    };
                    AppHelper.PushPage(projectmemberinfo.Page,true);
                });
            }
            // RightIcon is set to AweIcon.noicon whether or not the edit button was added.
            _titleBar.RightIcon = AweIcon.noicon;
            _userid = userId;
            
        }

        protected override string HtmlPageFilename
        {
            get
            {
                return "PersonalInfo.html";
            }
        }

        public override void RegisterExtentions()
        {
            RegisterCallback("call_user", CallPersonAction);
            RegisterCallback("message_user", MessagePersonAction);

        }


        public async void LoadData()
        {
            var all = SysDictService.Instance.GetPositions();
            string title = "";
            // The intro is fetched for _userid even when pm is null, so users outside the project
            // still get their intro.
            var info = await UserService.Instance.GetUserIntro(_userid);

            List<ProjectJob> joblist = new List<ProjectJob>();

            if (pm != null)
            {
                // Job ids and tags are paired by index, and a missing tag becomes "". For example,
                // ids [3, 7] with tags ["A"] give titles "A" and "".
                var job_ids=pm.GetJobIds();
                var job_tags = pm.GetJobTags();

                for(int i=0;i<job_ids.Count;i++)
                {
                    title = job_tags.Count > i ? job_tags[i] : "";
                    // If a job id has no matching position, First throws and the page receives no
                    // data.
                    joblist.Add(all.Where(p => p.id == job_ids[i]).Select(p => new ProjectJob() { JobId = p.id, JobTitle = title, JobName = p.code_name }).First());
                }

            }

            CallbackFunction("loaddata",new {user=info,projmember=pm,joblist=joblist });
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            LoadData();
        }
        public Action<string> CallPersonAction
        {
            get
            {
                return (data) =>
                {
                    // Uses the project member's phone, so this only works when pm was found; a
                    // person outside the current project has no number to dial.
                    if (pm != null)
                        Resolver.Resolve<IPhoneService>().DialNumber(pm.phone_num.ToString());
                };
            }
        }
        public Action<string> MessagePersonAction
        {
            get
            {
                return (data) =>
                {
                    // The message page gets _userid whether or not the user is a member of the
                    // current project.
                    var messageInfo = new Message.MessageExtentions(_userid);
                    AppHelper.PushPage(messageInfo.Page, true);

                };
            }
        }
    }
}
