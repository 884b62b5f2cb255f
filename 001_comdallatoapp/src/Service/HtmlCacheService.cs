/*
 * Keeps local copies of the web pages, scripts, styles and images used by the app's HTML views,
 * plus a per-URL record of cached pages. Update compares the version number served as version.html
 * with the locally stored one. When they differ, it re-downloads the fixed asset lists in the
 * order scripts, styles, images, and only then saves the new number. UpdateCache serves one page
 * by URL, reusing its stored file when the version matches and otherwise downloading it or writing
 * supplied content. All downloads go through Download, and the server root is read once from
 * ConfigService when the singleton is created.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using com.dallato.app.Po;
using com.dallato.app.Dao;

using PCLStorage;
namespace com.dallato.app.Service
{
	public class HtmlCacheService
	{
		public static HtmlCacheService Instance
		{
			get{
				return instance;
			}
		}
		private static HtmlCacheService instance = new HtmlCacheService();
		/// <summary>
		/// Read only at construction, so a profile change made later through ConfigService is not
		/// seen by this instance.
		/// </summary>
		private string server = Service.ConfigService.Instance.HtmlServerRoot;

		/// <summary>
		/// -1 means unknown. A failed read leaves it at -1, so each later get retries the file.
		/// </summary>
		private int _currentVersion = -1;
		public int CurrentVersion
		{
			get {
				try{
					
					if (_currentVersion == -1)
					{
						var file = SecureStorageService.Instance.Get<String> (SecureStorageService.Key_HtmlCacheVersionFile);
						// Blocks the caller until the file is read. The file holds the number as
						// plain text, e.g. "12" parses to 12; a missing path, a missing file or
						// non-numeric text lands in the catch and yields -1.
						_currentVersion = Task.Run (async () => {

							var readfile = await FileSystem.Current.GetFileFromPathAsync (file);

							using(var stream = await readfile.OpenAsync(PCLStorage.FileAccess.Read))
							{
								var result = new StreamReader (stream).ReadToEnd ();
								Logger.Debug(result);
								return int.Parse (result);
							}
						}).Result;
					}
					return _currentVersion;
				}catch {
					return -1;
				}
			}
			set{
				Logger.Debug(value.ToString ());
				// Writes the number into version.html and records that file's path for the getter.
				// It waits for completion before caching the value in memory, so the field changes
				// only after the write returns.
				Task.Run (async () => {
					var winfile = await FileService.CreateHtmlFile("version.html");

					SecureStorageService.Instance.Set (SecureStorageService.Key_HtmlCacheVersionFile, winfile.Path);

					using(var stream = await winfile.OpenAsync (PCLStorage.FileAccess.ReadAndWrite))
					{
						StreamWriter streamWriter=new StreamWriter(stream);

						streamWriter.Write (value.ToString());
						streamWriter.Flush();
						return value;
					}
				}).Wait();
				_currentVersion = value;
			}
		}


		private async Task<string> GetVersion_Server()
		{
			try{
				// Any request failure becomes an empty string, which makes int.Parse in Update
				// throw and Update return false.
				var result = await ApiRestClient.Instance.RestClient.GetAsync<string> (server + "version.html");
				return result;
			}catch(Exception e){
				Logger.Debug (e.Message);
				return "";
			}
		}

		public async Task<Boolean> Update()
		{
			try{

             
				var server_version = int.Parse (await GetVersion_Server ());
				// A -1 local version always forces a full download. For example, local 3 with
				// server 4 refreshes everything, while local 4 with server 4 does nothing.
				if (CurrentVersion == -1 || CurrentVersion != server_version) {
					if (!await UpdateJs ())
						return false;
					if (!await UpdateCss ())
						return false;
					if (!await UpdateImg ())
						return false;
					// Saved only after all three groups report success, so a failure in any group
					// keeps the old number and the next Update retries every group.
					CurrentVersion = server_version;
				}
				return true;
			}catch(Exception e){
				Logger.Debug (e.Message);
				return false;
			}
		}


		/// <summary>
		/// Downloads each page and script in turn to a fixed local name. It returns false only when
		/// creating or opening a file throws, because Download logs and swallows fetch errors
		/// itself.
		/// </summary>
		public async Task<Boolean> UpdateJs(){
			try {
				

				//regFinally.html
				var url = server + "regFinally.html";
				var file = await FileService.CreateHtmlFile("regFinally.html");
				await Download(url, file);

				//regFirst.html
				url = server + "regFirst.html";
				file = await FileService.CreateHtmlFile("regFirst.html");
				await Download(url, file);

				//forgetPassword.html
				url = server + "forgetPassword.html";
				file = await FileService.CreateHtmlFile("forgetPassword.html");
				await Download(url, file);

				//hammer.js
				url = server + "js/hammer.js";
				file = await FileService.CreateHtmlJsFile("hammer.js");
				await Download(url, file);

				//iscroll-zoom.js
				url = server + "js/iscroll-zoom.js";
				file = await FileService.CreateHtmlJsFile("iscroll-zoom.js");
				await Download(url, file);

				//jquery.photoClip.js
				url = server + "js/jquery.photoClip.js";
				file = await FileService.CreateHtmlJsFile("jquery.photoClip.js");
				await Download(url, file);

				//app.js
				url = server + "js/app.js";
				file = await FileService.CreateHtmlJsFile("app.js");
				await Download(url, file);

				//city.data-3.js
				url = server + "js/city.data-3.js";
				file = await FileService.CreateHtmlJsFile("city.data-3.js");
				await Download (url, file);

				//common.js
				url = server + "js/common.js";
				file = await FileService.CreateHtmlJsFile("common.js");
				await Download (url, file);

				//dropload.js
				url = server + "js/dropload.js";
				file = await FileService.CreateHtmlJsFile("dropload.js");
				await Download (url, file);

				//idangerous.swiper.min.js
				url = server + "js/idangerous.swiper.min.js";
				file = await FileService.CreateHtmlJsFile("idangerous.swiper.min.js");
				await Download (url, file);

				//jquery.min.js
				url = server + "js/jquery.min.js";
				file = await FileService.CreateHtmlJsFile("jquery.min.js");
				await Download (url, file);

				//jquery.smint.js
				url = server + "js/jquery.smint.js";
				file = await FileService.CreateHtmlJsFile("jquery.smint.js");
				await Download (url, file);

				//jquery.tmpl.js
				url = server + "js/jquery.tmpl.js";
				file = await FileService.CreateHtmlJsFile("jquery.tmpl.js");
				await Download (url, file);

				//mui.lazyload.img.js
				url = server + "js/mui.lazyload.img.js";
				file = await FileService.CreateHtmlJsFile("mui.lazyload.img.js");
				await Download (url, file);

				//mui.lazyload.js
				url = server + "js/mui.lazyload.js";
				file = await FileService.CreateHtmlJsFile("mui.lazyload.js");
				await Download (url, file);

				//mui.min.js
				url = server + "js/mui.min.js";
				file = await FileService.CreateHtmlJsFile("mui.min.js");
				await Download (url, file);

				//mui.picker.js
				url = server + "js/mui.picker.js";
				file = await FileService.CreateHtmlJsFile("mui.picker.js");
				await Download (url, file);

				//mui.picker.min.js
				url = server + "js/mui.picker.min.js";
				file = await FileService.CreateHtmlJsFile("mui.picker.min.js");
				await Download (url, file);

				//mui.poppicker.js
				url = server + "js/mui.poppicker.js";
				file = await FileService.CreateHtmlJsFile("mui.poppicker.js");
				await Download (url, file);

				//mui.previewimage.js
				url = server + "js/mui.previewimage.js";
				file = await FileService.CreateHtmlJsFile("mui.previewimage.js");
				await Download (url, file);

				//mui.zoom.js
				url = server + "js/mui.zoom.js";
				file = await FileService.CreateHtmlJsFile("mui.zoom.js");
				await Download (url, file);
				return true;
			}catch(Exception e){
				Logger.Debug (e.Message);
				return false;
			}
		}

		/// <summary>
		/// Same pattern as UpdateJs, for the two image files.
		/// </summary>
		public async Task<Boolean> UpdateImg(){
			try {
				

				//loading.gif
				var url = server + "img/loading.gif";
				var file = await FileService.CreateHtmlImgFile("loading.gif");
				await Download(url, file);

				//logo.png
				url = server + "img/logo.png";
				file = await FileService.CreateHtmlImgFile("logo.png");
				await Download(url, file);
				
				return true;
			}catch(Exception e){
				Logger.Debug (e.Message);
				return false;
			}

		}


		/// <summary>
		/// Same pattern for the style sheets; the icon font is also placed among the CSS files.
		/// </summary>
		public async Task<Boolean> UpdateCss()
		{
			try{
				


				//common.css
				var url = server + "css/common.css";
				var file = await FileService.CreateHtmlCssFile("common.css");
				await Download (url, file);

				//mui.poppicker.css
				url = server + "css/mui.poppicker.css";
				file = await FileService.CreateHtmlCssFile("mui.poppicker.css");
				await Download (url, file);

				//mui.picker.css
				url = server + "css/mui.picker.css";
				file = await FileService.CreateHtmlCssFile("mui.picker.css");
				await Download (url, file);

				//mui.picker.min.css
				url = server + "css/mui.picker.min.css";
				file = await FileService.CreateHtmlCssFile("mui.picker.min.css");
				await Download (url, file);

				//icomoon.ttf
				url = server + "css/icomoon.ttf";
				file = await FileService.CreateHtmlCssFile("icomoon.ttf");
				await Download (url, file);
				
				return true;
			}catch(Exception e){
				Logger.Debug (e.Message);
				return false;
			}
		}


		/// <summary>
		/// Opens the file for writing before fetching, then writes the fetched bytes. A failed
		/// fetch is only logged, and the file's path is returned whether or not bytes were written.
		/// </summary>
		private async Task<string> Download(string url, IFile file){

			using(var stream = await file.OpenAsync (PCLStorage.FileAccess.ReadAndWrite))
			{
				try{
					
					var bytes =  await MediaFileService.Instance.DownloadFile(url);
					stream.Write (bytes, 0, bytes.Length);
					
				}catch(Exception e){
					Logger.Debug (e.Message);
				}

			}
			return file.Path;
		}

		public string GetFilenameFromUrl(Uri uri)
		{
			var seg = uri.Segments;
			if (seg.Length > 0) {
				return seg [seg.Length - 1];
			} else {
				return Guid.NewGuid().ToString()+".html";
			}

		}

		public void ClearCache(){
			HtmlCacheDao dao = new HtmlCacheDao ();
			dao.DeleteAll ();
		}

		/// <summary>
		/// Returns the local path of the page for uri, or null on any error. A version of 0 means
		/// the current cache version, and records are matched on the lowercased absolute URL.
		/// </summary>
		public async Task<string> UpdateCache(Uri uri, int version = 0,  string content = null){
			if (version == 0) {
				version = CurrentVersion;
			}

			var url = uri.AbsoluteUri;
			try{
				var dao = new HtmlCacheDao();
				HtmlCache cache = null;
				try{
					// First throws when no row matches; the empty catch turns that into a null
					// cache, i.e. a miss.
					cache= dao.TableQuery.Where (d => d.url == url.ToLower()).First ();
				}catch{

				}
					
				// Reuses the stored file only when its version equals the requested one and the
				// file can still be fetched; otherwise the page is rebuilt below.
				if(cache != null && cache.version == version){
					var readfile = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(cache.local_path);
					if (readfile != null)
					{
						return cache.local_path;
					}
				}

				var filename = GetFilenameFromUrl (uri);

				Logger.Debug (filename);
				var localfile = await FileService.CreateHtmlFile (filename);

				// Supplied content replaces the download, letting a caller cache HTML it already
				// holds.
				if (string.IsNullOrEmpty(content)) {
					await Download (url, localfile);
				} else {

					using(var writestream = await localfile.OpenAsync (PCLStorage.FileAccess.ReadAndWrite))
					{
						StreamWriter streamWriter=new StreamWriter(writestream);

						streamWriter.Write (content);
						streamWriter.Flush();
					}
				}

				// An existing record keeps its earlier local_path and update_time; only its
				// version changes before saving.
				if (cache == null) {
					cache = new HtmlCache {
						update_time = DateTime.Now,
						local_path = localfile.Path,
						url = url.ToLower()
					};
				}
				cache.version = version;
				dao.UpdateOrInsert (cache);
				return localfile.Path;
			}catch(Exception e){
				Logger.Debug (e.Message);
				return null;
			}
		}


	}
}
