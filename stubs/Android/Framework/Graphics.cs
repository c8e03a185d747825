// Stand-in for Mono.Android's Android.Graphics, Util, Text, Webkit, Hardware and framework resources (not served here).
// Images are kept as the name or path of what they show; nothing is drawn.
using System;
using System.IO;
using Android.Content;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        /// <summary>
        /// The argument is dropped in this stub, so every Color is the same value, unlike Android,
        /// where the struct keeps the ARGB it is given.
        /// </summary>
        public Color(int argb)
        {
        }

        public static Color Transparent => new Color(0);
    }

    public enum TypefaceStyle
    {
        Normal = 0,
        Bold = 1
    }

    [Flags]
    public enum PaintFlags
    {
        UnderlineText = 8
    }

    public enum Format
    {
        Unknown = 0
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface DefaultBold { get; } = new Typeface();
    }

    public class Canvas : Java.Lang.Object
    {
    }

    public class Matrix : Java.Lang.Object
    {
        /// <summary>
        /// No rotation is recorded here, so the matrix stays as it was, unlike Android, where
        /// PostRotate changes it.
        /// </summary>
        public bool PostRotate(float degrees) => true;
    }

    /// <summary>An image: the file or bytes it came from, and its size.</summary>
    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(string source, byte[] content = null, int width = 1, int height = 1)
        {
            Source = source;
            Content = content;
            Width = width;
            Height = height;
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            public static CompressFormat Jpeg { get; } = new CompressFormat();
            public static CompressFormat Png { get; } = new CompressFormat();
        }

        public string Source { get; }
        public byte[] Content { get; }
        public int Width { get; }
        public int Height { get; }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The stored or file bytes are written unchanged, ignoring format and quality, where
            // Android encodes the pixels anew.
            var content = Content ?? (Source != null && File.Exists(Source) ? File.ReadAllBytes(Source) : Array.Empty<byte>());
            stream.Write(content, 0, content.Length);
            return true;
        }

        public void Recycle() { }

        /// <summary>
        /// Always 0 here, where Android returns the colour of that pixel.
        /// </summary>
        public int GetPixel(int x, int y) => 0;

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(src.Source, src.Content, dstWidth, dstHeight);

        /// <summary>
        /// Only the size changes here; x, y and the matrix are ignored and the bytes are shared,
        /// where Android crops and transforms the pixels.
        /// </summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter) => new Bitmap(source.Source, source.Content, width, height);
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeFile(string pathName) => File.Exists(pathName) ? new Bitmap(pathName, File.ReadAllBytes(pathName)) : null;

        /// <summary>
        /// Any bytes make a Bitmap here, sized 1 by 1, where Android's decoder gives null for data
        /// it cannot decode.
        /// </summary>
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) => new Bitmap(null, data[offset..(offset + length)]);

        public static Bitmap DecodeStream(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return new Bitmap(null, memory.ToArray());
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public string Source { get; set; }
        public int IntrinsicHeight => 0;
        public void SetBounds(int left, int top, int right, int bottom) { }
        public virtual void Draw(Canvas canvas) { }
    }

    public class BitmapDrawable : Drawable
    {
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public enum DisplayMetricsDensity
    {
        Xxhigh = 480
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 3;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xxhigh;
        public int HeightPixels { get; set; } = 1920;
        public int WidthPixels { get; set; } = 1080;
    }

    public enum Base64Flags
    {
        Default = 0
    }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags) => Convert.FromBase64String(str);

        /// <summary>
        /// Flags are ignored and no line breaks are added, unlike Android, whose Default flag wraps
        /// the output into lines ending with a newline.
        /// </summary>
        public static string EncodeToString(byte[] input, Base64Flags flags) => Convert.ToBase64String(input);
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    [Flags]
    public enum FromHtmlOptions
    {
        ModeLegacy = 0
    }

    [Flags]
    public enum InputTypes
    {
        ClassText = 1,
        ClassNumber = 2,
        NumberFlagDecimal = 8192,
        TextVariationPassword = 128
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }

    public static class Html
    {
        private sealed class Spanned : Java.Lang.String, ISpanned
        {
            public Spanned(string text) : base(text)
            {
            }
        }

        /// <summary>The text of the HTML, its tags left out.</summary>
        public static ISpanned FromHtml(string source) => new Spanned(System.Text.RegularExpressions.Regex.Replace(source ?? string.Empty, "<[^>]*>", string.Empty));

        /// <summary>
        /// Flags are ignored, and entities such as &amp;amp; stay as written, where Android decodes
        /// them.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) => FromHtml(source);
    }
}

namespace Android.Webkit
{
    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object
    {
    }

    /// <summary>A web view: the URL it shows.</summary>
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        public void LoadUrl(string url) => Url = url;

        public void SetWebChromeClient(WebChromeClient client) { }
    }
}

namespace Android.Hardware
{
    /// <summary>The device's one camera: it takes a picture of what it is shown (Shown), or a blank placeholder picture.</summary>
    public class Camera : Java.Lang.Object
    {
        public interface IAutoFocusCallback
        {
            void OnAutoFocus(bool success, Camera camera);
        }

        public interface IPictureCallback
        {
            void OnPictureTaken(byte[] data, Camera camera);
        }

        public interface IShutterCallback
        {
        }

        /// <summary>The device has one camera.</summary>
        public static int NumberOfCameras => 1;

        /// <summary>What the camera is shown: a picture file (the device's "photo FILE"); without one it takes a blank placeholder picture.</summary>
        public static string Shown { get; set; }

        public static Camera Open() => new Camera();

        /// <summary>
        /// Always reports failure here, where Android reports whether focus was reached.
        /// </summary>
        public void AutoFocus(IAutoFocusCallback callback) => callback?.OnAutoFocus(false, this);
        public void StartPreview() { }
        public void StopPreview() { }

        /// <summary>Takes the picture of what the camera is shown, and hands its JPEG to the app on the main thread.</summary>
        public void TakePicture(IShutterCallback shutter, IPictureCallback raw, IPictureCallback jpeg)
        {
            // The shutter and raw callbacks are never called here, unlike Android, which calls
            // each one that is given.
            var picture = File.ReadAllBytes(Shown ?? Path.Combine(AppContext.BaseDirectory, "blank.jpg"));
            Android.OS.Looper.MainLooper.Post(() => jpeg?.OnPictureTaken(picture, this));
        }

        public void Release() { }
        public void SetDisplayOrientation(int degrees) { }
        public void SetPreviewDisplay(ISurfaceHolder holder) { }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string CallPhone = "android.permission.CALL_PHONE";
            public const string Camera = "android.permission.CAMERA";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }

    /// <summary>The framework's own resource ids.</summary>
    public static class Resource
    {
        public static class Attribute
        {
            public const int StateChecked = 16842912;
        }

        public static class Color
        {
            public const int Transparent = 17170445;
        }
    }
}





namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>Where the device is: the position it was started with, or none.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";

        public static Location DevicePosition { get; set; }

        /// <summary>
        /// The provider is ignored; every provider gives the same position.
        /// </summary>
        public Location GetLastKnownLocation(string provider) => DevicePosition;
    }
}
