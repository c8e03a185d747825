// Stand-ins for Android libraries that no registry serves here: Glide, ZXing.Net.Mobile's camera views, SignaturePad,
// PhotoView, Flexbox, App Center and Mapsui's Android map control and styles. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Com.Bumptech.Glide.Load.Engine
{
    public class DiskCacheStrategy : Java.Lang.Object
    {
        public static DiskCacheStrategy None { get; } = new DiskCacheStrategy();
    }
}

namespace Com.Bumptech.Glide.Request
{
    public class RequestOptions : Java.Lang.Object
    {
        public RequestOptions InvokeDiskCacheStrategy(Load.Engine.DiskCacheStrategy strategy) => this;
        public RequestOptions SkipMemoryCache(bool skip) => this;
        public RequestOptions FitCenter() => this;
        public RequestOptions Override(int width, int height) => this;
    }
}

namespace Com.Bumptech.Glide
{
    /// <summary>Loads an image into an image view: the view then shows that file or those bytes.</summary>
    public class RequestBuilder : Java.Lang.Object
    {
        private readonly string _source;

        internal RequestBuilder(string source)
        {
            _source = source;
        }

        public RequestBuilder Apply(Request.RequestOptions options) => this;

        public void Into(ImageView view) => view.Source = _source;
    }

    public class RequestManager : Java.Lang.Object
    {
        public RequestBuilder Load(string path) => new RequestBuilder(path);
        public RequestBuilder Load(byte[] bytes) => new RequestBuilder($"{bytes?.Length ?? 0} bytes");
    }

    public static class Glide
    {
        public static RequestManager With(Context context) => new RequestManager();
    }
}

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
    }

    /// <summary>The camera's preview; while it scans, a barcode shown to the camera (Show) is reported to the app.</summary>
    public class CameraPreviewView : SurfaceView
    {
        private Action<ZXing.Result> _scanResultCallback;

        public CameraPreviewView(Context context) : base(context)
        {
        }

        /// <summary>The preview that is scanning now, if any.</summary>
        public static CameraPreviewView Scanning { get; private set; }

        public bool IsTorchOn { get; private set; }
        public bool IsScanning => Scanning == this;

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;

        public void StartScanning(Action<ZXing.Result> scanResultCallback, MobileBarcodeScanningOptions options = null)
        {
            _scanResultCallback = scanResultCallback;
            Scanning = this;
        }

        public void StopScanning()
        {
            if (Scanning == this)
            {
                Scanning = null;
            }
        }

        /// <summary>A barcode in front of the camera: the scanner decodes it and reports it.</summary>
        public void Show(string barcode) => _scanResultCallback?.Invoke(new ZXing.Result(barcode, null, null, ZXing.BarcodeFormat.EAN_13));
    }

    public class BarcodeOverlayView : View
    {
        public BarcodeOverlayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Xamarin.Controls
{
    /// <summary>A signature: the points a person draws on it (Draw). Nothing is drawn, so its image is a blank placeholder picture.</summary>
    public class SignaturePadView : ViewGroup
    {
        public SignaturePadView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public PointF[] Points { get; private set; } = Array.Empty<PointF>();
        public string ClearLabelText { get; set; }
        public string CaptionText { get; set; }
        public string SignaturePromptText { get; set; }

        public void LoadPoints(PointF[] points) => Points = points ?? Array.Empty<PointF>();

        /// <summary>A stroke drawn on the pad.</summary>
        public void Draw(IEnumerable<PointF> stroke) => Points = Points.Concat(stroke).ToArray();

        /// <summary>The image of the signature; an empty pad has none.</summary>
        public Android.Graphics.Bitmap GetImage(bool shouldCrop = true, bool keepAspectRatio = true) =>
            Points.Length == 0 ? null : Android.Graphics.BitmapFactory.DecodeFile(System.IO.Path.Combine(AppContext.BaseDirectory, "blank.jpg"));

        public void Clear() => Points = Array.Empty<PointF>();
    }
}

namespace ImageViews.Photo
{
    public class PhotoView : ImageView
    {
        public PhotoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

namespace Com.Google.Android.Flexbox
{
    public class FlexboxLayout : ViewGroup
    {
        public FlexboxLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public int Order { get; set; }
            public float FlexGrow { get; set; }
        }
    }
}

namespace Microsoft.AppCenter
{
    /// <summary>App Center, started by the app; nothing is recorded or sent.</summary>
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}

namespace Mapsui.UI.Android
{
    public class MapControl : ViewGroup, IMapControl, INavigator
    {
        public MapControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        private Map _map;

        /// <summary>Showing a map runs its Home navigation.</summary>
        public Map Map
        {
            get => _map;
            set
            {
                _map = value;
                _map?.Home?.Invoke(this);
            }
        }

        public INavigator Navigator => this;
        public Mapsui.Geometries.Point Center { get; private set; }

        public event EventHandler<MapInfoEventArgs> Info;

        /// <summary>The point features of the map's memory layers: its markers.</summary>
        public List<Mapsui.Providers.IFeature> Markers => _map?.Layers.OfType<Mapsui.Layers.MemoryLayer>().SelectMany(l => l.DataSource?.Features ?? new List<Mapsui.Providers.IFeature>()).ToList()
            ?? new List<Mapsui.Providers.IFeature>();

        /// <summary>A tap on a marker.</summary>
        public void Tap(Mapsui.Providers.IFeature marker) => Info?.Invoke(this, new MapInfoEventArgs { MapInfo = new MapInfo { Feature = marker } });

        public void NavigateTo(Mapsui.Geometries.Point center, double resolution, long duration = 0)
        {
            Center = center;
        }
    }
}

namespace Mapsui.Styles
{
    public class Color
    {
    }
}
