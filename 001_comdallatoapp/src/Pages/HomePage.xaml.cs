/*
 * Hosts the main screen: a bottom navigation control swaps a content container between a project
 * page and a "my" page, keeping each instance for reuse while _toggleReuse is true. Other code
 * calls the public entry points to route a project message (join request, notice, project open) to
 * the project page, after switching the tab and, if needed, the current project. The unread count
 * comes from ProjectMessageService and is refreshed through MessagingCenter whenever a message is
 * added, updated or deleted. The main layout dims while the main menu modal is open, and the back
 * button needs a second press within three seconds to close.
 */
using System;
using com.dallato.app.Pages.My;
using com.dallato.app.Pages.Projects;
using com.dallato.app.Po;
using com.dallato.app.Service;
using com.dallato.app.Service.Api;
using Xamarin.Forms;
using com.dallato.app.Pages.Sys;
using com.dallato.app.Model;
using Acr.UserDialogs;

namespace com.dallato.app.Pages
{
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Set by NavMain_OnProjectClick while reuse is on, which lets DoOpenAction and the notice
		/// entry points reach the page after switching tabs.
		/// </summary>
		ProjectPage _projectPage;
		Page _myPage;
        
        /// <summary>
        /// Static, so GetRootGrid returns the root grid of the last HomePage built, and null before
        /// any is built.
        /// </summary>
        static Grid _rootGrid;
		bool _toggleReuse = true;
		public HomePage()
		{
			// Registered with AppHelper before InitializeComponent, so helper code can find this
			// page while it is still being built.
			AppHelper.SetNavigationPage(this);
			AppHelper.HomePage = this;
			InitializeComponent();
            
            _rootGrid = this.rootGrid;
			SetValue (NavigationPage.HasNavigationBarProperty, false);

			AlertService.Instance.OnHideModal += Instance_OnHideModal;
            
			navMain.OnProjectClick += NavMain_OnProjectClick;
			navMain.OnMenuClick += NavMain_OnMenuClick;
            
            navMain.OnMyClick += NavMain_OnMyClick;
			// Sets the starting count; UpdateNewMessage reloads it from the service on every new,
			// update or delete message.
			navMain.MessageCount = ProjectMessageService.Instance.GetNewMessageCount (0);
			MessagingCenter.Subscribe<ProjectMessageService, ProjectMessage> (this, MessagingConstans.Message_ProjectMessageService_New, UpdateNewMessage);
			MessagingCenter.Subscribe<ProjectMessageService, ProjectMessage> (this, MessagingConstans.Message_ProjectMessageService_Update, UpdateNewMessage);
			MessagingCenter.Subscribe<ProjectMessageService, ProjectMessage> (this, MessagingConstans.Message_ProjectMessageService_Delete, UpdateNewMessage);



			// Stores the reported status bar height and forces a new layout pass.
			MessagingCenter.Subscribe<object,int>(this,"statusbarchanged",((t, height) => {
				statusbarHeight = height;
				ForceLayout();
			}));

		}
		private int statusbarHeight = 0;

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			base.LayoutChildren(x, y, width, height);
			// The container gets the height left above the navigation control, e.g. 700 total with
			// a 50-high nav gives 650.
			PageContainer.HeightRequest = height - navMain.Height;
		}

		private double pageHeight = 0;
		private double navHeight = 0;
		protected override void OnSizeAllocated (double width, double height)
		{
			// The first allocation is the baseline for later height changes.
			if (pageHeight == 0) {
				pageHeight = height;
				navHeight = navMain.Height;
			}
			// A drop of more than 100 from the baseline (e.g. 800 to 650) hides the navigation
			// control, and it comes back at its first height once the page regrows.
			if (pageHeight - height > 100) {
				navMain.HeightRequest = 0;
			} else {
				navMain.HeightRequest = navHeight;
			}
			base.OnSizeAllocated (width, height);
		}

		void UpdateNewMessage(ProjectMessageService service, ProjectMessage message)
		{
			navMain.MessageCount = ProjectMessageService.Instance.GetNewMessageCount (0);
		}

		void Instance_OnHideModal(object sender, EventArgs e)
		{
			// Restores the opacity that NavMain_OnMenuClick lowered to 0.03.
			slMain.FadeTo(1);
		}


		bool canClose;
		/// <summary>
		/// Checked in order: close an open menu, return from the my page to projects, then require
		/// a second press to exit.
		/// </summary>
		protected override bool OnBackButtonPressed ()
		{
			if (AlertService.Instance.MenuIsShow) {
				canClose = false;
				AlertService.Instance.HideModal ();
				return true;
			}

			if (PageContainer.Content == _myPage) {
				canClose = false;
				NavMain_OnProjectClick (this, EventArgs.Empty);
				navMain.SelectedPage = PageType.Project;
				return true;
			}

            
			// A second press within the timer window returns false, so the platform handles back
			// and the page closes.
			if (canClose)
				return false;


			AlertService.Instance.ShowToast("再按一次退出入戏", 3000);
			canClose = true;
			// The timer returns false so it runs only once, closing the window three seconds after
			// the first press.
			Device.StartTimer(TimeSpan.FromMilliseconds(3000), () => {
				canClose = false;
				return false;
			});

			return true;
		}
		#region 各种通知入口

		/// <summary>
		/// 转到项目界面
		/// </summary>
		public void TransToProjectPage(){
			navMain.SelectedPage = PageType.Project;
			// Null EventArgs is fine because the handler ignores both arguments.
			NavMain_OnProjectClick (this, null);
		}

		void DoOpenAction(ProjectMessage message,Action<ProjectMessage> action){
			TransToProjectPage ();
			// The project is switched only when the message belongs to a different project than
			// the current one.
			if (ProjectService.Instance.CurrentProjectId != message.project_id) {
				ProjectService.Instance.ChangeCurrentProject (message.project_id);
			}
			// Runs the action only if a project page exists after the tab switch, which depends on
			// _toggleReuse.
			if (_projectPage != null) {
				action (message);
			}
		}
		/// <summary>
		/// 通知项目界面打开加入请求
		/// </summary>
		/// <param name="message">Message.</param>
		public void OpenJoinRequest(ProjectMessage message){
			DoOpenAction (message, msg => {
				_projectPage.OpenJoinRequest (msg);
			});
		}
		/// <summary>
		/// 通知项目界面打开通知对象
		/// </summary>
		/// <param name="message">Message.</param>
		public void OpenNotice(ProjectMessage message){
			DoOpenAction (message, msg => {
				_projectPage.OpenNotice(message);
			});
		}
		public void OpenProject(ProjectMessage message){
			DoOpenAction (message, msg => {
				_projectPage.UpdateAll();
			});
		}
		public void RefreshProject(){
			_projectPage.UpdateAll();
		}
		#endregion
		#region 页面切换

		protected override void OnAppearing ()
		{
			base.OnAppearing ();

			if(Device.OS == TargetPlatform.iOS)
				Acr.UserDialogs.UserDialogs.Instance.HideLoading();

			// Only the first appearance selects the project tab, so returning from a pushed page
			// keeps whichever tab was showing.
			if (!initFinish) {
				NavMain_OnProjectClick (this, EventArgs.Empty);
				initFinish = true;
			}
		}

        
		bool initFinish = false;
        public static Grid GetRootGrid()
        {
            return _rootGrid;
        }
		private void NavMain_OnMyClick(object sender, EventArgs e)
		{
			Page target;
			if (_myPage == null) {
				var myMainPage = new MyMainPage();
				// Attaches MyExtentions to the new page's WebView when the page is created.
				new MyExtentions(myMainPage.WebView, myMainPage);
				target = myMainPage;
			} else {
				target = _myPage;
			}
			PageContainer.Content = target;
			if (_toggleReuse)
				_myPage = target;
		}

		private void NavMain_OnMenuClick(object sender, EventArgs e)
		{
			// The layout stays dimmed until AlertService raises OnHideModal.
			slMain.FadeTo (0.03);
			var mainMenu = new MainMenu ();
			AlertService.Instance.ShowMainMenu (mainMenu);
		}

		void NavMain_OnProjectClick(object sender, EventArgs e)
		{
			// Creates the project page on first use and reuses the stored one after that.
			var target = _projectPage ?? new ProjectPage();
			PageContainer.Content = target;
			if (_toggleReuse)
				_projectPage = target;
		}
		#endregion
		/// <summary>
		/// Gets the size request.
		/// </summary>
		/// <returns>The size request.</returns>
		/// <param name="widthConstraint">Width constraint.</param>
		/// <param name="heightConstraint">Height constraint.</param>
		public override SizeRequest GetSizeRequest (double widthConstraint, double heightConstraint)
		{
			return base.GetSizeRequest (widthConstraint, heightConstraint);
		}


	}
}
