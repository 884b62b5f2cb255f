/*
 * Keeps the app's server addresses and flags in secure storage rather than in fields, so each
 * property read or write goes through SecureStorageService and values survive restarts. The single
 * instance seeds production defaults on first run. The Set*Config methods switch all three
 * settings together between store, test and production profiles.
 */
using System;
using Xamarin.Forms;
using Acr.UserDialogs;
using XLabs.Caching;

namespace com.dallato.app.Service
{
	public class ConfigService
	{
		public static ConfigService Instance
		{
			get{
				return instance;
			}
		}
		private static ConfigService instance = new ConfigService();
		/// <summary>
		/// Runs once, when the static instance is initialized. An empty stored REST address is
		/// taken as a first run, so all three defaults are written then; stored values are left
		/// alone on later starts.
		/// </summary>
		private ConfigService ()
		{
			if (string.IsNullOrEmpty (RestApiServer)) {
				RestApiServer = "https://api.service.example/";
				HtmlServerRoot = "https://html.service.example/";
				HtmlCache = true;
			}
		}


		public void UpdateConfig(){

		}

		public void SetAppStoreConfig(){
			HtmlCache = false;
			RestApiServer = "https://store-api.service.example/";
			HtmlServerRoot = "https://store-html.service.example/";
		}

		public void SetTestConfig(){
			HtmlCache = false;
			RestApiServer = "https://test-api.service.example/";
			HtmlServerRoot = "https://test-html.service.example/";
		}

		public void SetProductConfig(){
			HtmlCache = true;
			RestApiServer = "https://api.service.example/";
			HtmlServerRoot = "https://html.service.example/";
		}

		public bool HtmlCache
		{
			get { 
				// If the read throws, true is written back so that later reads find a stored
				// value.
				try {
					return SecureStorageService.Instance.Get<Boolean>(SecureStorageService.Key_ConfigServiceHtmlCache);
				}catch{
					SecureStorageService.Instance.Set<Boolean>(SecureStorageService.Key_ConfigServiceHtmlCache, true);
					return true;
				}
			}
			set{ 
				SecureStorageService.Instance.Set<Boolean> (SecureStorageService.Key_ConfigServiceHtmlCache, value);
			}
		}

		public string HtmlServerRoot
		{
			get {
				return SecureStorageService.Instance.Get<String> (SecureStorageService.Key_HtmlServerRoot);
			}
			set{ 
				SecureStorageService.Instance.Set (SecureStorageService.Key_HtmlServerRoot, value);
			}
		}

		public string RestApiServer
		{
			get {
				return SecureStorageService.Instance.Get<String> (SecureStorageService.Key_RestApiServer);
			}
			set{
				SecureStorageService.Instance.Set (SecureStorageService.Key_RestApiServer, value);
			}
		}

		public bool IsDebugMode
		{
			get {
				return SecureStorageService.Instance.Get<Boolean> (SecureStorageService.Key_IsDebugMode);
			}
			set{
				SecureStorageService.Instance.Set (SecureStorageService.Key_IsDebugMode, value);
			}
		}
   
	}
}
