/*
 * Runs the "create project" form: a web page (createProject.html) reports the name, description,
 * photo and jobs through registered callbacks, and the title bar's confirm button checks the form
 * and sends it to the server. Each callback writes into the shared _createProject model and sets
 * IsDirty; photo and job choices are also echoed back to the page. The photo path either opens the
 * sample-icon picker or crops and uploads a camera or library image, and only the resulting
 * attachment id is stored. Submitting validates, fills in the member's name from the user's
 * profile, creates the project, refreshes its info, makes it the current project and closes the
 * page.
 */
using com.dallato.app.Model.Project;
using com.dallato.app.Model;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using com.dallato.Model;
using com.dallato.Model.Notice;
using PCLStorage;
using com.dallato.app.Service;
using com.dallato.app.Pages;
using com.dallato.app.Pages.HybridPage;
using com.dallato.app.ViewModel;
using XLabs.Serialization;
using XLabs.Platform.Device;
using XLabs.Platform.Services.Media;
using com.dallato.app.Po;
using Acr.UserDialogs;
using System.Runtime.CompilerServices;

namespace com.dallato.app.Pages.Projects
{
    public class CreateProjectExtentions : HybridPageExtention
    {

        /// <summary>
        /// Title bar of the hosting HybridPage, kept so its right-hand (confirm) command can be
        /// replaced in the constructor.
        /// </summary>
        private TitleBar _titleBar;
        /// <summary>
        /// Local path of the cropped icon image, set when cropping finishes.
        /// </summary>
        private string _iconFile;
        private List<ProjectMemberJobsExtentions.ProjectJob> temporaryJobs;
        /// <summary>
        /// Form state built up by the page callbacks and sent as a whole to CreateProject_Server on
        /// confirm.
        /// </summary>
        private CreateProjectModel _createProject;

