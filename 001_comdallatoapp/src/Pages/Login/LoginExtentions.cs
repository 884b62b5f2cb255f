/*
 * Runs the login and registration HTML pages. It registers the callbacks the pages invoke for
 * phone login, WeChat login, photo picking, registration, check codes, profile completion and
 * password reset. Each callback calls the user and media services, then either answers the page
 * through CallbackFunction, switches pages with LoadUrl, or navigates to the home page. A static
 * instance and a one-time MessagingCenter subscription carry WeChat authorisation results to the
 * newest instance. A token from login or registration is held in _token until the profile has an
 * icon, and only then goes to UserService.AccessToken.
 */
using System;
using Acr.UserDialogs;
using XLabs.Ioc;
using XLabs.Platform.Services.Media;
using Xamarin.Forms;
using XLabs.Platform.Services;
using PCLStorage;
using XLabs.Platform.Device;
using System.Net.Http;
using com.dallato.Model.Notice;
using com.dallato.Model.User;
using com.dallato.app.Common;
using com.dallato.app.Model;
using com.dallato.app.Service;
using com.dallato.app.Po;
using com.dallato.app.Service.Api;

namespace com.dallato.app.Pages.Login
{
	public class LoginExtentions:HybridPageExtention
	{
		public class LoginModel
		{
			public long phonenum {get;set;}

			public string password {get;set;}
		}

		public class RegistUpdateUserInfo
		{
			public string name { get; set; }

			public string sex { get; set; }
		}

		/// <summary>
		/// Overwritten by every constructor, so the static message handler and the callbacks that
		/// go through Instance act on the most recently created page.
		/// </summary>
		static LoginExtentions _instance;

		/// <summary>
		/// Path of the clipped avatar written by the clip page. When set, it takes precedence over
		/// the WeChat head image in UpdateUserInfoAction.
		/// </summary>
		string _iconFile;

		/// <summary>
		/// When true, or on Android, success replaces the application's main page with a new home
		/// NavigationPage. Otherwise it switches the existing home page to projects and pops this
		/// page.
		/// </summary>
		bool _isMainPage;


		/// <summary>
		/// Holds the token from registration or login while the profile is incomplete.
		/// UpdateUserInfoAction reads the user and uploads the icon with it, and it is committed to
		/// UserService.AccessToken only after the profile is saved.
		/// </summary>
		AccessTokenData _token;

		public static LoginExtentions Instance
		{
			get
			{
				return _instance;
			}
		}

		/// <summary>
		/// Set to true when the auth message arrives and back to false when WechatLogin starts. On
		/// non-iOS platforms the handler leaves it true without calling WechatLogin.
		/// </summary>
		bool _wechatLoginRunning;

		public bool WechatLoginRunning {
			get {
				return _wechatLoginRunning;
			}
			set {
				_wechatLoginRunning = value;
			}
		}

		WechatUserInfo _wechatUserInfo;

		public WechatUserInfo WechatUserInfo {
            get {
                return _wechatUserInfo;
            }

            set {
                _wechatUserInfo = value;
            }
        }

        
		/// <summary>
		/// Static guard, so the auth-success subscription is made only once per process however
		/// many instances are created.
		/// </summary>
		static bool _wechatMessageBinding;

		public LoginExtentions(bool isMainPage = true) 
		{
			_instance = this;

			_isMainPage = isMainPage;

			ShowLoading = true;
			// Starting with an empty object keeps Instance.WechatUserInfo non-null in later checks
			// even before any WeChat authorisation. Its fields keep their defaults until the
			// message replaces it.
			_wechatUserInfo = new WechatUserInfo();

			if (!_wechatMessageBinding)
			{
				_wechatMessageBinding = true;
				// The handler goes through Instance rather than this, so results reach the newest
				// page even though the first instance is the registered subscriber.
				MessagingCenter.Subscribe<Object, WechatUserInfo>(this, MessagingConstans.Message_Wechat_Auth_Success, (e, ui) =>
				{
					Instance.WechatLoginRunning = true;
					Instance.WechatUserInfo = ui;

					if (Device.OS == TargetPlatform.iOS)
					{
						Instance.WechatLogin();
					}


				});


			}
		}

		public void WechatLogin() 
		{
			Instance.WechatLoginRunning = false;
			if (Instance.WechatUserInfo != null)
			{
				Device.BeginInvokeOnMainThread(async () =>
				{
					try
					{
						// Phone number 0 and an empty password make this a login by unionid alone.
						// A null token means no account is bound to that WeChat id.
						var accessToken = await UserService.Instance.Login(0, "",Instance.WechatUserInfo.unionid);
						if (accessToken != null)
						{
							AfterLogin(accessToken);
						}
						else
						{
                            await Page.DisplayAlert("提示", "您的微信没有绑定手机号，请用手机号登录", "确定");
                        }
                    }
					catch (Exception ex)
					{
						UserDialogs.Instance.ErrorToast(ex.Message);
					}

				});
			}
		}

