// Stand-in for Mono.Android's Android.Content (not served here): contexts, intents and the app's resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string SearchService = "search";
        public const string LocationService = "location";

        public virtual Resources Resources => Resources.Instance;

        public virtual Context ApplicationContext => Application.Context;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public virtual object GetSystemService(string name) => name switch
        {
            LayoutInflaterService => new LayoutInflater(this),
            InputMethodService => new InputMethodManager(),
            SearchService => new SearchManager(),
            LocationService => new Android.Locations.LocationManager(),
            _ => null
        };

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(intent);
    }

    public class ContextWrapper : Context
    {
    }

    [Flags]
    public enum ActivityFlags
    {
        NewTask = 0x10000000,
        ClearTop = 0x4000000,
        SingleTop = 0x20000000
    }

    public class ComponentName : Java.Lang.Object
    {
    }

    public class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// This stub opens the URI text as a local file path, whereas Android resolves content and
        /// file URIs through their providers.
        /// </summary>
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.ToString());
    }

    /// <summary>What to start: an activity type, or an action on data for another app.</summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";

        public Intent()
        {
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context context, Type type)
        {
            Type = type;
        }

        public Type Type { get; }
        public string Action { get; private set; }
        public string MimeType { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public Android.Net.Uri Data { get; set; }

        /// <summary>What the one who starts the activity hands to it.</summary>
        public object Extra { get; set; }

        public Intent SetData(Android.Net.Uri uri)
        {
            Data = uri;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            Flags = flags;
            return this;
        }

        public Intent SetType(string type)
        {
            MimeType = type;
            return this;
        }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        /// <summary>
        /// Here the target itself is returned and the title dropped, while Android wraps the target
        /// in a new chooser intent.
        /// </summary>
        public static Intent CreateChooser(Intent target, string title) => target;
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0,
        Denied = -1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
        Locked = 14
    }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
    }

    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int[][] states, int[] colors)
        {
        }
    }

    /// <summary>The app's resources: ids by name through its Resource class, values from its Resources folder.</summary>
    public class Resources : Java.Lang.Object
    {
        public static Resources Instance { get; } = new Resources();

        public class Theme : Java.Lang.Object
        {
        }

        public class NotFoundException : Exception
        {
            public NotFoundException(string name) : base("Resource not found: " + name)
            {
            }
        }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        private static string Value(string kind, int id)
        {
            var name = ActivityThread.ResourceName(id);
            return ActivityThread.Values().FirstOrDefault(x => x.Name.LocalName == kind && (string)x.Attribute("name") == name)?.Value;
        }

        /// <summary>
        /// A missing value gives false here, and GetString gives null; Android throws
        /// Resources.NotFoundException for an unknown id.
        /// </summary>
        public bool GetBoolean(int id) => bool.Parse(Value("bool", id) ?? "false");

        public string GetString(int id) => Value("string", id);

        public int GetColor(int id)
        {
            var text = Value("color", id)?.TrimStart('#') ?? "0";
            var argb = Convert.ToUInt32(text, 16);
            return (int)(text.Length <= 6 ? argb | 0xFF000000 : argb);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string _text;

        private Uri(string text)
        {
            _text = text;
        }

        public static Uri Parse(string text) => new Uri(text);

        /// <summary>
        /// This stub keeps the bare path, while Android builds a URI with the file scheme.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new Uri(file.Path);

        public override string ToString() => _text;
    }
}