        public CreateProjectExtentions()
            : base(HybridPageExtention.CreateTitleBar("建立项目", "取消", "确定"))
        {
            // Starts from an empty form owned by the current user: icon_id 0 means no photo yet,
            // and the empty strings make the IsNullOrEmpty checks below fail until the page fills
            // them in.
            _createProject = new CreateProjectModel();
            _createProject.project.icon_id = 0;
            _createProject.project.owner_id = UserService.Instance.CurrentUserId;
            _createProject.projectMember.admin_userid = UserService.Instance.CurrentUserId;
            _createProject.projectMember.phone_num = UserService.Instance.CurrentUserPhone;
            _createProject.project.name = "";
            _createProject.projectMember.name = "";
            _createProject.projectMember.job_ids = "";
            _createProject.projectMember.job_custom_titles = "";
            _createProject.project.descscription = "";

            AbortQuetion = "您确认要放弃创建项目吗？";

            var hybridPage = this.Page as HybridPage.HybridPage;
            _titleBar = hybridPage.TitleView as TitleBar;
            // Confirm handler. IsSubmiting is set before any await so a second tap while a request
            // is pending returns early; every exit except the success path resets it.
            _titleBar.RightCommand = new Command(async () =>
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("创建中...");
                if (IsSubmiting)
                {
                    return;
                }
                try
                {
                    IsSubmiting = true;
                    // Checks run in this order (photo, name, jobs), so the user sees only the
                    // first missing item; each one hides the spinner, alerts and allows a retry.
                    if (_createProject.project.icon_id == 0)
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "请上传项目图片", "确定");
                        IsSubmiting = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(_createProject.project.name))
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "请填写项目名称", "确定");
                        IsSubmiting = false;
                        return;
                    }
                    if (string.IsNullOrEmpty(_createProject.projectMember.job_ids))
                    {
                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "请选择组别和职位", "确定");
                        IsSubmiting = false;
                        return;
                    }

                    // The member's display name is not entered on the form; it is copied from the
                    // user's profile just before the create call.
                    var userIntro = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
                    _createProject.projectMember.name = userIntro.name;
                    var createProjectResult = await ProjectService.Instance.CreateProject_Server(_createProject);

                    if (createProjectResult.statusCode != StatusCode.CODE_成功)
                    {
                        IsSubmiting = false;
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.WarnToast("错误", createProjectResult.statusMessage, 3000);
                        return;
                    }

                    // The create result's data is passed on for a follow-up info update; only if
                    // that update succeeds does the new project become current.
                    var updateResult = await ProjectService.Instance.UpdateProjectInfo(createProjectResult.data, true);


                    if (updateResult.statusCode == StatusCode.CODE_成功)
                    {
                        ProjectService.Instance.ChangeCurrentProject(updateResult.data.id);

                        UserDialogs.Instance.HideLoading();
                        await Page.DisplayAlert("提示", "项目创建成功", "确定");
                    }
                    else
                    {
                        IsSubmiting = false;
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.WarnToast("更新项目失败", updateResult.statusMessage, 3000);
                    }
                    // Reached after either update outcome, so the page closes in both cases; a
                    // create failure or exception returns earlier and keeps the page open.
                    AppHelper.PopPage(Page);
                }
                catch (Exception e)
                {
                    IsSubmiting = false;
                    Logger.Debug(e.Message);
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.WarnToast("错误", e.Message, 3000);
                }
            });
        }

        /// <summary>
        /// Binds the names the HTML page calls to the handler actions below.
        /// </summary>
        public override void RegisterExtentions()
        {
            RegisterCallback("projectPhoto_project", ProjectPhotoAction);
            RegisterCallback("myJobs", MyJobsAction);
            RegisterCallback("name_change_project", NameChangeAction);
            RegisterCallback("descscription_change_project", DescscriptionChangeAction);
        }

        protected override string HtmlPageFilename
        {
            get { return "createProject.html"; }
        }

        /// <summary>
        /// Handles a tap on the project photo. Cancelling or dismissing the sheet returns before
        /// the media picker is resolved. "Sample image" opens a picker page and leaves file null,
        /// so only camera and library photos (limited to 400 px) go through cropping and upload.
        /// </summary>
        public Action<string> ProjectPhotoAction
        {
            get
            {
                return new Action<string>(async (data) =>
                {

                    var action = await Page.DisplayActionSheet(null, "取消", null, "示例图片", "拍照", "选取现有的");

                    switch (action)
                    {
                        case "取消":
                        case null:
                            return;
                        default:
                            break;
                    }
                    var _mediaPicker = XLabs.Ioc.Resolver.Resolve<IMediaPicker>();

                    try
                    {
                        XLabs.Platform.Services.Media.MediaFile file = null;
                        switch (action)
                        {
                            case "示例图片":
                                var pse = new ProjectSampleIconExtentions(_createProject.project.icon_id);
                                pse.OnFinishSelect += Pse_OnFinishSelect;
                                AppHelper.PushPage(pse.Page, false);
                                break;
                            case "拍照":
                                file = await _mediaPicker.TakePhotoAsync(new CameraMediaStorageOptions { DefaultCamera = CameraDevice.Front, MaxPixelDimension = 400 });
                                break;
                            case "选取现有的":
                                file = await _mediaPicker.SelectPhotoAsync(new CameraMediaStorageOptions { DefaultCamera = CameraDevice.Front, MaxPixelDimension = 400 });
                                break;
                        }

                        if (file != null)
                        {
                            var localImageFile = await FileSystem.Current.GetFileFromPathAsync(file.Path);

                            var cie = new Login.ClipImageExtentions(localImageFile);
                            // Runs after cropping. icon_id changes only after the upload returns,
                            // so a failed upload leaves the previous icon in place and shows a
                            // toast.
                            cie.OnClipFinish += async (r, e) =>
                            {
                                try
                                {
                                    _iconFile = cie.ClipLocalFilename;
                                    var iconImagedFile = await FileSystem.Current.GetFileFromPathAsync(_iconFile);

                                    if (_iconFile != null)
                                    {
                                        // The cropped image is resized to fit 400x400 before
                                        // upload; the stored icon_id is the id of the uploaded
                                        // attachment, not the local file.
                                        var imgBytes = await DependencyService.Get<IImageResizer>().ResizeImage(_iconFile, maxWidth: 400, maxHeight: 400);
                                        AttachmentModel attch = await MediaFileService.Instance.Upload("icon.jpg", imgBytes, FileType.Icon, null);
                                        _createProject.project.icon_id = attch.Id;
                                        this.IsDirty = true;
                                        Logger.Debug(attch.Url);
                                        // Tells the page which attachment id to show as the
                                        // project picture.
                                        this.CallbackFunction("pickimage_callback", attch.Id);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                                }
                            };

                            AppHelper.PushPage(cie.Page, false);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex.Message);
                    }

                });
            }
        }

        /// <summary>
        /// Receives the sample-icon choice; the event args are read as SampleIconEventArgs, and the
        /// chosen id replaces any uploaded icon.
        /// </summary>
        void Pse_OnFinishSelect(object sender, EventArgs e)
        {
            var args = e as ProjectSampleIconExtentions.SampleIconEventArgs;
            _createProject.project.icon_id = args.icon_id;
            this.CallbackFunction("pickimage_callback", args.icon_id);
            this.IsDirty = true;
        }

        /// <summary>
        /// Called on each name edit from the page; the value is stored as given, so clearing the
        /// field makes the name check on confirm fail again.
        /// </summary>
        public Action<string> NameChangeAction
        {
            get
            {
                return new Action<string>((data) =>
                {
                    _createProject.project.name = data;
                    Logger.Debug(_createProject.project.name);
                    this.IsDirty = true;
                });
            }
        }

        public Action<string> DescscriptionChangeAction
        {
            get
            {
                return new Action<string>((data) =>
                {
                    _createProject.project.descscription = data;
                    this.IsDirty = true;
                });
            }
        }


        /// <summary>
        /// Opens the job picker, passing the last selection (null on first use) so earlier choices
        /// appear preselected.
        /// </summary>
        public Action<string> MyJobsAction
        {
            get
            {
                return new Action<string>((data) =>
                {
                    var pg = new ProjectMemberJobsExtentions(0, temporaryJobs);

                    pg.OnFinishSelectJobs += SelectJobs;

                    AppHelper.PushPage(pg.Page, false);
                });
            }
        }

        /// <summary>
        /// Joins the picked jobs into comma-separated id and title strings. A single job gets no
        /// comma ("5"), but with several every entry is followed by one, e.g. ids 3 and 7 give
        /// "3,7,". An empty selection gives "", which the confirm check rejects. Any exception here
        /// is swallowed, leaving the previous strings in place.
        /// </summary>
        void SelectJobs(object sender, EventArgs e)
        {
            try
            {
                var jobIdStr = "";
                var customTitleStr = "";
                var jobs = (e as ProjectMemberJobsExtentions.SelectJobEventArgs).Jobs;
                // Kept so the next MyJobsAction call can reopen the picker with this selection.
                temporaryJobs = jobs;
                foreach (var job in jobs)
                {
                    if (jobs.Count == 1)
                    {
                        jobIdStr += job.JobId;
                        customTitleStr += job.JobTitle;
                    }
                    else
                    {
                        jobIdStr += job.JobId + ",";
                        customTitleStr += job.JobTitle + ",";
                    }
                }

                _createProject.projectMember.job_ids = jobIdStr;
                _createProject.projectMember.job_custom_titles = customTitleStr;
                this.IsDirty = true;
                // Returns the full job list to the page so it can show the selection.
                this.CallbackFunction("selectJobs_callback", jobs);

            }
            catch
            {
            }

        }
    }
}
