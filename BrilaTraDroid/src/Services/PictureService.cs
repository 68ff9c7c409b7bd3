/*
 * Supplies pictures to shared code as JPEG bytes, either from a new camera shot or from the
 * gallery. Each request stores the caller's callback, starts an activity for result on
 * MainActivity.Context and subscribes a handler to its ActivityResult event. The handler checks
 * the request code, decodes the bitmap and turns it upright. It then compresses the bitmap at
 * quality 60, passes the bytes (or null on failure) as the callback's sender, and unsubscribes.
 * The camera path reads the turn from the EXIF data of its temporary file; the gallery path asks
 * the media store.
 */
using Android.App;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Provider;
using AndroidX.Core.Content;
using Java.IO;
using System;
using System.IO;
using BrilaTra.Library.Interfaces;

namespace BrilaTra.Droid.Services
{
    public class PictureService : IPictureService
    {
        /// <summary>
        /// Authority passed to FileProvider.GetUriForFile; it has to match a FileProvider declared
        /// for the app.
        /// </summary>
        private readonly string PackageName = "com.theSolbeMex.devoapp.fileprovider";
        /// <summary>
        /// Only one callback of each kind is kept, so a second request before the first result
        /// replaces it.
        /// </summary>
        private EventHandler resultFromGalleryEventHandler;
        private EventHandler resultFromCameraEventHandler;
        public static string ImageUrl;

        /// <summary>
        /// Request codes that tell the two results apart, since a handler hears every result raised
        /// while it is subscribed.
        /// </summary>
        public const int CameraCode = 0;
        public const int GalleryCode = 1;

        /// <summary>
        /// Content URI of the latest camera file, which the camera handler decodes from after the
        /// shot.
        /// </summary>
        Android.Net.Uri pictureUri;
        /// <summary>
        /// Filesystem path of the same file, which ExifRotateBitmap opens with ExifInterface.
        /// </summary>
        private string currentPhotoPath;

        public async void TakePhoto(EventHandler onResult)
        {
            // The manifest declares CAMERA, and then Android refuses the capture intent until the
            // reader has granted it; a refusal leaves the callback uninvoked.
            var permission = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
            if (permission != Xamarin.Essentials.PermissionStatus.Granted)
            {
                return;
            }

            // Stored only after permission is granted, so a refusal keeps the previous callback.
            resultFromCameraEventHandler = onResult;

            Intent intent = new Intent(MediaStore.ActionImageCapture);
            Java.IO.File file = null;
            try
            {
                // If the file cannot be created, no camera is launched and the callback gets null.
                file = CreateFile();
                currentPhotoPath = file.AbsolutePath;
            }
            catch (Exception)
            {
                onResult(null, EventArgs.Empty);
            }
            if (file != null)
            {
                // The camera app writes through this content URI instead of a raw file path, which
                // Android 7 and later refuse to hand to other apps.
                pictureUri = FileProvider.GetUriForFile(MainActivity.Context, PackageName, file);
                intent.PutExtra(MediaStore.ExtraOutput, pictureUri);
                ((Activity)MainActivity.Context).StartActivityForResult(intent, CameraCode);
                // Each call adds one subscription, which the handler removes on the first result
                // it hears, whatever its code.
                MainActivity.Context.ActivityResult += Instance_ActivityResult_Camera;
            }
        }

        public void ChoosePhotoFromGallery(EventHandler onResult)
        {
            resultFromGalleryEventHandler = onResult;

            Intent intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.InternalContentUri);
            intent.SetType("image/*");
            intent.PutExtra(MediaStore.ExtraOutput, pictureUri);
            ((Activity)MainActivity.Context).StartActivityForResult(intent, GalleryCode);
            MainActivity.Context.ActivityResult += Instance_ActivityResult_Gallery;
        }

