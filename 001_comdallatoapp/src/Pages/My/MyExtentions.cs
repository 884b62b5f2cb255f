/*
 * Backs the personal-profile HTML page. The page calls named callbacks, and most of them fetch the
 * current user's intro from UserService, change one field, save it with PutUserInfo and answer
 * through CallbackFunction. The icon, introduction, education and job edits open native pages
 * instead and finish through those pages' events. Fresh user data reaches the page as "loaddata"
 * in three cases: after the page loads, on a user-changed message, and when the education or job
 * pages close. A separate debug handler offers environment switching, cache resets and diagnostic
 * views.
 */
using System;
using XLabs.Forms.Controls;
using Acr.UserDialogs;
using com.dallato.app.Model;
using com.dallato.app.Properties;
using com.dallato.app.Service;
using Xamarin.Forms;

namespace com.dallato.app.Pages.My
{
	public class MyExtentions : HybridPageExtention
	{
		/// <summary>
		/// Local path of the cropped icon image. It is set when the crop page finishes and read
		/// straight away to resize and upload the image.
		/// </summary>
		private String _iconFile;

		public MyExtentions (HybridWebView webView, Page page) : base (webView, page)
		{
			try{
				// Runs on every user-changed message. A current id of 0 is treated as no signed-in
				// user, so nothing happens. Otherwise UpdateUserInfo is awaited first so that
				// UserChange reads data after the update.
				MessagingCenter.Subscribe<Service.UserService>(this,MessagingConstans.Message_UserService_UserChanged,async (us)=>
					{
						if(Service.UserService.Instance.CurrentUserId!=0)
						{
							await UserService.Instance.UpdateUserInfo(UserService.Instance.CurrentUserId);
							UserChange();
						}

					});
			}catch(Exception e){
				// A failed subscription is only logged, so construction goes on and the debug
				// handler below is still attached.
				Logger.Debug(e.Message);
			}
			OnEnterSystemDebugMode += MyExtentions_OnEnterDebugMode;

		}
		/// <summary>
		/// 进入开发者模式
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">E.</param>
		private async void MyExtentions_OnEnterDebugMode (object sender, EventArgs e)
		{
			// Debug mode turns on as soon as the menu opens, even if the user then cancels. Only
			// the last menu option turns it off again.
			ConfigService.Instance.IsDebugMode = true;
			String exittitle = "";
			// HtmlCache true is treated as the production setup, so the menu offers the switch to
			// test. When it is false, the menu offers the switch to production. Exactly one of the
			// two entries appears.
			if(ConfigService.Instance.HtmlCache)
			{
				exittitle = "进入测试环境";
			}else
			{
				exittitle = "进入正式环境";
			}
			// The result is the tapped label, the cancel label or null. Any value not matched by a
			// case below does nothing.
			var selection = await Page.DisplayActionSheet ("开发模式", "取消", null,exittitle,"数据库查询器","文件列表","文件查看器","初始化数据","初始化H5缓存","系统变量","关闭调试模式");
			switch (selection) {
			case "进入正式环境":
				{
					ConfigService.Instance.SetProductConfig ();
					// The new settings are shown to the user but take effect only after the app
					// restarts.
					await Page.DisplayAlert ("提示", "退出程序重新启动后生效！\r\n本地缓存；" + ConfigService.Instance.HtmlCache + "\r\n" + ConfigService.Instance.HtmlServerRoot + "\r\n" + ConfigService.Instance.RestApiServer, "取消");
					break;
				}
			case "进入测试环境":
				{
					ConfigService.Instance.SetTestConfig ();
					await Page.DisplayAlert ("提示", "退出程序重新启动后生效！\r\n本地缓存；" + ConfigService.Instance.HtmlCache + "\r\n" + ConfigService.Instance.HtmlServerRoot + "\r\n" + ConfigService.Instance.RestApiServer, "取消");

					break;
				}
			// The database-query entry falls into the same file-listing branch.
			case "数据库查询器":
			case "文件列表":
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder ();
					// Walks only the subfolders of the HTML cache folder and lists each one's file
					// paths. Files that sit directly in the cache root are not listed.
					var folders = await (await FileService.GetHtmlCacheFolder ()).GetFoldersAsync ();
					foreach (var folder in folders) {
						sb.AppendLine ("===================  " + folder.Path + "  ================");
						var files = await	folder.GetFilesAsync ();
						foreach (var file in files) {
							sb.AppendLine (file.Path);
							sb.AppendLine ("");
						}
					}
					AppHelper.PushPage (new TextViewPage (sb.ToString ()), false);

					break;
				}
			case "文件查看器":
				{
					AppHelper.PushPage (new FileViewPage (), false);
					break;
				}
			case "初始化数据":
				{
					
					var res = await Page.DisplayAlert ("提示", "您确认要初始化数据缓存吗？", "确认", "取消");
					if (res==false)
						break;
					// A break inside try still runs finally, so the loading overlay is hidden on
					// every exit, including the two failure breaks.
					try{
					
					UserDialogs.Instance.ShowLoading();
						var projectResult = await ProjectService.Instance.Init ();
					if(projectResult.statusCode!=StatusCode.CODE_成功)
					{
						UserDialogs.Instance.WarnToast("项目信息初始化失败",projectResult.statusMessage,3000);
						break;
					
					}
					// Reached only after project data loads. The current project is reset to 0
					// before notices and the system dictionary are initialised.
					ProjectService.Instance.CurrentProjectId =0;
					await NoticeService.Instance.Init();
					
					var dictResult =await SysDictService.Instance.Init ();
					if(dictResult==false)
					{
						UserDialogs.Instance.WarnToast("系统信息初始化失败",null,3000);
						break;
					}
					
					await Page.DisplayAlert ("提示", "初始化完成", "确定");
						}catch(Exception ex)
					{
						UserDialogs.Instance.WarnToast(ex.Message,null,3000);
					}finally{
						UserDialogs.Instance.HideLoading();
						
					}
					break;
				}
			case "初始化H5缓存":
				{
					var res = await Page.DisplayAlert ("提示", "您确认要初始化H5缓存吗？", "确认", "取消");
					if (res==false)
						break;
					// The recorded cache version is set to 0 before Update runs. The toast reports
					// only Update's true or false result.
					HtmlCacheService.Instance.CurrentVersion = 0;

					var resobj = await HtmlCacheService.Instance.Update ();
					if (resobj) {

						UserDialogs.Instance.WarnToast ("成功", null, 3000);
					} else {
						UserDialogs.Instance.WarnToast ("失败", null, 3000);
					}
					break;
				}
			case "系统变量":
				{
					
					// The format resource takes eleven arguments in this order, from {0} REST
					// server to {10} debug flag. Any placeholder above {10} throws
					// FormatException.
					AppHelper.PushPage (new TextViewPage (string.Format (Resources.系统信息透析, 
						ConfigService.Instance.RestApiServer,ConfigService.Instance.HtmlServerRoot,ConfigService.Instance.HtmlCache,
						UserService.Instance.CurrentUserId+" - "+UserService.Instance.CurrentUserPhone,
						serializer.Serialize(UserService.Instance.AccessToken),
						serializer.Serialize(await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId)),
						ProjectService.Instance.CurrentProjectId,
						serializer.Serialize(ProjectService.Instance.GetCurrentProjectInfo()),
						serializer.Serialize(ProjectService.Instance.GetCurrentProjectGroups()),
						HtmlCacheService.Instance.CurrentVersion,
						ConfigService.Instance.IsDebugMode)), false);
					break;
				}
			case "关闭调试模式":
				{
					ConfigService.Instance.IsDebugMode = false;
					break;
				}
			
			}

		}
		/// <summary>
		/// The HTML page this extension drives. The callback names registered below are the ones it
		/// can call.
		/// </summary>
		protected override string HtmlPageFilename {
			get {
				return "PersonnalEdit.html";
			}
		}
		public override void RegisterExtentions ()
		{
			// Binds JavaScript callback names to handlers. Each name must match exactly what the
			// page sends, including editIntro, which has no underscore.
			RegisterCallback ("edit_sex",this.EditSexAction);
			RegisterCallback ("edit_name",this.EditNameAction);
			RegisterCallback("edit_icon",this.EditIconAction);	
			RegisterCallback("edit_address",this.EditAddressAction);
			RegisterCallback("editIntro",this.EditIntroductionAction);
			RegisterCallback ("test", this.TestAction);	

			RegisterCallback("my_useredu",this.EditUserEduAction);	
			RegisterCallback("my_userjobs",this.EditUserJobsAction);	

		}
		public Action<String> TestAction {
			get{ 			
				return async (data) =>
				{
					// Switches to the other environment after a confirmation, using the same
					// HtmlCache test as the debug menu. Declining leaves the config unchanged.
					if(ConfigService.Instance.HtmlCache)
					{

						var res= await Page.DisplayAlert ("环境切换", "您现在使用的是正式环境，需要切换到测试环境吗？\r\n"+ConfigService.Instance.HtmlServerRoot+"\r\n"+ConfigService.Instance.RestApiServer, "确认", "取消");
						if (res) {
							ConfigService.Instance.SetTestConfig ();
						}
					}else
					{
						var res= await Page.DisplayAlert ("环境切换", "您现在使用的是测试环境，需要切换到正式环境吗？\r\n"+ConfigService.Instance.HtmlServerRoot+"\r\n"+ConfigService.Instance.RestApiServer, "确认", "取消");
						if (res) {
							ConfigService.Instance.SetProductConfig ();
						}



					}
					return;
				};
			}	
		}
		public Action<String> EditIconAction {
			get{
				return async(data) => {

					// Cancel, or a dismissed sheet that returns null, ends here before any media
					// picker is resolved.
					var action = await Page.DisplayActionSheet(null,"取消",null,"拍照","选取现有的");


					if(action=="取消"||action==null)
					{
						return;
					}

					var _mediaPicker = XLabs.Ioc.Resolver.Resolve<XLabs.Platform.Services.Media.IMediaPicker>();

					try{
						XLabs.Platform.Services.Media.MediaFile result=null;


						switch(action)
						{
						case "拍照":
							 result = await _mediaPicker.TakePhotoAsync(new XLabs.Platform.Services.Media.CameraMediaStorageOptions());
							break;
						case "选取现有的":
							// Picking from the library passes the front camera and a 400-pixel
							// limit. The camera path uses default options.
							result = await _mediaPicker.SelectPhotoAsync(new XLabs.Platform.Services.Media.CameraMediaStorageOptions{ DefaultCamera = XLabs.Platform.Services.Media.CameraDevice.Front, MaxPixelDimension = 400 });
							break;
						}

	

						// A null result skips the crop page entirely.
						if(result!=null)
						{
							var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync (result.Path);

							var cie = new Login.ClipImageExtentions (file);

							// After cropping, the clip file is resized to 400x400 and uploaded as
							// icon.jpg. The returned Id is stored as icon_id in the user intro,
							// and the page receives that Id only if PutUserInfo succeeds.
							cie.OnClipFinish += async (object r, EventArgs e) => {

								try {
									_iconFile = cie.ClipLocalFilename;
									var fileinfo = await PCLStorage.FileSystem.Current.GetFileFromPathAsync (_iconFile);

									using (var stream = await fileinfo.OpenAsync (PCLStorage.FileAccess.Read)) {

										if (_iconFile != null) {
											var imageBytes = await DependencyService.Get<IImageResizer> ().ResizeImage (_iconFile, 400, 400);
											var mediaService = Service.MediaFileService.Instance;
											var ret = await mediaService.Upload ("icon.jpg", imageBytes, 0);

											var ui = await  Service.UserService.Instance.GetUserIntro (Service.UserService.Instance.CurrentUserId);
											ui.icon_id = ret.Id;
											var reso = await Service.UserService.Instance.PutUserInfo (ui);
											if (reso.statusCode == StatusCode.CODE_成功) {
												CallbackFunction ("editIcon_callback", ret.Id);												

											} else {
												UserDialogs.Instance.WarnToast ("图片保存失败", null, 3000);

											} 

										} else {
											UserDialogs.Instance.WarnToast ("图片保存失败", null, 3000);

										} 
									}
								} catch (Exception ex) {
									UserDialogs.Instance.WarnToast ("错误", ex.Message, 3000);
								}


							};
							AppHelper.PushPage (cie.Page,false);
						}
					}catch(Exception e)
					{
						// Errors from resolving the picker or taking a photo are only logged, with
						// no message to the user.
						Logger.Debug(e.Message);
					}

				};
			}
		}

		public Action<String> EditNameAction {
			get{ 			
				return async (data) =>
				{
					try{
						
						
						var userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
						// The raw callback data becomes the name. The whole PutUserInfo response
						// is passed back, so the page sees failures as well as successes.
						userInfo.name = data;
						var res=await Service.UserService.Instance.PutUserInfo(userInfo);
						CallbackFunction("editName_callback",res);
					}catch(Exception e)
					{
						UserDialogs.Instance.WarnToast("错误",e.Message,3000);
					}

					return;
				};
			}
		}
		public Action<String> EditSexAction {
			get{ 			
				return async (data) =>
				{
					try{


						var userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
						string res ;
						// The incoming value "1" marks the male option with a check. Any other
						// value marks the female option.
						if(data.Equals("1"))
						{
							res = await Page.DisplayActionSheet(null, "取消",null, "男 √","女 　");
						}else{
							res = await Page.DisplayActionSheet(null, "取消",null, "男 　","女 √");
						}
						Logger.Debug (res);
						if (res=="取消"||res==null) {
							return;
						}
						// The first character of the tapped label sets the code: 男 gives 1, 女
						// gives 2, and anything else leaves 0. For example, tapping "女 √" stores
						// sex 2.
						byte sex = 0;
						if(res[0]=='男')
						{
							sex=1;
						}else if(res[0]=='女')
						{
							sex=2;
						}
						userInfo.sex=sex;
						var resp = await Service.UserService.Instance.PutUserInfo (userInfo);
						// The page gets the chosen value only when PutUserInfo succeeds.
						if (resp.statusCode == StatusCode.CODE_成功)
							CallbackFunction ("editSex_callback",sex);
						else
							UserDialogs.Instance.WarnToast("错误",resp.statusMessage,3000);


					}catch(Exception e)
					{
						UserDialogs.Instance.WarnToast("错误",e.Message,3000);
					}
				}; ;
			}
		}
		public Action<String> EditAddressAction {
			get{ 			
				return async (data) =>
				{
					try{


						var userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
						// The page's text is stored unchanged and echoed back only when the save
						// succeeds.
						userInfo.area_address =data;
						
						var res=await Service.UserService.Instance.PutUserInfo(userInfo);
						if(res.statusCode==StatusCode.CODE_成功)
						{
							CallbackFunction("editAdress_callback",userInfo.area_address);
						}else
						{
							UserDialogs.Instance.WarnToast("错误",res.statusMessage,3000);
						}


					}catch(Exception e)
					{
						UserDialogs.Instance.WarnToast("错误",e.Message,3000);
					}
				}; ;
			}
		}
		public Action<String> EditIntroductionAction {
			get{ 			
				return async (data) =>
				{

					
					// The current introduction seeds the editor. Saving happens later in
					// Udp_OnUserDescFinish, once the editor reports its text.
					var userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);

					var udp = new UserDescPage (userInfo.introduction);

					udp.OnUserDescFinish += Udp_OnUserDescFinish;

					AppHelper.PushPage (udp, false);
				};
			}
		}

		public Action<String> EditUserEduAction {
			get{ 			
				return  (data) =>
				{
					// Education and job editors work alike. Each opens for the current user, and
					// when it closes UserChange resends the whole profile so the page shows their
					// edits.
					var uec = new MyUserEdu (UserService.Instance.CurrentUserId);
					uec.OnClose += (s, e) => {
						UserChange ();
					};
					AppHelper.PushPage (uec.Page,false);
				};
			}
		}
		public Action<String> EditUserJobsAction {
			get{ 			
				return  (data) =>
				{

					var ujc = new MyUserJobs (UserService.Instance.CurrentUserId);
					ujc.OnClose += (s, e) => {
						UserChange ();
					};
					AppHelper.PushPage (ujc.Page,false);
				};
			}
		}
		private void Udp_OnUserDescFinish (object sender, EventArgs e)
		{
			// The work is queued on the main thread. There the new text is saved, and it is echoed
			// to the page on success or shown as a toast on failure.
			Device.BeginInvokeOnMainThread (async() => {
				// Expects the event to carry UserDescEditEventArgs, because the as cast gives null
				// for any other type.
				var desc = (e as UserDescPage.UserDescEditEventArgs).Desc;
				var userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
				userInfo.introduction = desc;

				var res = await Service.UserService.Instance.PutUserInfo(userInfo);
				if(res.statusCode==StatusCode.CODE_成功)
					CallbackFunction("editIntro_callback",desc);
				else
					UserDialogs.Instance.WarnToast("错误",res.statusMessage,3000);

			});
		}


		/// <summary>
		/// Sends the current user's full intro to the page as "loaddata". The method is async void,
		/// so callers do not wait for it and get none of its exceptions.
		/// </summary>
		private async void UserChange()
		{
			
			
			var userInfo = await UserService.Instance.GetUserIntro(UserService.Instance.CurrentUserId);
			CallbackFunction("loaddata",userInfo);
			
		}

		/// <summary>
		/// Base loading completes first, then the page receives its data.
		/// </summary>
		public override void DoLoadFinished ()
		{
			base.DoLoadFinished ();
			UserChange();
		}
	}
}