		public override bool OnBackButtonPress()
		{
			return false;

		}

		public override void RegisterExtentions()
		{
			RegisterCallback("login", LoginAction);
			RegisterCallback("wx_login", WXLoginAction);
            RegisterCallback("pickfile", PickFileAction);
            RegisterCallback("register", RegisterAction);
            RegisterCallback("sendCheckCode", GetCheckCodeAction);
            RegisterCallback("updateUserInfo", UpdateUserInfoAction);
            RegisterCallback("updatePassword", UpdatePasswordAction);

        }

        /// <summary>
        /// Returns the last URI path segment, e.g. ".../www/login.html" gives "login.html". Any "?"
        /// suffix is cut off. With no segments it returns a random GUID name that matches no page.
        /// </summary>
        public string GetFilenameFromUrl(Uri uri) 
		{
			var segments = uri.Segments;
			if (segments.Length > 0)
			{
				var filename = segments[segments.Length - 1];
				if (filename.Contains("?"))
				{
					return filename.Split("?".ToCharArray())[0];
				}
				return filename;
			}
			return Guid.NewGuid().ToString() + ".html";
		}

		public override void DoLoadFinished()
		{
			base.DoLoadFinished();


			// Decides what to push to the page that just loaded. regFinally.html receives the
			// WeChat user data to prefill the form, and the login page gets "WeChatLogin" only
			// when WeChat is installed.
			var filename = GetFilenameFromUrl(WebView.Uri);
			if (filename == "regFinally.html")
			{
				if (Instance.WechatUserInfo != null)
				{
					// Because the constructor sets a default object, this is sent even when no
					// WeChat authorisation has happened.
					CallbackFunction("WeChatData",Instance.WechatUserInfo);
				}
			}
			else if (filename == HtmlPageFilename)
			{
				if (DependencyService.Get<IWechatService>().IsWxInstalled)
				{
                    CallbackFunction("WeChatLogin", "");
                }
            }


    	}

		protected override string HtmlPageFilename
		{
			get
			{
				return "login.html";
			}
		}

        

        public Action<string> WXLoginAction 
		{
			get
			{
				return (data) => 
				{
					// The outcome is not returned here. This class learns of it only through the
					// auth-success message handled in the constructor.
					DependencyService.Get<IWechatService>().Login();
				};
			}
		}

		public Action<string> GetCheckCodeAction 
		{
			get 
			{
				return async (data) => 
				{
					try
					{
						// The check code request expects the phone number as a long; parse
						// failures and server errors are shown as a toast.
						long phoneNum = long.Parse(data);
						// A non-success status shows the server's message; success shows nothing.
						var result =  await UserService.Instance.SendCheckCode_Server(phoneNum);
						Logger.Debug(result.statusCode);
						if (result.statusCode != StatusCode.CODE_成功)
							UserDialogs.Instance.WarnToast("错误", result.statusMessage);
					}
					catch (Exception ex)
					{
						Logger.Debug(ex.Message);
						UserDialogs.Instance.WarnToast("错误", ex.Message);
					}
				};
			}
		}

        public Action<string> UpdatePasswordAction
        {
            get
            {
                return async (data) =>
                {
                    try
                    {
                        // The loading dialog is hidden on every path: success, server error and
                        // exception.
                        UserDialogs.Instance.ShowLoading("正在重置中,请稍后...");
                        var reg = Deserialize<RegisteModel>(data);
                        var result = await UserService.Instance.UpdatePassword_Server(reg);
                        

                        switch (result.statusCode)
                        {
                            case StatusCode.CODE_成功:
                                UserDialogs.Instance.HideLoading();
                                await Page.DisplayAlert("提示", "修改成功", "确认");
                                // After a successful reset, the page goes back to the login page.
                                LoadUrl("login.html");
                                break;
                            default:
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.WarnToast("错误", result.statusMessage);
                                break;
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex.Message);
                        UserDialogs.Instance.WarnToast("错误", ex.Message);
                        UserDialogs.Instance.HideLoading();
                    }
                };
            }
        }

