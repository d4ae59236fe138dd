// Stand-in for PCLStorage (not served): real file and folder access over System.IO, holding only
// what the app calls (002 ImageRepository opens stored photo/signature files to upload them;
// 005 ImageUtilities creates files in the picture folder).
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public enum CreationCollisionOption
    {
        GenerateUniqueName,
        ReplaceExisting
    }

    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public interface IFolder
    {
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        /// <summary>
        /// The file at that path, or null when there is none.
        /// </summary>
        public Task<IFile> GetFileFromPathAsync(string path)
        {
            return Task.FromResult<IFile>(File.Exists(path) ? new FileItem(path) : null);
        }

        /// <summary>
        /// The folder at that path, or null when there is none.
        /// </summary>
        public Task<IFolder> GetFolderFromPathAsync(string path)
        {
            return Task.FromResult<IFolder>(Directory.Exists(path) ? new FolderItem(path) : null);
        }

        private class FileItem : IFile
        {
            public FileItem(string path)
            {
                Path = path;
            }

            public string Name => System.IO.Path.GetFileName(Path);

            public string Path { get; }

            public Task<Stream> OpenAsync(FileAccess fileAccess)
            {
                Stream stream = fileAccess == FileAccess.Read
                    ? File.OpenRead(Path)
                    : new FileStream(Path, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                return Task.FromResult(stream);
            }
        }

        private class FolderItem : IFolder
        {
            private readonly string _path;

            public FolderItem(string path)
            {
                _path = path;
            }

            /// <summary>
            /// GenerateUniqueName adds " (2)", " (3)", ... before the extension while the name is
            /// taken; ReplaceExisting empties a file already there.
            /// </summary>
            public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
            {
                var path = Path.Combine(_path, desiredName);
                for (int n = 2; option == CreationCollisionOption.GenerateUniqueName && File.Exists(path); n++)
                {
                    path = Path.Combine(_path, Path.GetFileNameWithoutExtension(desiredName) + " (" + n + ")" + Path.GetExtension(desiredName));
                }

                File.WriteAllBytes(path, new byte[0]);
                return Task.FromResult<IFile>(new FileItem(path));
            }
        }
    }
}
