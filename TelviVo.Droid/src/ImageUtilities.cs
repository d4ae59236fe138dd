/*
 * Android implementation of the image helpers. It stores JPEG bytes in the folder named by
 * ImageRepository.ImagePath, deletes them, and marks that folder with a .nomedia file,
 * broadcasting a media-scan request after each file change so the system media index follows. The
 * other methods decode bytes into a Bitmap to read EXIF rotation, resize, rotate, measure or
 * recompress, and re-encode as JPEG. The stream-taking methods first copy the stream into an array
 * sized by its Length, and the PCLStorage calls are waited on by blocking on Result.
 */
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Plugin.CurrentActivity;
using Plugin.FilePicker.Abstractions;
using TelviVo.DataAccess.Interfaces;
using TelviVo.DataAccess.Repository;
using TelviVo.DataModel.TransferObjects;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using PCLStorage;
using Plugin.Permissions.Abstractions;
using Java.IO;
using Xamarin.Essentials;

namespace TelviVo.Droid
{
    public class ImageUtilities : IImageUtilities
    {
        public string SavePictureToDisk(Stream imageStream, bool isSignature = false, string filename = null
            )
        {

            string name = filename;
            if (string.IsNullOrWhiteSpace(name))
            {
                // The default name is the prefix plus the current local time as
                // day-month-year_hour.minute.second, ending in _Signature.jpeg for signatures and
                // .jpeg otherwise.
                name = "GeoSpatial Inspection InSite-" + DateTime.Now.ToString("dd-MM-yyyy_HH.mm.ss") + (isSignature ? "_Signature.jpeg" : ".jpeg");
            }

            string path = null;
            try
            {
                byte[] data;
                // MemoryStream.ToArray copies the whole buffer regardless of the current position,
                // while other stream types go through FileData.ReadFully.
                if (imageStream is MemoryStream)
                {
                    data = ((MemoryStream)imageStream).ToArray();
                }
                else
                {
                    data = FileData.ReadFully(imageStream);
                }

                // GenerateUniqueName lets PCLStorage pick a different name when one already
                // exists, which is why path is rebuilt from imageFile.Name rather than name.
                var imageFile = PCLStorage.FileSystem.Current.GetFolderFromPathAsync(ImageRepository.ImagePath).Result
                    .CreateFileAsync(name, CreationCollisionOption.GenerateUniqueName).Result;
                path = System.IO.Path.Combine(ImageRepository.ImagePath, imageFile.Name);

                // The file is written and closed before the scan broadcast so the scanner sees the
                // finished file.
                var outputStream = imageFile.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result;
                outputStream.Write(data, 0, data.Length);
                outputStream.Flush();
                outputStream.Close();

                Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                mediaScanIntent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
                Forms.Context.SendBroadcast(mediaScanIntent);
            }
            catch (Exception exception)
            {
                // Failures are only logged. path stays null if the error came before the file was
                // created, but it keeps the created file's path if writing or broadcasting failed.
                System.Console.WriteLine(exception.ToString());
            }

            return path;
        }

        public void DeleteImage(string path)
        {
            // File.Delete does not throw for a missing file, and the scan broadcast afterwards
            // lets the media index drop the removed entry.
            System.IO.File.Delete(path);
            Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            mediaScanIntent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(path)));
            Forms.Context.SendBroadcast(mediaScanIntent);
        }

        public void CreateNoMediaFile()
        {
            // Android's media scanner skips folders holding a .nomedia file, which keeps these
            // images out of gallery apps, and ReplaceExisting lets repeated calls succeed.
            var nomediaFile = PCLStorage.FileSystem.Current.GetFolderFromPathAsync(ImageRepository.ImagePath).Result.CreateFileAsync(
               ".nomedia",
              CreationCollisionOption.ReplaceExisting).Result;

            Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
            mediaScanIntent.SetData(Android.Net.Uri.FromFile(new Java.IO.File(nomediaFile.Path)));
            Forms.Context.SendBroadcast(mediaScanIntent);
        }

        public int GetImageRotation(string fileName)
        {
            int rotationDegrees = 0;

            try
            {
                ExifInterface exif = new ExifInterface(fileName);
                // A missing orientation tag reads as Undefined. Only the three pure rotation
                // values map to degrees, and mirrored or normal orientations fall to 0.
                Android.Media.Orientation orientation = (Android.Media.Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation
                        , (int)Android.Media.Orientation.Undefined);

                switch (orientation)
                {
                    case Android.Media.Orientation.Rotate90:
                        {
                            rotationDegrees = 90;
                        }
                        break;

                    case Android.Media.Orientation.Rotate180:
                        {
                            rotationDegrees = 180;
                        }
                        break;

                    case Android.Media.Orientation.Rotate270:
                        {
                            rotationDegrees = 270;
                        }
                        break;

                    default:
                        {
                            rotationDegrees = 0;
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // couldn't get the rotation degrees, so just ignore the error & return 0
                rotationDegrees = 0;
            }


            return rotationDegrees;
        }

        /// <summary>
        /// Resize Image to the given height & width
        /// </summary>
        public byte[] DoResizeImage(Stream imageStream, int height, int width)
        {
            byte[] data = new byte[imageStream.Length];
            imageStream.Read(data, 0, (int)imageStream.Length);

            // This scales to exactly width by height without keeping the aspect ratio, using
            // unfiltered scaling, then encodes JPEG at quality 100.
            var bitmap = Bitmap.CreateScaledBitmap(BitmapFactory.DecodeByteArray(data, 0, data.Length), width, height, false);
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                return ms.ToArray();
            }
        }

        public byte[] RotateImage(Stream imageStream, int rotationDegrees)
        {
            // The buffer is allocated before the try so the catch can return whatever bytes were
            // read, unrotated.
            byte[] data = new byte[imageStream.Length];

            try
            {
                imageStream.Read(data, 0, (int)imageStream.Length); //  Rotate the image 
                var bitmap = BitmapFactory.DecodeByteArray(data, 0, data.Length);

                var matrix = new Matrix();
                matrix.PostRotate(rotationDegrees);

                // The matrix turns the full bitmap with filtering on, and for 90 or 270 degrees
                // the result's width and height are swapped.
                var rotateBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);

                using (MemoryStream ms = new MemoryStream())
                {
                    rotateBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
                // if rotation fails, just ignore the error as the app has the original image
                return data;
            }
        }

        public ImageSize GetImageSize(Stream imageStream)
        {
            try
            {
                byte[] arrImage = new byte[imageStream.Length];
                imageStream.Read(arrImage, 0, (int)imageStream.Length);

                // The whole image is decoded just to read its dimensions, and any failure yields a
                // default ImageSize instead of throwing.
                var bitmap = BitmapFactory.DecodeByteArray(arrImage, 0, arrImage.Length);
                return new ImageSize()
                {
                    Height = bitmap.Height,
                    Width = bitmap.Width
                };

            }
            catch (Exception)
            {
                // if the image can't be read, just ignore the error & return an empty size
                return new ImageSize();
            }
        }

        public byte[] CompressImage(byte[] byteArray)
        {
            var stream = new MemoryStream();
            var bitmap = BitmapFactory.DecodeByteArray(byteArray, 0, byteArray.Length);

            // This re-encodes at JPEG quality 70, and a decode failure is not caught here.
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 70, stream);

            return stream.ToArray();
        }

        public System.Threading.Tasks.Task<string> GetFilePathAsync(FileResult fileResult)
        {
            // It ignores fileResult and returns an already-completed task holding an empty string.
            return Task.FromResult(string.Empty);
        }
    }
}