        public Action<string> RegisterAction
        {
            get
            {
                return async (data) =>
                {
                    try
                    {
                        UserDialogs.Instance.ShowLoading("正在校验中，请稍候...");

                        var reg = Deserialize<RegisteModel>(data);
                        Logger.Debug(Instance.WechatUserInfo.unionid);
                        // Links the new account to the WeChat id held in WechatUserInfo, which
                        // keeps its default value when WeChat was never used.
                        reg.union_id = Instance.WechatUserInfo.unionid;
                        var result = await UserService.Instance.Register_Server(reg);

                        switch (result.statusCode)
                        {
                            case StatusCode.CODE_成功:

                                // The token stays in _token and is not yet committed to
                                // UserService. The user database is switched and the REST token
                                // header is set before the project, notice and dictionary services
                                // are initialised one after another.
                                _token = result.data;
                                if (_token != null)
                                {
                                    DependencyService.Get<ISQLite>().SwitchUserDb(_token.UserId);
                                    ApiRestClient.Instance.ResetTokenHeader(_token.Token);
                                    await ProjectService.Instance.Init();
                                    await NoticeService.Instance.Init();
                                    await SysDictService.Instance.Init();
                                }
                                // Profile completion continues on regFinally.html, which calls
                                // updateUserInfo.
                                LoadUrl("regFinally.html");
                                UserDialogs.Instance.HideLoading();
                                break;
                            default:
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.WarnToast("错误", result.statusMessage);
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex.Message);
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.WarnToast("错误", ex.Message);
                    }
                };
            }
        }