        private void Instance_ActivityResult_Gallery(int requestCode, Result resultCode, Intent data)
        {
            // A cancelled pick or another request's result skips the callback entirely.
            if (requestCode == GalleryCode && resultCode == Result.Ok)
            {
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        var bmpOutput = MediaStore.Images.Media.GetBitmap(MainActivity.Context.ContentResolver, data.Data);
                        var rotateBmp = RotateBitmap(data.Data, bmpOutput);
                        rotateBmp.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 60, stream);
                        byte[] byteArray = stream.ToArray();
                        resultFromGalleryEventHandler(byteArray, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                    resultFromGalleryEventHandler(null, EventArgs.Empty);
                }
            }

            MainActivity.Context.ActivityResult -= Instance_ActivityResult_Gallery;
        }

        private Bitmap RotateBitmap(Android.Net.Uri uri, Bitmap bitmap)
        {
            string[] projection = { MediaStore.Images.ImageColumns.Orientation };
            // Asks the media store for the picture's Orientation column, which holds the turn in
            // degrees (0, 90, 180 or 270).
            ICursor cursor = MainActivity.Context.ContentResolver.Query(uri, projection, null, null, null);
            int orientation = -1;
            if (cursor != null && cursor.MoveToFirst())
            {
                orientation = cursor.GetInt(cursor.GetColumnIndex(projection[0]));
            }
            cursor?.Close();
            Matrix matrix = new Matrix();
            // Only a known turn rotates; -1 leaves the picture as it is.
            if (orientation > 0)
            {
                matrix.PreRotate(orientation);
            }

            // Worked example: an Orientation of 90 pre-rotates the matrix by 90 degrees, so a
            // 400×300 picture comes back 300×400.
            return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
        }

        private void Instance_ActivityResult_Camera(int requestCode, Result resultCode, Intent intent)
        {
            if (requestCode == CameraCode && resultCode == Result.Ok)
            {
                try
                {
                    using (var stream = new MemoryStream())
                    {
                        var bmpOutput = MediaStore.Images.Media.GetBitmap(MainActivity.Context.ContentResolver, pictureUri);
                        var rotateBmp = ExifRotateBitmap(currentPhotoPath, bmpOutput);
                        rotateBmp.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 60, stream);
                        byte[] byteArray = stream.ToArray();
                        // Native pixel memory is released after compression, before the callback
                        // runs.
                        bmpOutput.Recycle();
                        rotateBmp.Recycle();
                        resultFromCameraEventHandler(byteArray, EventArgs.Empty);
                    }
                }
                catch (Exception)
                {
                    resultFromCameraEventHandler(null, EventArgs.Empty);
                }
                finally
                {
                    GC.Collect();
                }
            }
            MainActivity.Context.ActivityResult -= Instance_ActivityResult_Camera;
        }

        private Bitmap ExifRotateBitmap(string filePath, Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // Falls back to Normal when the file has no orientation tag, and ExifToDegrees maps
            // Normal to 0.
            var orientation = new ExifInterface(filePath).GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

            int rotationDegrees = ExifToDegrees(orientation);
            // An upright photo is returned as it is, not copied.
            if (rotationDegrees == 0)
            {
                return bitmap;
            }
            else
            {
                using (Matrix matrix = new Matrix())
                {
                    matrix.PreRotate(rotationDegrees);
                    return Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                }
            }
        }

        /// <summary>
        /// Maps the EXIF orientation codes for plain turns to degrees; mirrored codes and any other
        /// value give 0.
        /// </summary>
        private int ExifToDegrees(int orientation)
        {
            switch (orientation)
            {
                case (int)Android.Media.Orientation.Rotate90: return 90;
                case (int)Android.Media.Orientation.Rotate180: return 180;
                case (int)Android.Media.Orientation.Rotate270: return 270;
                default: return 0;
            }
        }

        private Java.IO.File CreateFile()
        {
            var storageDir = MainActivity.Context.GetExternalFilesDir(Android.OS.Environment.DirectoryPictures);
            // CreateTempFile inserts a unique string between the prefix and the .jpg suffix, so
            // each shot gets a fresh file. If the file cannot be created it throws, and TakePhoto
            // catches that.
            return Java.IO.File.CreateTempFile("tur", ".jpg", storageDir);
        }
    }
}
