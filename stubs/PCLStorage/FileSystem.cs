// Stand-in of the PCLStorage library over System.IO: the local folder is a directory the head
// names (LocalStoragePath), files and folders are plain files and directories.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess { Read, ReadAndWrite }

    /// <summary>
    /// Only two options here; PCLStorage also defines GenerateUniqueName and FailIfExists.
    /// </summary>
    public enum CreationCollisionOption { OpenIfExists, ReplaceExisting }

    public interface IFile
    {
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public interface IFolder
    {
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
        Task<IFile> GetFileAsync(string name);
        Task<IList<IFolder>> GetFoldersAsync();
        Task<IList<IFile>> GetFilesAsync();
    }

    public interface IFileSystem
    {
        IFolder LocalStorage { get; }
        Task<IFile> GetFileFromPathAsync(string path);
    }

    public static class FileExtensions
    {
        public static async Task<string> ReadAllTextAsync(this IFile file)
        {
            using (var stream = await file.OpenAsync(FileAccess.Read))
            using (var reader = new StreamReader(stream))
                return await reader.ReadToEndAsync();
        }
    }

    public class FileSystem : IFileSystem
    {
        /// <summary>
        /// Settable here so the host picks the folder; PCLStorage itself fixes the local storage
        /// folder for each platform.
        /// </summary>
        public static string LocalStoragePath { get; set; } =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static IFileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage
        {
            get
            {
                Directory.CreateDirectory(LocalStoragePath);
                return new LocalFolder(LocalStoragePath);
            }
        }

        public Task<IFile> GetFileFromPathAsync(string path) =>
            Task.FromResult<IFile>(File.Exists(path) ? new LocalFile(path) : null);
    }

    class LocalFile : IFile
    {
        public LocalFile(string path) { Path = path; }

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess) => Task.FromResult<Stream>(fileAccess == FileAccess.Read
            ? File.OpenRead(Path)
            : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite));
    }

    class LocalFolder : IFolder
    {
        public LocalFolder(string path) { Path = path; }

        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path))
                Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            var path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path))
                File.WriteAllBytes(path, new byte[0]);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFile> GetFileAsync(string name)
        {
            var path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IList<IFolder>> GetFoldersAsync() =>
            Task.FromResult<IList<IFolder>>(Directory.GetDirectories(Path).Select(d => (IFolder)new LocalFolder(d)).ToList());

        public Task<IList<IFile>> GetFilesAsync() =>
            Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).Select(f => (IFile)new LocalFile(f)).ToList());
    }
}
