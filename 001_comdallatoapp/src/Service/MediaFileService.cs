/*
 * Resolves media files by numeric id, keeping a local row per file and, on request, a downloaded
 * copy in app storage. GetMedia reads the row through MediaFileDao. When the row is absent, it
 * fetches the metadata from the server and inserts it with an empty LocalPath. GetUrl and
 * GetLocalPath both start from GetMedia. GetLocalPath downloads the bytes once, writes them to a
 * file named after the id and saves that path in the row. Upload posts bytes as multipart form
 * data, using the caller's token or the logged-in user's.
 */
using com.dallato.app.Dao;
using com.dallato.app.Model;
using com.dallato.app.Model.Po;
using com.dallato.app.Po;
using com.dallato.Model.Notice;
using PCLStorage;
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using XLabs.Ioc;

namespace com.dallato.app.Service
{
    public class MediaFileService
    {
        static MediaFileService instance = new MediaFileService();
        public static MediaFileService Instance
        {
            get
            {
                return instance;
            }
        }

        #region API
        /// <summary>
        /// Each endpoint property is rebuilt from ApiRestClient.Instance.ApiServer on every read,
        /// and string.Format fills {0} with the media id.
        /// </summary>
        string ApiGetMediaUrl
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/media/{0}/url";
            }
        }

        string ApiGetMediaMeta
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/media/{0}/meta";
            }
        }

        string MediaSetExpiredTime
        {
            get
            {
                return ApiRestClient.Instance.ApiServer + "api/media/SetExpiredTime/{0}";
            }
        }
        #endregion

        #region Sync Api
        public async Task<string> GetMediaUrl_Server(long id)
        {
            var data = await ApiRestClient.Instance.RestClient.GetAsync<string>(string.Format(ApiGetMediaUrl, id));
            return data;
        }


        public async Task<media_file_info> GetMediaMeta_Server(long id)
        {
            var data = await ApiRestClient.Instance.RestClient.GetAsync<media_file_info>(string.Format(ApiGetMediaMeta, id));
            return data;
        }

        /// <summary>
        /// Reads the whole body into memory with a new HttpClient. A non-success status or a
        /// network error comes out of GetByteArrayAsync as an exception, which GetLocalPath
        /// catches.
        /// </summary>
        public async Task<Byte[]> DownloadFile(string url)
        {
            using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
            var data = await http.GetByteArrayAsync(url);
            Logger.Debug(data.Length + ":" + url);
            return data;
        }

        /// <summary>
        /// 新增媒体文件
        /// </summary>
        /// <param name="filename">文件地址</param>
        /// <param name="expireDays">文件保留时间（天数）</param>
        /// <param name="fileBytes">文件内容</param>
        /// <returns></returns>
        public async Task<AttachmentModel> Upload(string filename, byte[] fileBytes, int expireDays, AccessTokenData token = null)
        {
            // An explicit token is used first and the logged-in user's token only when none is
            // passed. With neither, the method throws before any request is sent.
            if (token == null && UserService.Instance.AccessToken == null)
            {
                throw new Exception("需要登录才能上传文件");
            }
            if (token == null)
            {
                token = UserService.Instance.AccessToken;
            }

            try
            {
                using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
                http.DefaultRequestHeaders.Add(AccessTokenData.Key_Header_Token, token.Token);
                using MultipartFormDataContent multiPart = new MultipartFormDataContent("--");
                multiPart.Add(new StreamContent(new MemoryStream(fileBytes)), "uploadfile", filename);
                // expireDays becomes the last path segment, for example 7 gives api/notice/file/7.
                // The response body is read as JSON whatever its status code.
                var res = await http.PostAsync(ApiRestClient.Instance.ApiServer + "api/notice/file/" + expireDays, multiPart);
                string json = await res.Content.ReadAsStringAsync();
                // Only the data part of the result envelope is returned, so the server's status
                // code and message do not reach the caller.
                return Resolver.Resolve<XLabs.Serialization.IJsonSerializer>().Deserialize<DallatoResult<AttachmentModel>>(json).data;
            }
            catch (Exception ex)
            {
                // Any failure, including a network error or JSON that cannot be parsed, is logged
                // and turned into null, so callers must check for null.
                Logger.Debug(ex.Message);
                return null;
            }
        }
        #endregion

        #region Offline App Service
        /// <summary>
        /// 获取本地缓存的文件地址
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<string> GetLocalPath(long id)
        {
            MediaFile file = await GetMedia(id);
            if (file == null)
            {
                return "";
            }

            // The download runs only while LocalPath is empty. Once a path is saved, later calls
            // return it without touching the network.
            if (string.IsNullOrEmpty(file.LocalPath))
            {
                try
                {
                    //下载文件到本地
                    var f = await FileService.CreateOtherFile(file.Id + ".data");
                    // On a download or write error, LocalPath stays empty and that empty string is
                    // returned, so the next call tries the download again.
                    using (var stream = await f.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                    {
                        var bytes = await DownloadFile(file.Url);
                        stream.Write(bytes, 0, bytes.Length);
                    }
                    // The path is stored only after the bytes have been written and the stream
                    // closed.
                    file.LocalPath = f.Path;
                    MediaFileDao dao = new MediaFileDao();
                    dao.Update(file);
                }
                catch (Exception ex)
                {
                    Logger.Error("MediaFileService.GetLocalPath", ex.Message);
                }
            }
            return file.LocalPath;
        }

        /// <summary>
        /// 获取远程地址
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<string> GetUrl(long id)
        {
            MediaFile file = await GetMedia(id);
            if (file == null)
            {
                return "";
            }

            return file.Url;
        }

        /// <summary>
        /// 将文件信息保存在本地
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<MediaFile> GetMedia(long id)
        {
            // The local row is tried first, and the server is asked only on a miss. The inserted
            // row is read back so the caller gets what the store holds.
            MediaFileDao dao = new MediaFileDao();
            MediaFile file = dao.Get(id);
            if (file == null)
            {
                try
                {
                    //网络中获取文件信息
                    var m = await GetMediaMeta_Server(id);
                    dao.Insert(new MediaFile
                    {
                        ExpiredTime = m.ExpiredTime,
                        Ext = m.Ext,
                        Filename = m.Filename,
                        Id = id,
                        LocalPath = "",
                        Size = m.Size,
                        UpdateTime = DateTime.Now,
                        Url = m.Url
                    }
                        );
                    file = dao.Get(id);
                }
                catch (Exception)
                {
                    // A failed request, a null metadata result or a failed insert all give null
                    // instead of an exception.
                    return null;
                }
            }
            return file;
        }

        public async Task<bool> Init()
        {
            return true;
        }
        #endregion
    }
}