        public Action<string> UpdateUserInfoAction {
            get
            {
                return async (data) =>
                {
                    // Shown before the try, so the finally block hides it on every exit, including
                    // the early returns for missing input.
                    UserDialogs.Instance.ShowLoading("正在提交");
                    try
                    {
                        var info = Deserialize<RegistUpdateUserInfo>(data);
                        Logger.Debug(_token.ToString());
                        Logger.Debug(_token.UserId);
                        var user = await UserService.Instance.GetUserIntro(_token.UserId);

                        // The avatar source is the clipped local file resized with 400 by 400
                        // bounds, else the WeChat head image URL, else the user is prompted and
                        // the method stops. The upload happens before name and sex are checked.
                        if (_iconFile != null)
                        {

                            var imgData = await DependencyService.Get<IImageResizer>()
                                .ResizeImage(_iconFile, 400, 400);



							var attach = await MediaFileService.Instance.Upload("icon.jpg", imgData, 0, _token);
							user.icon_id = attach.Id;
							
                        }
						else if (Instance.WechatUserInfo != null && !string.IsNullOrEmpty(Instance.WechatUserInfo.headimgurl))
						{
							byte[] imgData = await MediaFileService.Instance.DownloadFile(Instance.WechatUserInfo.headimgurl);

							var attach = await MediaFileService.Instance.Upload("icon.jpg", imgData, 0, _token);
							user.icon_id = attach.Id;

						}
                        else
                        {
                            UserDialogs.Instance.HideLoading();
                            await Page.DisplayAlert("提示", "请上传头像", "确认");
							return;
                        }
                        if (string.IsNullOrEmpty(info.name))
                        {
                            UserDialogs.Instance.HideLoading();
                            await Page.DisplayAlert("提示", "请填写姓名", "确认");
							return;
                        }

                        Logger.Debug(info.sex);

                        if (string.IsNullOrEmpty(info.sex))
                        {
                            UserDialogs.Instance.HideLoading();
							await Page.DisplayAlert("提示", "请选择性别", "确认");
                            return;
                        }
						
                        // The sex value must be a decimal number from 0 to 255, e.g. "1" gives 1.
                        // Other text throws, and the catch below shows it as a toast.
                        user.sex = byte.Parse(info.sex);

                        user.name = info.name;

                        var result = await UserService.Instance.PutUserInfo(user);

                        switch (result.statusCode)
                        {

                            case StatusCode.CODE_成功:
                                // Committing the token, then registering with XgService, marks the
                                // user as logged in only once the profile is saved.
                                UserService.Instance.AccessToken = _token;
								XgService.Instance.RegisterToken();
								// Same navigation rule as AfterLogin. The pop path here also
								// broadcasts the user-changed message.
								if (_isMainPage || Device.OS == TargetPlatform.Android)
								{
									Application.Current.MainPage = new NavigationPage(new HomePage());
								}
								else 
                                {
                                        AppHelper.HomePage.TransToProjectPage();
                                        AppHelper.HomePage.RefreshProject();
										MessagingCenter.Send(UserService.Instance, MessagingConstans.Message_UserService_UserChanged);
                                        AppHelper.PopPage(Page);
                                    

                                }
                                break;
                            default:
                                UserDialogs.Instance.WarnToast("错误", result.statusMessage);
                                UserDialogs.Instance.HideLoading();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Debug(ex.Message);
                        Common.ExceptionToastHelper.Toast(ex);
                    }
					finally
					{ 
						UserDialogs.Instance.HideLoading();
					}
                };
            }
        }

        public Action<string> LoginAction 
		{
			get {
				return async (data)=>
				{
					try
					{
						var d = Deserialize<LoginModel>(data);
						// A unionid is passed whenever WechatUserInfo is set, so a phone login can
						// also carry the WeChat id.
						_token = await UserService.Instance.Login(d.phonenum, d.password, Instance.WechatUserInfo == null ? "" : Instance.WechatUserInfo.unionid);
                        if (_token != null)
                        {
                            AfterLogin(_token);
                        }
                        else
                        {
                            // A null token is reported as a wrong phone number or password.
                            UserDialogs.Instance.ShowError("用户名或密码不正确", 3000);

                        }
                    }
					catch(Exception ex)
					{
						Common.ExceptionToastHelper.Toast(ex);
					}
				};
			}
		}

		/// <summary>
		/// Shared by phone and WeChat login. It refreshes the stored user info, then treats icon_id
		/// 0 as an incomplete profile: the token is kept in _token and regFinally.html is loaded.
		/// Otherwise the token is committed and the home page is shown. As an async void method, it
		/// catches its own exceptions.
		/// </summary>
		async void AfterLogin(AccessTokenData token) 
		{
			try
			{
				var updated = await UserService.Instance.UpdateUserInfo(token.UserId);
				if (!updated)
	            {
	                UserDialogs.Instance.WarnToast("更新当前用户信息失败");
	                return;
	            }
				var userInfo = await UserService.Instance.GetUserIntro(token.UserId);
				if (userInfo.icon_id == 0)
				{
					_token = token;

					UserDialogs.Instance.WarnToast("需要填写用户信息");
					LoadUrl("regFinally.html");

				}
				else
				{
					UserService.Instance.AccessToken = token;
					XgService.Instance.RegisterToken();
				
					if (_isMainPage || Device.OS == TargetPlatform.Android)
					{
						Application.Current.MainPage = new NavigationPage(new HomePage());
					}
					else
					{
						AppHelper.HomePage.TransToProjectPage();
						AppHelper.HomePage.RefreshProject();
						AppHelper.PopPage(Page);
					}
				}
			}
			catch (Exception ex)
			{
				Common.ExceptionToastHelper.Toast(ex);
			}
		}

		public Action<string> PickFileAction {
			get
			{
				return async (data) => 
				{
					// The result is the chosen button text, the cancel text, or null when the
					// sheet is dismissed.
					var fileAction = await Page.DisplayActionSheet(null, "取消", null, new string[] { "拍照", "选取现有的" });
					var _mediaPicker = Resolver.Resolve<IMediaPicker>();
					if (fileAction == null || fileAction.Equals("取消"))
					{
						return;
					}
					try
					{
						XLabs.Platform.Services.Media.MediaFile _file = null;
						switch (fileAction)
						{
							case "拍照":
								// Both sources request the front camera and a 400 pixel maximum
								// dimension.
								_file = await _mediaPicker.TakePhotoAsync(new CameraMediaStorageOptions
								{
									DefaultCamera = CameraDevice.Front,
									MaxPixelDimension = 400
								});
								break;

							case "选取现有的":
								_file = await _mediaPicker.SelectPhotoAsync(new CameraMediaStorageOptions
								{
									DefaultCamera = CameraDevice.Front,
									MaxPixelDimension = 400
								});

								break;
							default:
								break;
						}
						Logger.Debug(_file?.Path);
						
						if (_file != null) 
						{
							var _image = await FileSystem.Current.GetFileFromPathAsync(_file.Path);

                            // Opens the clip page on the picked image. When clipping finishes, the
                            // handler stores the clipped path in _iconFile for
                            // UpdateUserInfoAction and sends the image back to the login page as a
                            // data URI through "pickimage_callback".
                            var cie = new ClipImageExtentions(_image);
                            cie.OnClipFinish += async (r, e) =>
                            {
                                _iconFile = cie.ClipLocalFilename;

                                var image = await FileSystem.Current.GetFileFromPathAsync(_iconFile);
                                using (var _imgStream = await image.OpenAsync(FileAccess.Read))
                                {
                                    try
                                    {
                                        
                                        // The buffer is sized to the whole stream and filled with
                                        // a single Read call.
                                        byte[] imageBytes = new byte[_imgStream.Length];
                                        _imgStream.Read(imageBytes, 0, imageBytes.Length);
                                        string base64String = Convert.ToBase64String(imageBytes);
                                        base64String = "data:image/jpeg;base64," + base64String;
                                        DallatoResultObject result = new DallatoResultObject();
                                        result.statusCode = StatusCode.CODE_成功;
                                        result.data = base64String;
                                        CallbackFunction("pickimage_callback", result);

                                    }
                                    catch (Exception ex)
                                    {
                                        Logger.Debug(ex.Message);
                                        
                                    }
                                }
                            };
                            AppHelper.PushPage(cie.Page);
						}
					}
					catch (Exception ex) 
					{
						Logger.Debug(ex.Message);
					}
				};
				
			}
		}

        
		
        
	}
}
