// Stand-in of the XLabs platform services the app calls: device and network, secure storage
// (kept as one file per key in a folder), the phone dialer and the media picker types.
using System.IO;
using System.Threading.Tasks;
using XLabs.Platform.Services;

namespace XLabs.Platform.Services
{
    public interface INetwork { }

    public interface IPhoneService
    {
        void DialNumber(string number);
    }

    public interface ISecureStorage
    {
        void Store(string key, byte[] dataBytes);
        byte[] Retrieve(string key);
        void Delete(string key);
    }

    public class FileSecureStorage : ISecureStorage
    {
        readonly string folder;

        public FileSecureStorage(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        /// <summary>
        /// Writes the bytes as an unencrypted file named by the key, whereas the XLabs platform
        /// storages keep them in the device's keychain or key store.
        /// </summary>
        public void Store(string key, byte[] dataBytes) => File.WriteAllBytes(Path.Combine(folder, key), dataBytes);

        public byte[] Retrieve(string key) => File.ReadAllBytes(Path.Combine(folder, key));

        public void Delete(string key) => File.Delete(Path.Combine(folder, key));
    }
}

namespace XLabs.Platform.Device
{
    public interface IDevice
    {
        INetwork Network { get; }
    }
}

namespace XLabs.Platform.Services.Media
{
    public enum CameraDevice { Rear, Front }

    public class CameraMediaStorageOptions
    {
        public CameraDevice DefaultCamera { get; set; }
        public int? MaxPixelDimension { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path) { Path = path; }

        public string Path { get; }
    }

    public interface IMediaPicker
    {
        Task<MediaFile> SelectPhotoAsync(CameraMediaStorageOptions options);
        Task<MediaFile> TakePhotoAsync(CameraMediaStorageOptions options);
    }
}

namespace XLabs.Caching
{
    public interface ISimpleCache { }
}
