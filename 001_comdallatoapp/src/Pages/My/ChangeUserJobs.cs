/*
 * Runs the hybrid HTML form for a user_jobs entry, following the same flow as the education form.
 * The constructor seeds the entry with the user id and the year-1900 sentinel times, sets the id
 * in edit mode, and wires the save button. Page callbacks copy the name, position, introduction
 * and time range into that object, and DoLoadFinished swaps in the stored entry when editing. Save
 * requires all five values before calling PutUserJobs, delete confirms before calling
 * DeleteUserJobs, and either one closes the page on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using com.dallato.app.Service;
using Xamarin.Forms;
using Acr.UserDialogs;
using com.dallato.app.Pages.HybridPage;

namespace com.dallato.app.Pages.My
{
    /// <summary>
    /// Adds or edits one production work entry. jobsId is this entry's id; 0 means add.
    /// </summary>
    public class ChangeUserJobs : HybridPageExtention
    {
        /// <summary>
        /// Working copy written by every callback and sent by save. DoLoadFinished may replace it,
        /// so the handlers read the field each time they run.
        /// </summary>
        private user_jobs userJobs;
        private TitleBar _titleBar;

        /// <summary>
        /// The title given to the base is replaced right away: it first becomes the add title, then
        /// the edit title when jobsId is positive.
        /// </summary>
        public ChangeUserJobs(long userId, long jobsId = 0)
            : base(CreateTitleBar("编辑项目经历", "返回", "保存"))
        {
            var container = Page as HybridPage.HybridPage;
            _titleBar = container.TitleView as TitleBar;
            _titleBar.Title = "新增项目经历";
            userJobs = new user_jobs();
            userJobs.user_id = userId;
            // Year 1900 marks a time as unset. The save check refuses to send while either time
            // still has that year.
            userJobs.startTime = DateTime.Parse("1900-1");
            userJobs.endTime = DateTime.Parse("1900-1");
            if (jobsId > 0)
            {
                userJobs.id = jobsId;
                _titleBar.Title = "编辑项目经历";
            }

            //保存
            _titleBar.RightCommand = new Command(async () =>
            {
                // Blocks a second save while one is running. The flag is reset on each failure and
                // left set on success, because the page is then popped.
                if (IsSubmiting)
                    return;
                try
                {
                    
                    IsSubmiting = true;
                    UserDialogs.Instance.ShowLoading("保存中...");
                    // There is no numeric field here. The three texts must be non-empty, and the
                    // time callback must have set both times.
                    if (string.IsNullOrEmpty(userJobs.project_name) || string.IsNullOrEmpty(userJobs.project_position) || string.IsNullOrEmpty(userJobs.introduction) || userJobs.startTime.Year.Equals(1900) || userJobs.endTime.Year.Equals(1900))
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "您的经历没有填写完整", "确定");
                        IsSubmiting = false;
                        return;
                    }
                    // A new entry has id 0 here. An edit carries the id set in the constructor, or
                    // the id of the loaded entry that replaced it.
                    var result = await UserService.Instance.PutUserJobs(userId, userJobs);
                    if (result.statusCode == StatusCode.CODE_成功)
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "保存成功", "确定");
                        // Close handling runs before the page leaves the stack, the same as on the
                        // delete path.
                        DoCloseEventHandler();
                        AppHelper.PopPage(Page);
                    }
                    else
                    {
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.WarnToast("错误", result.statusMessage, 3000);
                        IsSubmiting = false;
                    }
                }
                catch (Exception exception)
                {
                    // The loading indicator is hidden and the flag cleared so the user can retry
                    // after the toast.
                    Logger.Debug(exception.Message);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.WarnToast("错误", exception.Message, 3000);
                    IsSubmiting = false;
                }
            });
        }

        protected override string HtmlPageFilename
        {
            get { return "addHistory.html"; }
        }

        public override void RegisterExtentions()
        {
            // Each name is the key the page calls, and each handler takes one string.
            RegisterCallback("change_jobs_name", ChangeJobsNameAction);
            RegisterCallback("change_jobs_position", ChangeJobsPositionAction);
            RegisterCallback("change_jobs_introduction", ChangeJobsIntroductionAction);
            RegisterCallback("change_jobs_time", ChangeJobsTimeAction);
            RegisterCallback("delete_jobs", DeleteJobsAction);
        }

        public Action<string> ChangeJobsNameAction
        {
            get
            {
                return data =>
                {
                    // Each text callback sets IsDirty and stores the value as given; emptiness is
                    // only checked at save.
                    IsDirty = true;
                    userJobs.project_name = data;
                };
            }
        }

        public Action<string> ChangeJobsPositionAction
        {
            get
            {
                return data =>
                {
                    IsDirty = true;
                    userJobs.project_position = data;
                };
            }
        }

        public Action<string> ChangeJobsIntroductionAction
        {
            get
            {
                return data =>
                {
                    IsDirty = true;
                    userJobs.introduction = data;
                };
            }
        }

        public Action<string> ChangeJobsTimeAction
        {
            get
            {
                return data =>
                {
                    // There is no empty check here, so data must hold a start and an end joined by
                    // one hyphen, such as "2015/3-2016/1". Neither date may itself contain a
                    // hyphen, and a value without a hyphen makes time[1] throw.
                    IsDirty = true;
                    string[] time = data.Split('-');
                    userJobs.startTime = DateTime.Parse(time[0]);
                    userJobs.endTime = DateTime.Parse(time[1]);
                };
            }
        }

        public Action<string> DeleteJobsAction
        {
            get
            {
                return async data =>
                {
                    try
                    {
                        // data is the id of the entry to delete. Parse and service exceptions are
                        // logged and shown as a toast.
                        var option = await Page.DisplayAlert("提示", "确定删除当前项目经历？", "确定", "取消");
                        // Declining the confirmation returns before any request is sent.
                        if (!option)
                            return;
                            var result =
                                await
                                    UserService.Instance.DeleteUserJobs(long.Parse(data));
                            // Success closes the page the same way a save does. A status error
                            // leaves it open and shows a toast.
                            if (result.statusCode == StatusCode.CODE_成功)
                            {
                                await Page.DisplayAlert("提示", "删除成功", "确定");
                                DoCloseEventHandler();
                                AppHelper.PopPage(Page);
                                return;
                            }
                            else
                            {
                                UserDialogs.Instance.WarnToast("错误", result.statusMessage, 3000);
                            }
                    }
                    catch (Exception exception)
                    {
                        Logger.Debug(exception.Message);
                        UserDialogs.Instance.WarnToast("错误", exception.Message, 3000);
                    }
                    
                };
            }
        }

        public override async void DoLoadFinished()
        {
            base.DoLoadFinished();
            // The constructor sets a positive id only in edit mode.
            if (userJobs.id > 0)
            {
                try
                {
                    var user = await UserService.Instance.GetUserIntro(userJobs.user_id);
                    // First() throws if the entry is not in the user's list; that and a failed user
                    // lookup are shown as a toast.
                    var info =
                        Deserialize<List<user_jobs>>(user.user_jobs).Where(e => e.user_id == userJobs.user_id && e.id == userJobs.id).First();
                    // The loaded entry becomes the working copy, so later edits and the save build
                    // on its stored values.
                    userJobs = info;
                    CallbackFunction("loaddata", info);
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                }
            }
            else
            {
                // A new entry sends the page a fresh user_jobs, so the page does not see the
                // working copy's year-1900 sentinel.
                CallbackFunction("loaddata", new user_jobs());
            }
        }
    }
}
