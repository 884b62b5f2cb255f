/*
 * Asynchronously resizes the image file at a path within maximum bounds and returns the bytes.
 */
using System.Threading.Tasks;

namespace com.dallato.app
{
    public interface IImageResizer
    {
        Task<byte[]> ResizeImage(string path, int maxWidth, int maxHeight);
    }
}
