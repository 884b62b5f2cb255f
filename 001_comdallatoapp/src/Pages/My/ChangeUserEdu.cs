/*
 * Runs the hybrid HTML form for adding or editing one education entry of a user. The constructor
 * seeds a user_edu object with the user id, a year-1900 start and end time that marks both as
 * unset, and, in edit mode, the entry id. It also wires the title bar's save button.
 * RegisterExtentions binds named page callbacks to handlers that copy each field into that object
 * and set IsDirty. DoLoadFinished then fills the page, swapping in the stored entry when editing.
 * Save checks school, major, level and both times before calling PutUserEdu, delete confirms
 * before calling DeleteUserEdu, and either one closes the page on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using Xamarin.Forms;
using Acr.UserDialogs;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Service;

namespace com.dallato.app.Pages.My
{
    /// <summary>
    /// The title passed to the base is empty; the real title is set in the constructor once the
    /// hosting page exists.
    /// </summary>
    public class ChangeUserEdu : HybridPageExtention
    {
        /// <summary>
        /// Working copy that every page callback writes into and the save command sends.
        /// DoLoadFinished may replace it with the stored entry, so the handlers read the field each
        /// time instead of keeping their own reference.
        /// </summary>
        private user_edu userEdu;
        private TitleBar _titleBar;

        /// <summary>
        /// An eduId of zero (the default) or a negative one means a new entry. A positive id
        /// switches to edit mode, and DoLoadFinished uses that id to fetch the stored values.
        /// </summary>
        public ChangeUserEdu(long userId, long eduId = 0)
            : base(CreateTitleBar("", "返回", "保存"))
        {
            // The hosting page's TitleView is cast to TitleBar so that the title and the
            // right-button command can be changed after the base constructor has built it.
            var container = Page as HybridPage.HybridPage;
            _titleBar = container.TitleView as TitleBar;
            _titleBar.Title = "新增教育经历";
            userEdu = new user_edu();
            // Year 1900 is the "not chosen" sentinel. The save check rejects either time whose
            // year is still 1900, so the user must pick a time range before saving.
            userEdu.startTime = DateTime.Parse("1900-1");
            userEdu.endTime = DateTime.Parse("1900-1");
            userEdu.user_id = userId;
            if (eduId > 0)
            {
                userEdu.id = eduId;
                _titleBar.Title = "编辑教育经历";
            }

            //保存
            _titleBar.RightCommand = new Command(async () =>
            {
                // Ignores a second tap while a save is in flight. The flag is cleared on every
                // failure path but stays set on success, because the page is then closed.
                if (IsSubmiting)
                    return;
                try
                {
                    
                    IsSubmiting = true;
                    UserDialogs.Instance.ShowLoading("保存中...");
                    Logger.Debug(userEdu);
                    // An education of 0 means no level was picked, since the level picker stores
                    // only 1 to 6. Example: school and major are filled and the level is 3, but
                    // the times were never set, so the start year is 1900, the alert is shown and
                    // no request is sent.
                    if (string.IsNullOrEmpty(userEdu.school) || string.IsNullOrEmpty(userEdu.major) || userEdu.education == 0 || userEdu.startTime.Year.Equals(1900) || userEdu.endTime.Year.Equals(1900))
                    {
                        // Loading is hidden before the alert is awaited. The flag reset lets the
                        // user correct the form and tap save again.
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "您的经历没有填写完整", "确定");
                        IsSubmiting = false;
                        return;
                    }
                    // The constructor's userId is sent along with the entry, whose id is 0 for a
                    // new entry or the stored id for an edit.
                    var result = await UserService.Instance.PutUserEdu(userId, userEdu);
                    if (result.statusCode == StatusCode.CODE_成功)
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "保存成功", "确定");
                        // DoCloseEventHandler runs before PopPage, so close handling happens while
                        // this page is still on the stack; the delete path keeps the same order.
                        DoCloseEventHandler();
                        AppHelper.PopPage(Page);
                    }
                    else
                    {
                        IsSubmiting = false;
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.WarnToast("错误", result.statusMessage, 3000);
                    }
                }
                catch (Exception exception)
                {
                    // Failures from the service or the dialogs end up here. The flag and the
                    // loading indicator are reset so the user can retry after the toast.
                    Logger.Debug(exception.Message);
                    IsSubmiting = false;
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.WarnToast("错误", exception.Message, 3000);
                }
            });
        }

        protected override string HtmlPageFilename
        {
            get { return "addeducation.html"; }
        }

        public override void RegisterExtentions()
        {
            // Each name is the key the page calls, and each handler receives a single string from
            // the page.
            RegisterCallback("change_edu_school", ChangeEduSchoolAction);
            RegisterCallback("change_edu_education", ChangeEduEducationAction);
            RegisterCallback("change_edu_major", ChangeEduMajorAction);
            RegisterCallback("change_edu_time", ChangeEduTimeAction);
            RegisterCallback("delete_useredu", DeleteUserEduAction);
        }

        public Action<string> ChangeEduSchoolAction
        {
            get
            {
                return data =>
                {
                    // Every edit sets IsDirty. Empty text is stored as given and is only rejected
                    // at save time.
                    IsDirty = true;
                    userEdu.school = data;
                };
            }
        }

        /// <summary>
        /// data carries the currently selected level as a number. It is parsed only when a level is
        /// already stored, so that the sheet can mark that option.
        /// </summary>
        public Action<string> ChangeEduEducationAction
        {
            get
            {
                return async data =>
                {
                    var option = "";
                    byte education = 0;
                    // Example: the stored level is 3 and data is "3", so the third option is shown
                    // marked. For a data value outside 1 to 6 no case matches, no sheet is shown,
                    // option stays empty, and nothing changes.
                    if (userEdu.education > 0)
                    {
                        switch (byte.Parse(data))
                        {
                            case 1:
                                option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下 √", "专科", "本科", "硕士", "博士", "博士后");
                                break;
                            case 2:
                                option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下", "专科 √", "本科", "硕士", "博士", "博士后");
                                break;
                            case 3:
                                option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下", "专科", "本科 √", "硕士", "博士", "博士后");
                                break;
                            case 4:
                                option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下", "专科", "本科", "硕士 √", "博士", "博士后");
                                break;
                            case 5:
                                option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下", "专科", "本科", "硕士", "博士 √", "博士后");
                                break;
                            case 6:
                                option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下", "专科", "本科", "硕士", "博士", "博士后 √");
                                break;
                        }
                    }
                    else
                    {
                        // With no stored level, the plain list is shown with no marked option.
                        option = await Page.DisplayActionSheet(null, "取消", null, "高中及以下", "专科", "本科", "硕士", "博士", "博士后");
                    }

                        // Cancel, the marked label (it carries an extra suffix) and an empty
                        // option all match no case. In those cases education stays 0 and the
                        // stored level is kept. Example: picking the fourth label sets 4.
                        switch (option)
                        {
                            case "高中及以下":
                                education = 1;
                                break;
                            case "专科":
                                education = 2;
                                break;
                            case "本科":
                                education = 3;
                                break;
                            case "硕士":
                                education = 4;
                                break;
                            case "博士":
                                education = 5;
                                break;
                            case "博士后":
                                education = 6;
                                break;
                        }
                        if (education > 0)
                        {
                            IsDirty = true;
                            userEdu.education = education;
                            // The chosen level is sent back to the page, and IsDirty is set only
                            // when one of the six listed labels was picked.
                            CallbackFunction("education_callback", education);
                        }
                    
                };
            }
        }

        public Action<string> ChangeEduMajorAction
        {
            get
            {
                return data =>
                {
                    IsDirty = true;
                    userEdu.major = data;
                };
            }
        }

        public Action<string> ChangeEduTimeAction
        {
            get
            {
                return data =>
                {
                    IsDirty = true;
                    // IsDirty is set even for null or empty data, which leaves both times
                    // untouched.
                    if (!String.IsNullOrEmpty(data))
                    {
                        // data must be start and end joined by one hyphen, with no hyphen inside
                        // either date. Example: "2010/9-2014/6" gives a start parsed from "2010/9"
                        // and an end parsed from "2014/6". Parts after the second are ignored, and
                        // a missing second part throws.
                        string[] time = data.Split('-');
                        userEdu.startTime = DateTime.Parse(time[0]);
                        userEdu.endTime = DateTime.Parse(time[1]);
                    }
                };
            }
        }

        public Action<string> DeleteUserEduAction
        {
            get
            {
                // data is the id of the entry to delete. Parse failures and service errors are
                // logged and shown as a toast.
                return async data =>
                {
                    try
                    {
                        // Asks for confirmation first; declining returns without sending any
                        // request.
                        var option = await Page.DisplayAlert("提示", "确定删除当前教育经历？", "确定", "取消");
                        if (!option)
                            return;
                            var result =
                                await
                                    UserService.Instance.DeleteUserEdu(long.Parse(data));
                            // On success the page closes the same way as after a save. On a status
                            // error it stays open and shows a toast.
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

        /// <summary>
        /// For an edit, the entry is found in the user's serialized education list by user id and
        /// entry id. First() throws if the entry is missing; that and a failed user lookup are
        /// shown as a toast.
        /// </summary>
        public override async void DoLoadFinished()
        {
            base.DoLoadFinished();
            // The constructor sets a positive id only in edit mode.
            if (userEdu.id > 0)
            {
                try
                {
                    var user = await UserService.Instance.GetUserIntro(userEdu.user_id);
                    var info = Deserialize<List<user_edu>>(user.user_edu).Where(e => e.user_id == userEdu.user_id && e.id == userEdu.id).First();
                    // The found entry becomes the working copy, so later field callbacks and the
                    // save build on its stored values and id.
                    userEdu = info;
                    CallbackFunction("loaddata", info);
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                }
            }
            else
            {
                // A new entry sends the page a fresh user_edu rather than the working copy, so the
                // page sees default times, not the year-1900 sentinel.
                CallbackFunction("loaddata", new user_edu());
            }
        }
    }
}
