/*
 * Maps the app's storage categories to folders under the PCLStorage local storage root and creates
 * files inside them. Every folder getter goes through GetFolder, which opens the folder or creates
 * it on first use, so callers never check whether it exists. The Create*File helpers resolve their
 * folder first and then create the file, overwriting any file with the same name. Per-user data
 * sits under a folder named by the user id, and miscellaneous files are grouped by the current
 * local date.
 */
using System;
using System.Threading.Tasks;
using PCLStorage;

namespace com.dallato.app
{
    public static class FileService
    {
        /// <summary>
        /// Relative folder names under local storage; the getters join them with "/" to form nested
        /// paths.
        /// </summary>
        public static readonly string FOLDER_NAME_DB = "db";
        public static readonly string FOLDER_NAME_CACHE = "cache";
        public static readonly string FOLDER_NAME_SOUND = "sound";
        public static readonly string FOLDER_NAME_HTMLCACHE = "htmlcache";
        public static readonly string FOLDER_NAME_PICTURE = "picture";
        public static readonly string FOLDER_NAME_OTHER = "other";

        public static async Task<IFolder> GetCacheFolder()
        {
            return await GetFolder(FOLDER_NAME_CACHE);
        }

        public static async Task<IFolder> GetDbFolder(long userId)
        {
			// Database files are kept per user, so user id 42 resolves to "42/db".
			return await GetFolder(userId + "/" + FOLDER_NAME_DB);
        }

        public static async Task<IFolder> GetSoundFolder()
        {
            return await GetFolder(FOLDER_NAME_SOUND);
        }

        public static async Task<IFolder> GetHtmlCacheFolder()
        {
            return await GetFolder(FOLDER_NAME_HTMLCACHE);
        }

        public static async Task<IFolder> GetHtmlCacheCssFolder()
        {
            return await GetFolder(FOLDER_NAME_HTMLCACHE + "/css");
        }
        public static async Task<IFolder> GetHtmlCacheImgFolder()
        {
            return await GetFolder(FOLDER_NAME_HTMLCACHE + "/img");
        }
        public static async Task<IFolder> GetHtmlCacheJsFolder()
        {
            return await GetFolder(FOLDER_NAME_HTMLCACHE + "/js");
        }

        public static async Task<IFolder> GetPictureFolder()
        {
            return await GetFolder(FOLDER_NAME_PICTURE);
        }

        public static async Task<IFolder> GetOtherFolder()
        {
            // Local time is used, and month and day are not zero-padded, so day 5 of month 3 ends
            // the path with "/3/5" after the year segment.
            var date = DateTime.Now;
            return await GetFolder(FOLDER_NAME_OTHER + "/" + date.Year + "/" + date.Month + "/" + date.Day);
        }
			
        static async Task<IFolder> GetFolder(string name)
        {
			// OpenIfExists makes repeated calls return the existing folder instead of failing or
			// replacing it.
			return await FileSystem.Current.LocalStorage.CreateFolderAsync(name, CreationCollisionOption.OpenIfExists);
        }

        public static async Task<IFile> CreateOtherFile(string filename)
        {
            // The folder is resolved outside the try, so a failure there still reaches the caller.
            var folder = await GetOtherFolder();
            try
            {
                // ReplaceExisting overwrites a same-named file in today's folder; on any error the
                // message is logged and null is returned, so callers must check for null.
                var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
                return file;
            }
            catch (Exception e)
            {
                Logger.Error("", e.Message);
                return null;
            }
        }

        public static async Task<IFile> CreateHtmlFile(string filename)
        {
            var folder = await FileService.GetHtmlCacheFolder();
            // Nothing is caught here, so errors from folder or file creation reach the caller,
            // unlike in CreateOtherFile and CreateHtmlJsFile.
            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
            return file;
        }

        public static async Task<IFile> CreateHtmlImgFile(string filename)
        {
            var folder = await FileService.GetHtmlCacheImgFolder();
            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
            return file;
        }
        public static async Task<IFile> CreateHtmlCssFile(string filename)
        {
            var folder = await FileService.GetHtmlCacheCssFolder();
            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
            return file;
        }

        public static async Task<IFile> CreateHtmlJsFile(string filename)
        {
            // Both the folder lookup and the file creation are covered; a failure is only logged
            // at debug level, and null is returned.
            try{
            var folder = await FileService.GetHtmlCacheJsFolder();
            var file = await folder.CreateFileAsync(filename, CreationCollisionOption.ReplaceExisting);
            return file;
            }catch(Exception e)
            {
                Logger.Debug(e.Message);
                return null;
            }
        }

        public static async Task<IFile> GetSoundFile(string fileName)
        {
            // A null or empty name returns null without touching storage; lookup errors after this
            // point are not caught.
            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            var folder = await GetSoundFolder();
            var file = await folder.GetFileAsync(fileName);
            return file;
        }
    
    }
}
