using System.Threading.Tasks;
using ZXing;

namespace com.dallato.app
{

    /// <summary>
    /// Scan is async and interactive; Decode reads an existing image file synchronously.
    /// </summary>
    public interface IQrScanner
    {
        /// <summary>
        /// 扫描二维码
        /// </summary>
        /// <returns></returns>
        Task<Result> Scan();

        /// <summary>
        /// 解码图片文件中的二维码
        /// </summary>
        /// <param name="filename">图片文件名</param>
        /// <returns>解码结果</returns>
        Result Decode(string filename);
    }
}
