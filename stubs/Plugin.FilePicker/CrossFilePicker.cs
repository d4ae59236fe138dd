// Device stand-in for Plugin.FilePicker 2.0 (Xamarin.Plugin.FilePicker 2.0.135, not served; its FileData.ReadFully
// is public, as 005 calls it): the document "picked" is the file named by the host's setting TELVIVO_DOCUMENT;
// unset means the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public class CrossFilePicker
    {
        public static CrossFilePicker Current { get; } = new CrossFilePicker();

        public Task<FileData> PickFile()
        {
            var path = Environment.GetEnvironmentVariable("TELVIVO_DOCUMENT");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileData(File.ReadAllBytes(path), Path.GetFileName(path)));
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData : IDisposable
    {
        public FileData(byte[] dataArray, string fileName)
        {
            DataArray = dataArray;
            FileName = fileName;
        }

        public byte[] DataArray { get; private set; }

        public string FileName { get; }

        /// <summary>
        /// All the bytes from the stream's position to its end.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (var memoryStream = new MemoryStream())
            {
                input.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        public void Dispose()
        {
            DataArray = null;
        }
    }
}
