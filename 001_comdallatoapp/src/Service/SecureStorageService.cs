/*
 * Wraps the platform secure store as a typed key-value store: values are serialized to bytes with
 * the resolved JSON serializer and stored under the Key_ constants. One lazily created instance is
 * shared. Its dependencies come from the XLabs resolver, so they must be registered before the
 * first Instance access.
 */
using XLabs.Platform.Services;
using XLabs.Serialization;
using XLabs.Ioc;

namespace com.dallato.app.Service
{
	internal class SecureStorageService
	{
		private static SecureStorageService _instance;
		private static object mutex = "";
		private ISecureStorage storage;
		private IJsonSerializer serializer;

		public const string Key_CurrentProjectId = "CurrentProjectId";
		public const string Key_AccessToken = "AccessToken";
		public const string Key_CurrentXgToken = "CurrentXgToken";
		public const string Key_ConfigServiceHtmlCache = "ConfigServiceHtmlCache";
		public const string Key_HtmlServerRoot = "HtmlServerRoot";
		public const string Key_RestApiServer = "RestApiServer";
		public const string Key_IsDebugMode = "IsDebugMode";
		public const string Key_HtmlCacheVersionFile = "HtmlCacheVersionFile";



		private SecureStorageService ()
		{
			storage = Resolver.Resolve<ISecureStorage> ();
			serializer = Resolver.Resolve<IJsonSerializer> ();	
		}

		public static SecureStorageService Instance {
			get {

				if (_instance == null) {
					lock (mutex) {
						if (_instance == null) {
							_instance = new SecureStorageService ();
						}
					}
				}
				return _instance;
			}
		}

		/// <summary>
		/// Removes session data only; the server addresses, HTML cache flag and version-file path
		/// stay.
		/// </summary>
		public void Clear()
		{
			storage.Delete (Key_AccessToken);
			storage.Delete (Key_CurrentProjectId);
			storage.Delete (Key_CurrentXgToken);
			storage.Delete (Key_IsDebugMode);
		}


		public void Set<T>(string key, T value)
		{
			storage.Store (key, serializer.SerializeToBytes<T> (value));
		}

		public T Get<T>(string key)
		{
			// Any failure, including a key that was never stored, returns default(T), e.g. false,
			// 0 or null.
			try{
				return serializer.Deserialize<T>(storage.Retrieve(key));
			}catch{
				return default(T);
			}

		}

	}
}
