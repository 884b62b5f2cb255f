/*
 * Binds and unbinds this device's push token with the server and turns push payloads into
 * navigation. RegisterToken posts the token with a platform code and, on success, saves it in
 * secure storage; the server calls log exceptions and return default results instead of throwing.
 * For an incoming push, GetCustomContent extracts a sync_id from its JSON, and ProcessNotification
 * looks up the project message stored for that id, returns to the root page and opens the page
 * that matches the message type.
 */
using com.dallato.app.Model;
using com.dallato.app.Model.XgPush;
using com.dallato.app.Po;
using com.dallato.app.Service;
using System;
using System.Threading.Tasks;
using XLabs.Ioc;
using XLabs.Serialization;
using Xamarin.Forms;

namespace com.dallato.app.Service.Api
{
    /// <summary>
    /// Shape of the push payload's custom JSON; only sync_id is read.
    /// </summary>
    public class CustomContent
    {
        public long sync_id { set; get; }
    }

    /// <summary>
    /// 信鸽推送扩展服务
    /// </summary>
    public class XgService
    {
        private XgService()
        {
            // The serializer is resolved when the static singleton is created, so an
            // IJsonSerializer must be registered with Resolver before the type is first used.
            serializer = Resolver.Resolve<IJsonSerializer>();
         }

        private static XgService instance = new XgService();
        public static XgService Instance
        {
            get
            {
                return instance;
            }
        }

        private string ApiTokenBind
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/xgtoken/bind";
            }
        }

		private string ApiTokenLogoff
		{
			get
			{
				return ApiRestClient.Instance.ApiServer + "api/xgtoken/logoff";
			}
		}

		#region 退出
		public async Task<DallatoResultBoolean> LogoffToken_Server()
		{
			try
			{
				// Logoff is a plain GET with no body; any exception is logged and a new default
				// DallatoResultBoolean is returned in its place.
				var data = await ApiRestClient.Instance.RestClient.GetAsync<DallatoResultBoolean>(ApiTokenLogoff);
				return data;
			}
			catch(Exception ex)
			{
				Logger.Debug(ex.Message);
				return new DallatoResultBoolean();
			}
		}
		#endregion
		#region 注册Token

		/// <summary>
		/// Network or serialization failures come back as a default DallatoResultBoolean, so a
		/// caller sees a non-success result rather than an exception.
		/// </summary>
		private async Task<DallatoResultBoolean> RegisterToken_Server(RegisterTokenModel token)
        {
            try
            {
                var data = await ApiRestClient.Instance.RestClient.PostAsync<DallatoResultBoolean>(ApiTokenBind, token);
                return data;
            }
            catch(Exception ex)
            {
                Logger.Debug(ex.Message);
                return new DallatoResultBoolean();
            }
        }

        private string CurrentXgToken
        {
            set
            {
                SecureStorageService.Instance.Set<string>(SecureStorageService.Key_CurrentXgToken, value);
            }
            get
            {
                return SecureStorageService.Instance.Get<string>(SecureStorageService.Key_CurrentXgToken);
            }
        }

        
        public async Task<DallatoResultBoolean> RegisterToken()
        {
            // With no token there is nothing to bind, so the call reports success without
            // contacting the server.
            if (string.IsNullOrEmpty(AppHelper.XgToken))
            {
                return new DallatoResultBoolean()
                {
                    statusCode = StatusCode.CODE_成功
                };
            }
            else
            {
                RegisterTokenModel token = new RegisterTokenModel()
                {
                    Platform = (byte)Device.OnPlatform<PlatformType>(PlatformType.iOS_生产环境, PlatformType.Android, PlatformType.Android),
                    Token = AppHelper.XgToken
                };
                var result = await RegisterToken_Server(token);
                if (result.statusCode == StatusCode.CODE_成功)
                {
                    // The token is stored only after the server accepts it, so a failed bind
                    // leaves the previously stored token in place.
                    CurrentXgToken = AppHelper.XgToken;
                }
                return result;
            }
        }

        #endregion

        #region 推送处理
        private IJsonSerializer serializer;
        public CustomContent GetCustomContent(string json)
        {
            try
            {
                var result = serializer.Deserialize<CustomContent>(json);
                return result;
            }
            catch
            {
                // Any deserialization error yields null, so callers must check for null before
                // reading sync_id.
                return null; 
            }
        }
        public void ProcessNotification(long syncId)
        {
            // When no message is recorded for the sync id, nothing happens and navigation is left
            // untouched.
            var message = ProjectMessageService.Instance.GetMessageBySyncId(syncId);
            if (message != null)
            {
                ProjectMessageService.MessageType type = (ProjectMessageService.MessageType)message.type;
                // Popping to root first means each Open call starts from the home page; message
                // types not listed below end there with nothing opened.
                AppHelper.PopToRoot();
                switch(type)
                {
                    case ProjectMessageService.MessageType.项目通知:
                    case ProjectMessageService.MessageType.我创建的通知:
                        AppHelper.HomePage.OpenNotice(message);
                        break;
                    case ProjectMessageService.MessageType.项目通知确认:
                        //读取通知
						message = ProjectMessageService.Instance.GetMySendNoticeMessage(message.outer_id);
						if(message != null)
						{
							AppHelper.HomePage.OpenNotice(message);
						}
                        break;
                    case ProjectMessageService.MessageType.项目加入申请:
                        AppHelper.HomePage.OpenJoinRequest(message);
                        break;
                    case ProjectMessageService.MessageType.同意项目加入申请:
                    case ProjectMessageService.MessageType.项目成员:
                        AppHelper.HomePage.OpenProject(message);
                        break;
                }
            }
        }

        #endregion
    }
}
