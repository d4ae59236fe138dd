// Device stand-in for Xamarin.Essentials' camera and gallery (the served build throws off a phone):
// the picture "taken" or "picked" is the file named by the host's setting TELVIVO_PICTURE;
// unset means the user cancelled (null).
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class MediaPicker
    {
        public static bool IsCaptureSupported => true;

        public static Task<FileResult> CapturePhotoAsync()
        {
            return PictureFromSetting();
        }

        public static Task<FileResult> PickPhotoAsync()
        {
            return PictureFromSetting();
        }

        private static Task<FileResult> PictureFromSetting()
        {
            var path = Environment.GetEnvironmentVariable("TELVIVO_PICTURE");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(Path.GetFullPath(path)));
        }
    }

    public class FileResult
    {
        public FileResult(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        /// <summary>
        /// A new read stream over the file on each call.
        /// </summary>
        public Task<Stream> OpenReadAsync()
        {
            return Task.FromResult<Stream>(File.OpenRead(FullPath));
        }
    }
}
