/*
 * Hosts the project screen, with a title bar, a member tab and a message tab whose contents come
 * from ProjectPersonExtentions and ProjectMessageExtentions pages built on first use. BindEvents
 * wires the title bar buttons, tab taps, MessagingCenter notifications from ProjectService and
 * ProjectMessageService, and the sync-finished event. Each of these routes into UpdateUI,
 * UpdateMessage or UpdatePerson, which read the current project from ProjectService. Setting
 * TabIndex calls TransTab, which swaps the shown tab content and creates the helper objects that
 * the update methods check for null. The right title button scans or decodes a QR code and, for
 * project codes, opens a join view.
 */
using System;
using System.Linq;
using Acr.UserDialogs;
using com.dallato.app.Model;
using com.dallato.app.Po;
using com.dallato.app.Pages.Projects;
using com.dallato.app.Service;
using com.dallato.app.Service.Api;
using com.dallato.app.Service.Api.Sync;
using com.dallato.app.ViewModel.Project;
using XLabs.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace com.dallato.app.Pages.Projects
{
    public partial class ProjectPage : ContentPage
    {
        public object UmengUpdateAgent { get; private set; }

        #region UI

        /// <summary>
        /// Centers slMessage by proportional position at its natural size. Only X is proportional
        /// for abMessgeBox, so it sits at 65% of the width, while the -5 top offset and the 20 by
        /// 20 size are plain device units.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            AbsoluteLayout.SetLayoutFlags(slMessage, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(slMessage, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));

            AbsoluteLayout.SetLayoutFlags(abMessgeBox, AbsoluteLayoutFlags.XProportional);
            AbsoluteLayout.SetLayoutBounds(abMessgeBox, new Rectangle(0.65f, -5, 20, 20));
        }
        #endregion

        /// <summary>
        /// Cached tab contents; TransTab fills these on the first visit to each tab while
        /// _toggleReuse is true.
        /// </summary>
        private Page _messagePage;
        private Page _personPage;
        /// <summary>
        /// Stays null until the message tab is first shown; every message handler checks for null
        /// so that earlier events are ignored.
        /// </summary>
        private ProjectMessageExtentions _messageExtention;
        private ProjectPersonExtentions _personExtention;
        /// <summary>
        /// Starts at 0, so the constructor's assignment of 1 differs and triggers the first
        /// TransTab.
        /// </summary>
        private int _tabIndex;
        private bool _toggleReuse = true;

        /// <summary>
        /// BindEvents runs before TabIndex is set, so handlers are attached before the member tab
        /// content is created; UpdateUI then fills the title and member count.
        /// </summary>
        public ProjectPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
            this.Padding = 0;

            BindEvents();

            TabIndex = 1;
            UpdateUI();
        }
        

        private void BindEvents()
        {
            // The left title button opens the project change page, pushed through AppHelper with
            // false as the second argument.
            this.tbTitle.LeftCommand = new Command(() =>
            {
                ProjectChangeExtentions changePage = new ProjectChangeExtentions();
                AppHelper.PushPage(changePage.Page, false);
            });
            this.tbTitle.RightCommand = new Command(async () =>
            {
                // If the sheet is cancelled or dismissed, neither switch case matches, result
                // stays null and only the final HideLoading runs.
                string action = await DisplayActionSheet(null, "取消", null, new[] { "扫描二维码", "从相册中选取" });

                var xlabsMediaPicker = Resolver.Resolve<XLabs.Platform.Services.Media.IMediaPicker>();
                try
                {
                    ZXing.Result result = null;
                    var scanner = Xamarin.Forms.DependencyService.Get<IQrScanner>();

                    switch (action)
                    {
                        case "从相册中选取":
                            try
                            {
                                // The picked image is limited to 400 pixels on its longest side
                                // before decoding; a null file means the user backed out, so the
                                // handler returns.
                                var file = await xlabsMediaPicker.SelectPhotoAsync(new XLabs.Platform.Services.Media.CameraMediaStorageOptions { DefaultCamera = XLabs.Platform.Services.Media.CameraDevice.Front, MaxPixelDimension = 400 });
                                if (file == null)
                                    return;
                                Logger.Debug(file.Path);

                                // Decodes from the saved file path. Failures inside this case show
                                // a toast and leave result null, so the project lookup below is
                                // skipped.
                                result = scanner.Decode(file.Path);

                                if (result == null)
                                {
                                    UserDialogs.Instance.WarnToast("未发现可用的二维码", null, 3000);
                                }
                            }
                            catch (Exception ex)
                            {
                                UserDialogs.Instance.WarnToast("错误", ex.Message, 3000);
                            }
                            break;

                        case "扫描二维码":
                            // Live camera scan through the platform IQrScanner service; a null
                            // result skips the lookup.
                            result = await scanner.Scan();
                            break;
                    }

                    if (result != null)
                    {
                        // The loading indicator stays up on success and is hidden by the
                        // HideLoading after the outer try.
                        UserDialogs.Instance.ShowLoading();

                        // Only codes with the app's project QR prefix are sent to the server; any
                        // other text gets the alert that the code is external.
                        if (result.Text.StartsWith("http://m.dallato.example/project/qr/"))
                        {
                            // The code is the last path segment of the scanned URL, e.g. a URL
                            // ending in "/project/qr/abc123" gives "abc123".
                            string qrCode = new Uri(result.Text).Segments.Last();
                            Logger.Debug(qrCode);
                            try
                            {
                                var projectInfo = await ProjectService.Instance.ScanningQrCode_Server(qrCode);

                                if (projectInfo.statusCode == StatusCode.CODE_成功)
                                {
                                    // Stores the returned project locally without touching its
                                    // member list, before the detail page is opened on it.
                                    await ProjectService.Instance.UpdateProjectInfo(projectInfo.data, updateMembers: false);

                                    // The "addJoin" mode opens the detail page for joining the
                                    // scanned project.
                                    DetailProjectExtentions pPage = new DetailProjectExtentions(projectInfo.data, mode: "addJoin");

                                    AppHelper.PushPage(pPage.Page);
                                }
                                else
                                {
                                    UserDialogs.Instance.HideLoading();
                                    await DisplayAlert("结果", "外部二维码，请使用其他工具扫描", "确定");
                                }
                            }
                            catch (Exception e)
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.WarnToast("错误", e.Message, 3000);
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            await DisplayAlert("结果", "外部二维码，请使用其他工具扫描", "确定");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Debug(ex.Message);
                    UserDialogs.Instance.HideLoading();
                }

                // Runs on every path out of the try, including after a successful push, so the
                // loading indicator never outlives the handler.
                UserDialogs.Instance.HideLoading();

            });

            //项目信息发送更改 
            MessagingCenter.Subscribe<ProjectService>(this, MessagingConstans.Message_ProjectService_Current_Changed, data =>
            {
                Logger.Debug("on current project changed");
                // A change of current project refreshes the title, the message list and the member
                // list.
                UpdateAll();
            });

            //用户项目添加/修改/删除消息
            MessagingCenter.Subscribe<ProjectService, ProjectMember>(this, MessagingConstans.Message_ProjectService_ProjectMemberChanged, (data, projectMember) =>
            {
                // Member changes for other projects are ignored; for the current one, the member
                // count in the title area and the member tab are refreshed.
                if (projectMember.project_id == ProjectService.Instance.CurrentProjectId)
                {
                    Logger.Debug("on project member changed");

                    //更新项目信息
                    UpdateUI();
                    UpdatePerson();
                }
            });

            //项目基本信息修改 消息
            MessagingCenter.Subscribe<ProjectService, com.dallato.app.Po.ProjectInfo>(this, MessagingConstans.Message_ProjectService_ProjectInfoChanged, (data, projectInfo) =>
            {
                // Only edits to the current project's basic info change the title and count.
                if (projectInfo.id == ProjectService.Instance.CurrentProjectId)
                {
                    UpdateUI();
                }
            });



            // New, updated and deleted project messages are routed to the three handlers in the
            // message region below.
            MessagingCenter.Subscribe<ProjectMessageService, ProjectMessage>(this, MessagingConstans.Message_ProjectMessageService_New, UpdateNewMessage);

            MessagingCenter.Subscribe<ProjectMessageService, ProjectMessage>(this, MessagingConstans.Message_ProjectMessageService_Update, UpdateMessage);

            MessagingCenter.Subscribe<ProjectMessageService, ProjectMessage>(this, MessagingConstans.Message_ProjectMessageService_Delete, DeleteMessage);

            // The page subscribes to the sync event, which the message refresh depends on. It never
            // unsubscribes, so the handler stays attached after this point.
            SyncService.Instance.OnSyncOver += Instance_OnSyncOver;

            // Tapping either message element selects tab 2 and either member element selects tab
            // 1. The shared recognizers only set TabIndex, so a repeat tap on the active tab does
            // nothing.
            TapGestureRecognizer tpMessage = new TapGestureRecognizer()
            {
                Command = new Command(() => { TabIndex = 2; })
            };
            TapGestureRecognizer tpMember = new TapGestureRecognizer()
            {
                Command = new Command(() => { TabIndex = 1; })
            };
            slMessage.GestureRecognizers.Add(tpMessage);
            alMessage.GestureRecognizers.Add(tpMessage);
            slPerson.GestureRecognizers.Add(tpMember);
            slPersonOuter.GestureRecognizers.Add(tpMember);
        }

        /// <summary>
        /// A sync that moved any items, successful or failed, reloads the message list and badge. A
        /// sync with nothing to report only resets the message tab's loading state, if that tab
        /// exists.
        /// </summary>
        void Instance_OnSyncOver(object sender, SyncEventArgs args)
        {
            if (args.Result.SuccessCount > 0 || args.Result.FailedCount > 0)
            {
                UpdateMessage();
            }
            else if (_messageExtention != null)
            {
                _messageExtention.ResetLoad();                
            }
        }

        

        /// <summary>
        /// Write-only selector (1 = members, 2 = messages); equal values return early, so the tab
        /// is not rebuilt or re-animated.
        /// </summary>
        protected int TabIndex
        {
            set
            {
                if (_tabIndex == value)
                    return;

                _tabIndex = value;
                TransTab();
            }
        }

        #region 动态信息
        private void UpdateNewMessage(ProjectMessageService service, ProjectMessage message)
        {
            Logger.Debug("*******************  UpdateNewMessage   *********************");
            // New messages for the current project are skipped while a sync is running; the
            // sync-finished handler reloads messages once the sync reports results.
            if (message.project_id == ProjectService.Instance.CurrentProjectId && !SyncService.Instance.IsRunning)
            {
                UpdateMessage();
            }
        }
        /// <summary>
        /// Update and delete are passed straight to the message tab, not reloaded, and only when
        /// that tab has been created and the message belongs to the current project.
        /// </summary>
        private void UpdateMessage(ProjectMessageService service, ProjectMessage message)
        {
            Logger.Debug("*******************  UpdateMessage   *********************");
            if (message.project_id == ProjectService.Instance.CurrentProjectId && _messageExtention != null)
            {
                _messageExtention.UpdateMessage(message);
            }
        }
        private void DeleteMessage(ProjectMessageService service, ProjectMessage message)
        {
            Logger.Debug("*******************  DeleteMessage   *********************");
            if (message.project_id == ProjectService.Instance.CurrentProjectId && _messageExtention != null)
            {
                _messageExtention.DeleteMessage(message);
            }
        }
        #endregion


        /// <summary>
        /// Full refresh used when the current project switches: header first, then both tabs.
        /// </summary>
        public void UpdateAll()
        {
            Logger.Debug("*******************  UpdateAll   *********************");
            UpdateUI();
            UpdateMessage();
            UpdatePerson();
        }

        private void UpdateUI()
        {
            Logger.Debug("*******************  UpdateUI   *********************");
            // The unread badge is refreshed here as well as in UpdateMessage, so header refreshes
            // keep it current.
            abMessgeBox.MessageCount = ProjectMessageService.Instance.GetNewMessageCount(ProjectService.Instance.CurrentProjectId);
            var project = ProjectService.Instance.GetCurrentProjectInfo();
            // With no current project, asks for the current user's default project and reads the
            // current project again.
            if (project == null)
            {
                ProjectService.Instance.GetDefaultProject(UserService.Instance.CurrentUserId);
                project = ProjectService.Instance.GetCurrentProjectInfo();
            }

            // Still no project: a generic title is shown and the member count is cleared.
            if (project == null)
            {
                tbTitle.Title = "项目管理";
                lbPersonCount.Text = "";
            }
            else
            {
                tbTitle.Title = project.name;
                lbPersonCount.Text = project.member_count + "";
            }
        }

        /// <summary>
        /// Refreshes the unread badge and reloads the message tab's data; before that tab exists,
        /// only the badge changes.
        /// </summary>
        private void UpdateMessage()
        {
            Logger.Debug("*******************  UpdateMessage   *********************");
            abMessgeBox.MessageCount = ProjectMessageService.Instance.GetNewMessageCount(ProjectService.Instance.CurrentProjectId);
            if (_messageExtention != null)
            {
                _messageExtention.LoadData();                
            }
        }

        /// <summary>
        /// Reloads the member tab only once it has been created.
        /// </summary>
        private void UpdatePerson()
        {
            Logger.Debug("*******************  UpdatePerson   *********************");
            if (_personExtention != null)
                _personExtention.Reload();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }
        /// <summary>
        /// message页中，打开notice项目
        /// </summary>
        public void OpenNotice(ProjectMessage message)
        {
            // Switches to the message tab first, which creates _messageExtention on the first
            // visit, so the null check below normally passes.
            TabIndex = 2;
            if (_messageExtention != null)
                _messageExtention.OpenNotice(message, true);
        }

        /// <summary>
        /// message页中，打开加入项目审核
        /// </summary>
        public void OpenJoinRequest(ProjectMessage message)
        {
            TabIndex = 2;
            if (_messageExtention != null)
                _messageExtention.OpenJoinRequest(message, true);
        }

        /// <summary>
        /// Animates the two underline bars over 250 ms, or 0 when animation is false, and recolors
        /// the tab labels. It then puts the selected tab's page into PageContainer, creating it on
        /// first use.
        /// </summary>
        private void TransTab(bool animation = true)
        {
            uint length = 0;
            if (animation)
                length = 250;

            switch (_tabIndex)
            {
                case 1:
                    barMessage.ScaleTo(0, length);
                    lbMessage.TextColor = UIConstants.Instance.Color_Project_Tab_NoActive;
                    barPerson.ScaleTo(1, length);
                    lbPerson.TextColor = UIConstants.Instance.Color_Project_Tab_Active;
                    lbPersonCount.TextColor = UIConstants.Instance.Color_Project_Tab_Active;

                    Page p1 = _personPage;
                    // A new ProjectPersonExtentions is created only when no cached page exists;
                    // with reuse off, each switch to this tab builds a fresh one and replaces
                    // _personExtention.
                    if (_personPage == null)
                    {
                        _personExtention = new ProjectPersonExtentions();
                        p1 = _personExtention.Page;
                        p1.Padding = 0;
                    }

                    PageContainer.Content = p1;
                    // Caching the page here is what makes later visits reuse the same page and
                    // helper instead of building new ones.
                    if (_toggleReuse)
                        _personPage = p1;
                    break;
                case 2:
                    barMessage.ScaleTo(1, length);
                    lbMessage.TextColor = UIConstants.Instance.Color_Project_Tab_Active;
                    barPerson.ScaleTo(0, length);
                    lbPerson.TextColor = UIConstants.Instance.Color_Project_Tab_NoActive;
                    lbPersonCount.TextColor = UIConstants.Instance.Color_Project_Tab_NoActive;

                    Page p2 = _messagePage;
                    // The message tab follows the same create-once rule; replacing
                    // _messageExtention also changes which instance the message handlers update.
                    if (_messagePage == null)
                    {
                        _messageExtention = new ProjectMessageExtentions();
                        p2 = _messageExtention.Page;
                        p2.Padding = 0;
                    }
                    PageContainer.Content = p2;
                    if (_toggleReuse)
                        _messagePage = p2;
                    break;
            }

        }
    }
}
