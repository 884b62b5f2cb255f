/*
 * Lists a user's project experience entries in a hybrid page and opens ChangeUserJobs to add or
 * edit one. LoadData fetches the user intro from UserService, keeps it in info and sends the
 * deserialized user_jobs list to the page. It runs after the page loads and again whenever an add
 * or edit page closes. Adding is refused once 20 entries exist.
 */
using Acr.UserDialogs;
using com.dallato.app.Po;
using com.dallato.app.Service;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using com.dallato.app.Service.Api;
using Xamarin.Forms.Xaml;

namespace com.dallato.app.Pages.My
{
    public class MyUserJobs:HybridPageExtention
    {
        private long user_id;
        /// <summary>
        /// Stays null until the first LoadData completes, and AddUserJobsAction reads it.
        /// </summary>
        private UserIntroInfo info;
        public MyUserJobs(long userid):base(CreateTitleBar("项目经历","返回",""))
        {
            user_id = userid;
        }

        protected override string HtmlPageFilename
        {
            get
            {
                return "experience.html";
            }
        }

        public override void RegisterExtentions()
        {
            RegisterCallback("add_userjobs", AddUserJobsAction);
            RegisterCallback("edit_userjobs", EditUserJobsAction);
        }
        public Action<string> AddUserJobsAction
        {
            get
            {
                return async data =>
                {
                    // The count comes from the cached info rather than a fresh read, and a null
                    // list passes the check. For example, 20 entries show the alert and open
                    // nothing, while 19 open the add page.
                    var jobs=Deserialize<List<com.dallato.app.Model.Po.user_jobs>>(info.user_jobs);
                    if (jobs!=null && jobs.Count >= 20)
                    {
                        await Page.DisplayAlert("提示", "项目经历最多只能添加20条", "确定");
                        return;
                    }
                    // Job id 0 is passed for a new entry, whereas editing passes the existing job
                    // id.
                    ChangeUserJobs change = new ChangeUserJobs(user_id, 0);
                    change.OnClose += (s, e) =>
                    {
                        LoadData();
                    };
                    AppHelper.PushPage(change.Page);
                };
            }
        }
        public Action<string> EditUserJobsAction
        {
            get
            {
                return (data) =>
                {
                    // data is the job id as decimal text, and long.Parse throws on anything else.
                    long jobs_id = long.Parse(data);
                    ChangeUserJobs change = new ChangeUserJobs(user_id,jobs_id);
                    change.OnClose += (s, e) =>
                    {
                        LoadData();
                    };
                    AppHelper.PushPage(change.Page);
                };
            }
        }
        public async void LoadData()
        {
            info = await UserService.Instance.GetUserIntro(user_id);
            var user_jobs = Deserialize<List<com.dallato.app.Model.Po.user_jobs>>(info.user_jobs);
            CallbackFunction("loaddata",user_jobs);
        }

        public override void DoLoadFinished()
        {
            base.DoLoadFinished();
            LoadData();
        }
    }
}
