/*
 * Holds one shared REST client resolved from the XLabs IoC container and keeps its access-token
 * header in step with the current user.
 */
using System;
using Acr.UserDialogs;
using com.dallato.app.Model;
using XLabs.Web;
using XLabs.Ioc;

namespace com.dallato.app.Service
{
	public class ApiRestClient
	{
		static ApiRestClient _instance = new ApiRestClient ();
		IRestClient restClient;

		public string ApiServer{ 
			get{ 
				return ConfigService.Instance.RestApiServer;
			} 
		}

		public static ApiRestClient Instance { get { return _instance; } }

		/// <summary>
		/// Runs once, when the type is first used. If CurrentUserId is positive, the stored token
		/// is applied. Any exception from resolving or reading is discarded.
		/// </summary>
		private ApiRestClient ()
		{
			try{
				restClient=Resolver.Resolve<IRestClient>();
				if (UserService.Instance.CurrentUserId > 0) {
					ResetTokenHeader(UserService.Instance.AccessToken.Token);
				}
			}
			catch(Exception){
			}
		}

		public void ResetTokenHeader(string token){
			// Removing the header first keeps at most one token header, and a null or empty token
			// leaves none.
			RestClient.RemoveHeader (AccessTokenData.Key_Header_Token);
			if(!string.IsNullOrEmpty(token))
			{
				RestClient.AddHeader (AccessTokenData.Key_Header_Token, token);
			}
		}

		public IRestClient RestClient {
			get {
				return restClient;
			}
		}

	}
}
