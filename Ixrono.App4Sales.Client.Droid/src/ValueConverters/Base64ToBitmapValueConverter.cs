/*
 * Converts between Base64 text and an Android Bitmap for image bindings. Convert decodes the text
 * to bytes and then to a bitmap, and ConvertBack encodes the bitmap as JPEG and returns its Base64
 * form.
 */
using Android.Graphics;
using MvvmCross.Converters;
using System;
using System.Globalization;

namespace Ixrono.App4Sales.Client.Droid.ValueConverters
{
    public class Base64ToBitmapValueConverter : MvxValueConverter<string, Bitmap>
    {
        protected override Bitmap Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            var bitmapArray = Android.Util.Base64.Decode(value, Android.Util.Base64Flags.Default);
            return BitmapFactory.DecodeByteArray(bitmapArray, 0, bitmapArray.Length);
        }

        protected override string ConvertBack(Bitmap value, Type targetType, object parameter, CultureInfo culture)
        {
            using (var stream = new System.IO.MemoryStream())
            {
                // Quality 100 keeps JPEG loss lowest, but the format is still lossy, so a round
                // trip need not give back the same bytes.
                value.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                return Android.Util.Base64.EncodeToString(stream.ToArray(), Android.Util.Base64Flags.Default);
            }
        }
    }
}
