/*
 * Holds two unrelated helpers. ExifRotation reads an image file's EXIF orientation and maps it to
 * a LegacyCode through ParseOrientation. Only for plain 90, 180 or 270 degree turns does it return
 * the rotated image as JPEG bytes; every other case returns null, so callers keep the file as it
 * is. LowerCaseInputFilter is an Android input filter that lowercases text as it is entered and
 * keeps any spans on it.
 */
using System;
using System.Text;
using System.Linq;
using System.IO;
using Android.Media;
using Android.Graphics;
using nornedex.General;
using Android.Widget;

namespace App
{
    public static class ExifRotation
    {
        /// <summary>
        /// Quality used when the caller passes -1.
        /// </summary>
        private static int DefaultJpegQuality = 90;
        public static byte[] RotateFileToJpeg(LocationActivity activity, string filePath, int requestedQuality)
        {
            
            ExifInterface exif = new ExifInterface(filePath);

            if (exif != null)
            {
                // The loaded bitmap is disposed when this block ends; the rotation draws into a
                // new bitmap, so only the returned bytes survive.
                using (Bitmap bitmap = ViewHelpers.LoadBitmapCached(null, filePath))
                {
                    if (bitmap != null)
                    {
                        return RotateBitmapToJpeg(activity, bitmap, exif, requestedQuality);
                    }
                }
            }
            return null;
        }

        public static byte[] RotateBitmapToJpeg(LocationActivity activity, Bitmap bitmap, ExifInterface exif, int requestedQuality)
        {
            LegacyCode orientation = LegacyCode.LegacyA0;

            // A missing orientation tag defaults to 1, the EXIF normal orientation, which maps to
            // LegacyA0 and so to a null result.
            orientation = ParseOrientation(exif.GetAttributeInt(StringDecoder.DecodeString(91788), 1));

            if (orientation == LegacyCode.LegacyA0)
            {
                return null;
            }

            float degrees = 0;

            // Example: EXIF orientation 6 is OrientationRotate90, which ParseOrientation maps to
            // LegacyA1, giving 90 degrees here.
            if (orientation == LegacyCode.LegacyA2)
            {
                degrees = 180;
            }
            else if (orientation == LegacyCode.LegacyA3)
            {
                degrees = 270;
            }
            else if (orientation == LegacyCode.LegacyA1)
            {
                degrees = 90;
            }

            if (degrees > 0)
            {
                if (activity != null)
                {
                    // The toast is shown only when an activity is passed; a null activity still
                    // gets the rotation.
                    Toast.MakeText(activity, StringDecoder.DecodeString(91867), ToastLength.Short).Show();
                }

                var matrix = new Matrix();

                matrix.PostRotate(degrees);


                // For 90 and 270 degrees the new bitmap has width and height swapped; the true
                // flag turns on filtering while resampling.
                using (Android.Graphics.Bitmap rotatedBitmap = Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true))
                {
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();
                    // -1 selects the default quality; any other value is passed to Compress as
                    // given.
                    int quality = requestedQuality == -1 ? DefaultJpegQuality : requestedQuality;

                    rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, quality, stream);

                    var bytes = stream.ToArray();
                    return bytes;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Mirrored, transposed, unknown and normal orientations all map to LegacyA0, which
        /// RotateBitmapToJpeg treats as nothing to do; only the three pure rotations get their own
        /// codes.
        /// </summary>
        public static LegacyCode ParseOrientation(int exifOrientation)
        {
            switch (exifOrientation)
            {
                case ExifInterface.OrientationNormal:
                    return LegacyCode.LegacyA0;
                case ExifInterface.OrientationFlipHorizontal:   // left right reversed mirror
                    return LegacyCode.LegacyA0;
                case ExifInterface.OrientationRotate180:
                    return LegacyCode.LegacyA2;
                case ExifInterface.OrientationFlipVertical:     // upside down mirror
                    return LegacyCode.LegacyA0;
                case ExifInterface.OrientationTranspose:        // flipped about top-left <--> bottom-right axis
                    return LegacyCode.LegacyA0;
                case ExifInterface.OrientationRotate90:
                    return LegacyCode.LegacyA1;
                case ExifInterface.OrientationTransverse:       // flipped about top-right <--> bottom-left axis
                    return LegacyCode.LegacyA0;
                case ExifInterface.OrientationRotate270:
                    return LegacyCode.LegacyA3;
                default:
                    return LegacyCode.LegacyA0;
            }
        }
    }

    public class LowerCaseInputFilter : Java.Lang.Object, Android.Text.IInputFilter
    {
        /// <summary>
        /// Returns null, which keeps the input as typed, when the range has no uppercase character.
        /// Otherwise it returns the whole range from start to end lowercased: an inserted "aB"
        /// becomes "ab".
        /// </summary>
        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, Android.Text.ISpanned dest, int dstart, int dend)
        {
            for (int i = start; i < end; i++)
            {
                if (Java.Lang.Character.IsUpperCase(source.CharAt(i)))
                {
                    var v = new char[end - start];
                    Android.Text.TextUtils.GetChars(source, start, end, v, 0);
                    String s = new string(v);
                    Java.Lang.String r = new Java.Lang.String(s.ToLower());
                    // For spanned input, the spans are copied onto the lowercased copy so that
                    // styling survives.
                    if (source is Android.Text.ISpanned)
                    {
                        var sp = new Android.Text.SpannableString(r);
                        Android.Text.TextUtils.CopySpansFrom((Android.Text.ISpanned)source, start, end, null, sp, 0);
                        return sp;
                    }
                    else
                    {
                        return r;
                    }
                }
            }
            return null;
        }
    }
}
