/*
 * Supports a page where the user searches projects by name, asks to join one and sees the join
 * requests they have already made; the HTML in addProject.html drives it. The page calls the named
 * callbacks: "queryJoin_request" with the search text and "add_project" with a project id. Each
 * handler calls the user and project services and either sends data back with CallbackFunction or
 * shows a toast. After the page has loaded, DoLoadFinished sends the user's existing requests,
 * merged with project details, through "loaddata".
 */
using System;
using com.dallato.app.Model;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Service.Api;
using System.Collections.Generic;
using com.dallato.app.Po;
using com.dallato.app.Model.Project;
using com.dallato.app.Service;
using Acr.UserDialogs;

namespace com.dallato.app.Pages.Projects
{
    public class ApplyProjectExtentions : HybridPageExtention
    {
        /// <summary>
        /// The title bar goes to the base constructor, and the same bar is then read back from the
        /// page. If Page is not a HybridPage, the `as` cast gives null and reading TitleView
        /// throws; that exception is only logged, so _titleBar stays null.
        /// </summary>
        public ApplyProjectExtentions()
            : base(HybridPageExtention.CreateTitleBar("加入项目", "返回", ""))
        {
            try
            {
                ShowLoading = true;
                var page = (Page as HybridPage.HybridPage);
                _titleBar = page.TitleView as TitleBar;
            }
            catch(Exception ex)
            {
                Logger.Debug(ex.Message);
            }
        }
        TitleBar _titleBar;

        /// <summary>
        /// Each name here is the one the HTML page uses to reach the matching handler.
        /// </summary>
        public override void RegisterExtentions()
        {
            RegisterCallback("add_project", SaveProjectAction);
            RegisterCallback("queryJoin_request", QueryJoinRequest);
        }

        protected override string HtmlPageFilename
        {
            get
            {
                return "addProject.html";
            }
        }

        public Action<string> SaveProjectAction
        {
            get
            {
                // data is the chosen project id as a decimal string, for example "42" becomes 42L.
                // Empty or non-numeric text makes long.Parse throw, and the catch below turns that
                // into a warning toast.
                return async data =>
                {
                    try
                    {
                        var joinRequest = new CreateProjectJoinRequestModel();

                        // The user's name is fetched from the server before the request is built.
                        // If that lookup throws, no join request is sent.
                        var user = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);

                        joinRequest.userId = UserService.Instance.CurrentUserId;
                        joinRequest.phoneNumber = UserService.Instance.CurrentUserPhone;
                        joinRequest.userName = user.name;
                        joinRequest.projectId = long.Parse(data);

                        var result = await ProjectService.Instance.CreateProjectJoinRequest(joinRequest);

                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            // The alert is awaited, so the page is popped only after the user
                            // dismisses it.
                            await Page.DisplayAlert("提示", "您的申请已提交", "确认");

                            AppHelper.PopPage(Page);
                        }
                        else
                        {
                            UserDialogs.Instance.WarnToast(result.statusMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.WarnToast(ex.Message);
                    }
                };
            }
        }

        public Action<string> QueryJoinRequest
        {
            get
            {
                // data is the project name the user typed. Empty text is rejected before any
                // server call.
                return async data =>
                {

                    // Every path below must call HideLoading, including an exception from the
                    // search call.
                    UserDialogs.Instance.ShowLoading("搜索中...");

                    if(string.IsNullOrEmpty( data))
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "请输入要搜索的项目名称", "确认");
                        return;
                    }

                    try
                    {
                        var result = await ProjectService.Instance.QueryProjectByName_Server(data);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            // Matches go back to the page first, and the loading indicator is
                            // hidden afterwards.
                            CallbackFunction("queryJoin_callback", result.data);

                            UserDialogs.Instance.HideLoading();
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();

                            UserDialogs.Instance.WarnToast(result.statusMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        Common.ExceptionToastHelper.Toast(ex);
                    }
                };
            }
        }
        /// <summary>
        /// One row sent to the page for each join request, holding the project's display fields and
        /// whether the request was agreed.
        /// </summary>
        public class JoinRequestWidthName
        {
            public string name { get; set; }
			public string desc { get; set; }
			public long project_id { get; set; }
			public long project_icon_id { get; set; }
            public bool is_agreed { get; set; }
        }

        /// <summary>
        /// The current user's join requests are read first, then each one's project is looked up.
        /// Requests whose project comes back null are dropped, so three requests with one unknown
        /// project give two rows. A non-success status sends nothing, while a success with no
        /// requests sends an empty list.
        /// </summary>
        public override void DoLoadFinished()
        {
            base.DoLoadFinished();

            try
            {
                var result = ProjectService.Instance.GetMyJoinRequests(UserService.Instance.CurrentUserId);
                if (result.statusCode == StatusCode.CODE_成功)
                {
                    List<JoinRequestWidthName> joinRequest = new List<JoinRequestWidthName>();
                    foreach(var item in result.data)
                    {
                        // A project I am not in is read from the server and not stored locally.
                        var pv = ProjectService.Instance.GetProject(item.project_id, true);
                        if(pv!= null)
                        { 
                            joinRequest.Add(new JoinRequestWidthName {name = pv.name,desc = pv.descscription, project_icon_id = pv.icon_id,project_id = pv.id ,is_agreed = item.is_agree });
                        }
                    }

                    CallbackFunction("loaddata", joinRequest);
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.WarnToast(ex.Message);
            }
        }
    }
}
