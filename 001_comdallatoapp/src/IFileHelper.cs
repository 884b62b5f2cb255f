/*
 * Platform file service that copies a directory and returns the HTML directory path.
 */
namespace com.dallato.app
{
    public interface IFileHelper
    {
        void CopyDirectory(string sourceDir, string destinationDir);
        string GetHtmlDir();
    }
}
