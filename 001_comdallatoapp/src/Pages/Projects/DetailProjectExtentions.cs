/*
 * Shows a project's details in a hybrid page and handles its actions. The constructor loads the
 * project synchronously and sets the title bar's right button to open the invite page for the same
 * project. DoLoadFinished looks up the owner's intro and sends the page the project fields, the
 * owner's name and icon, the mode string, and whether WeChat is installed. Page callbacks share
 * the project through the IWechatService dependency and submit a join request for the current
 * user.
 */
using System;
using com.dallato.app.Model;
using com.dallato.app.Model.Project;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.Pages.My;
using com.dallato.app.Po;
using com.dallato.app.Service;
using Xamarin.Forms;
using XLabs.Ioc;

namespace com.dallato.app.Pages.Projects
{
    public class DetailProjectExtentions : HybridPageExtention
    {
        private TitleBar _titleBar;
        /// <summary>
        /// Loaded once in the constructor and read by DoLoadFinished and the join request. The
        /// share callback fetches its own copy by id.
        /// </summary>
        private ProjectInfo _projectInfo;
        /// <summary>
        /// Passed unchanged to the page as an extra loaddata argument.
        /// </summary>
        private string modeType;

        public DetailProjectExtentions(long projectId, string mode)
            : base(CreateTitleBar("项目详情", "返回", ""))
        {
            // Any exception from the lookup or the title bar setup is swallowed, so construction
            // continues. A missing project then makes DoLoadFinished fail, and that failure is
            // only logged.
            try
            {
                modeType = mode;
                //获取项目信息
                _projectInfo = ProjectService.Instance.GetProject(projectId, false, false);
                ShowLoading = true;

                var container = Page as HybridPage.HybridPage;
                _titleBar = container.TitleView as TitleBar;
                _titleBar.RightIcon = AweIcon.二维码;
                // The button pushes a new invite page for the same project id each time it is
                // tapped.
                _titleBar.RightCommand = new Command(() =>
                {
                    var inviteProject = new InviteProjectExtentions(projectId);
                    AppHelper.PushPage(inviteProject.Page, false);
                });
            }
            catch
            {
            }
        }

        protected override string HtmlPageFilename
        {
            get { return "projectDetails.html"; }
        }

        public override void RegisterExtentions()
        {
            // Each name is the key the page calls, and each handler takes one string.
            RegisterCallback("quit_project", QuitProjectAction);
            RegisterCallback("Invite_peaple", InvitePeaple);
            RegisterCallback("wexin_share", WexinShareAction);
        }

        public Action<string> WexinShareAction
        {
            get
            {
                return data =>
                {
                    try
                    {
                        // data is the project id. The project is fetched again here so that the
                        // share uses its guid and name.
                        var projectId = long.Parse(data);
                        var result = ProjectService.Instance.GetProject(projectId, false, false);
                        var wexin = DependencyService.Get<IWechatService>();
                        // The link is built from the project's guid, and the message text names
                        // the current user and the project. Exceptions, such as a non-numeric id,
                        // are only logged.
                        wexin.SendMessage("http://m.project-invite.example/project/qr/" + result.guid,
                            "拍好戏，请入戏",
                            UserService.Instance.GetCurrentUser().Name + "邀请您加入项目《" + result.name + "》", "");
                    }
                    catch (Exception exception)
                    {
                        Logger.Debug(exception.Message);
                    }
                };
            }
        }

        public Action<string> InvitePeaple
        {
            get
            {
                return data =>
                {
                    try
                    {

                    }
                    catch (Exception exception)
                    {
                        Logger.Debug(exception.Message);
                    }
                };
            }
        }

        public Action<string> QuitProjectAction
        {
            get
            {
                return async data =>
                {
                    // The display name comes from the user's intro record, while the id and phone
                    // number come from the session. Exceptions here are shown as a toast.
                    try
                    {
                        UserIntroInfo _userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
                        var projectJoinModel = new CreateProjectJoinRequestModel();
                        projectJoinModel.projectId = _projectInfo.id;
                        projectJoinModel.userId = UserService.Instance.CurrentUserId;
                        projectJoinModel.phoneNumber = UserService.Instance.CurrentUserPhone;
                        projectJoinModel.userName = _userInfo.name;
                        // The request carries the loaded project's id. Success shows a notice and
                        // closes the page; a non-success status is shown in an alert and the page
                        // stays open.
                        DallatoResultLong result = await ProjectService.Instance.CreateProjectJoinRequest(projectJoinModel);
                        if (result.statusCode == StatusCode.CODE_成功)
                        {
                            await Page.DisplayAlert("提示", "项目申请成功，请耐心等待审核", "确定");
                            AppHelper.PopPage(Page);
                        }
                        else
                        {
                            await Page.DisplayAlert("提示", result.statusMessage, "确定");
                        }
                    }
                    catch (Exception exception)
                    {
                        Common.ExceptionToastHelper.Toast(exception);
                    }
                };
            }
        }

        public override async void DoLoadFinished()
        {
            base.DoLoadFinished();
            try
            {

                // The project's owner supplies the name and icon shown on the page. A null intro
                // alerts and closes the page instead of loading.
                UserIntroInfo _userInfo = await UserService.Instance.GetUserIntro(_projectInfo.owner_id);
                if (_userInfo == null)
                {
                    await Page.DisplayAlert("提示", "当前数据有误", "确定");
                    AppHelper.PopPage(Page);
                    return;
                }
                var wexin = DependencyService.Get<IWechatService>();
                // The anonymous object carries the project's own fields plus the owner's fields
                // renamed to user_name and user_icon_id. modeType and the WeChat-installed flag
                // follow as further arguments.
                CallbackFunction("loaddata",
                    new
                    {
                        _projectInfo.id,
                        _projectInfo.icon_id,
                        _projectInfo.name,
                        _projectInfo.descscription,
                        user_name = _userInfo.name,
                        user_icon_id = _userInfo.icon_id
                    },
                    modeType, wexin.IsWxInstalled);
            }
            catch (Exception exception)
            {
                // Failures, including a project that was never loaded, are only logged, and
                // loaddata is then not called.
                Logger.Debug(exception.Message);
            }
        }
    }
}
