/*
 * Platform image helpers: rotation lookup, saving streams to disk, resizing, rotating, measuring
 * and compressing images, deleting files, and resolving a Xamarin.Essentials FileResult to a path.
 */
using TelviVo.DataModel.TransferObjects;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace TelviVo.DataAccess.Interfaces
{
    public interface IImageUtilities
    {
        int GetImageRotation(string fileName);

        string SavePictureToDisk(Stream imageStream, bool isSignature, string filename = null);

        /// <summary>
        /// Returns the resized image as bytes rather than writing it to disk.
        /// </summary>
        byte[] DoResizeImage(Stream imageStream, int height, int width);

        byte[] RotateImage(Stream imageStream, int rotationDegrees);

        ImageSize GetImageSize(Stream imageStream);

        byte[] CompressImage(byte[] byteArray);

        void DeleteImage(string path);
        void CreateNoMediaFile();

        Task<string> GetFilePathAsync(FileResult fileResult);
    }
}
