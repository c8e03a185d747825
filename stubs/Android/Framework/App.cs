// Stand-in for Mono.Android's Android.App (not served here): activities and their back stack, run by the device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public bool MainLauncher { get; set; }
        public string Theme { get; set; }
        public bool NoHistory { get; set; }
        public string Label { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : ContextWrapper
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : ContextThemeWrapper
    {
        public Intent Intent { get; set; }
        public Window Window { get; } = new Window();
        public IWindowManager WindowManager { get; } = new WindowManager();
        public View CurrentFocus => null;
        public MenuInflater MenuInflater => new MenuInflater(this);
        public ComponentName ComponentName { get; } = new ComponentName();
        public FragmentManager FragmentManager { get; } = new FragmentManager();
        public ScreenOrientation RequestedOrientation { get; set; }

        /// <summary>The view tree on screen.</summary>
        public View ContentView { get; private set; }

        /// <summary>The toolbar menu, once OnCreateOptionsMenu has filled it.</summary>
        public IMenu OptionsMenu { get; internal set; }

        public bool IsFinishing { get; internal set; }

        /// <summary>The contextual action bar shown over the toolbar, while one is.</summary>
        public ActionMode CurrentActionMode { get; internal set; }

        public View FindViewById(int id) => ContentView?.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public virtual void SetContentView(int layoutResID) => SetContentView(new LayoutInflater(this).Inflate(layoutResID, null));

        public virtual void SetContentView(View view) => ContentView = view;

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityThread.StartActivity(intent, this, requestCode);

        public virtual void Finish() => ActivityThread.Finish(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnRestart() { }
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnBackPressed() => Finish();
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual bool OnCreateOptionsMenu(IMenu menu) => false;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnTouchEvent(MotionEvent e) => false;
        public virtual void OnWindowFocusChanged(bool hasFocus) { }
        public virtual ActionMode StartActionMode(ActionMode.ICallback callback) => ActionMode.Start(this, callback);

        internal void PerformCreate()
        {
            OnCreate(null);
            OnStart();
            OnPostCreate(null);
            OnResume();
            var menu = new Menu(this);
            if (OnCreateOptionsMenu(menu))
            {
                OptionsMenu = menu;
                OnOptionsMenuShown(menu);
            }
        }

        /// <summary>The options menu is on screen: an app bar shows its items.</summary>
        protected internal virtual void OnOptionsMenuShown(IMenu menu) { }

        internal void PerformRestart()
        {
            OnRestart();
            OnStart();
            OnResume();
        }

        internal void PerformStop()
        {
            OnPause();
            OnStop();
        }

        internal void PerformDestroy() => OnDestroy();

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>
    /// The device's side of Android: it starts the app's activities and keeps their back stack, and
    /// finds the app's resources (ids through its Resource class, files in its Resources folder).
    /// </summary>
    public static class ActivityThread
    {
        private static readonly List<Activity> Stack = new List<Activity>();
        private static readonly Dictionary<Activity, (Activity Caller, int RequestCode)> Callers = new Dictionary<Activity, (Activity, int)>();
        private static Type _resource;
        private static List<XElement> _values;

        public static Assembly App { get; private set; }
        public static string ResourcesFolder { get; private set; }

        /// <summary>The intents the app sent to other apps (a map, a PDF viewer...), which the device only lists.</summary>
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();

        /// <summary>The activities waiting for another app's result (a picked picture...), oldest first.</summary>
        public static List<(Activity Caller, int RequestCode)> PendingResults { get; } = new List<(Activity, int)>();

        /// <summary>The other app answers the newest request: with the file a person picked, or cancelled without one.</summary>
        public static void ReturnResult(string file)
        {
            (Activity Caller, int RequestCode) pending;
            lock (ExternalIntents)
            {
                if (PendingResults.Count == 0)
                {
                    return;
                }

                pending = PendingResults[^1];
                PendingResults.RemoveAt(PendingResults.Count - 1);
            }

            pending.Caller.PerformActivityResult(pending.RequestCode, file == null ? Result.Canceled : Result.Ok, file == null ? null : new Intent { Data = Android.Net.Uri.Parse(file) });
        }

        /// <summary>The dialogs of the app's own (not Acr) dialogs that are showing.</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();

        /// <summary>The popup windows that are showing, oldest first.</summary>
        public static List<PopupWindow> Popups { get; } = new List<PopupWindow>();

        /// <summary>What shows over the top activity, newest first: its popups, then the dialogs' views.</summary>
        public static List<View> Windows()
        {
            lock (Popups)
            lock (Dialogs)
            {
                return Popups.Where(p => p.Owner == Top).Select(p => p.ContentView)
                    .Concat(Dialogs.Select(d => d.ContentView)).Where(v => v != null).Reverse().ToList();
            }
        }

        /// <summary>A tap on a view: it goes to the view, or up to the nearest one around it that handles taps, as Android's touch does.</summary>
        public static void Tap(View view)
        {
            while (view != null && !view.PerformClick())
            {
                view = view.Parent as View;
            }
        }

        /// <summary>A long press on a view, handled as a tap is.</summary>
        public static void Hold(View view)
        {
            while (view != null && !view.PerformLongClick())
            {
                view = view.Parent as View;
            }
        }

        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (Stack)
                {
                    return Stack.ToList();
                }
            }
        }

        public static Activity Top => Activities.LastOrDefault(a => !a.IsFinishing);

        /// <summary>What the app's main thread threw.</summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void Report(Exception exception)
        {
            lock (Errors)
            {
                Errors.Add(exception);
            }
        }

        /// <summary>Counts the app's launches; a launch starts the app afresh, as a new process would.</summary>
        public static int Launches { get; private set; }

        /// <summary>
        /// Starts the app as the device starts it: its files in dataFolder, its activity marked
        /// MainLauncher on the main looper's thread, then waits until it is idle.
        /// </summary>
        public static void Launch(Assembly app, string resourcesFolder, string dataFolder)
        {
            if (Looper.MainLooper.Thread == null)
            {
                new System.Threading.Thread(() => Looper.MainLooper.Loop(Report)) { IsBackground = true }.Start();
            }

            Do(() =>
            {
                foreach (var activity in Activities.Reverse())
                {
                    Remove(activity);
                }

                Acr.UserDialogs.UserDialogs.Open.Clear();
                Dialogs.Clear();
                Popups.Clear();
                Errors.Clear();
                PendingResults.Clear();
                ExternalIntents.Clear();
                Launches++;
                App = app;
                ResourcesFolder = resourcesFolder;
                _values = null;
                _resource = app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Layout") != null);
                Android.OS.Environment.ExternalStorageDirectory = new Java.IO.File(dataFolder);
                StartActivity(new Intent(Application.Context, app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)));
            });
        }

        /// <summary>Runs an action of the device's (a tap, typing...) on the main thread and waits until the app is idle.</summary>
        public static void Do(Action action)
        {
            Looper.MainLooper.Post(action);
            Looper.MainLooper.WaitIdle();
        }

        /// <summary>The view of the top activity with that id name (e.g. login_auth), or null.</summary>
        public static View FindView(string idName) => FindViews(idName).FirstOrDefault();

        /// <summary>The views of the top activity with that id name (e.g. the tiles of a list), in the order of the tree.</summary>
        public static List<View> FindViews(string idName)
        {
            var id = ResourceId("@id/" + idName);
            IEnumerable<View> All(View view) => view is ViewGroup group ? group.Children.SelectMany(All).Prepend(view) : new[] { view };
            return Windows().Append(Top?.ContentView).Where(v => v != null).SelectMany(All).Where(v => v.Id == id).ToList();
        }

        public static void StartActivity(Intent intent) => StartActivity(intent, null, 0);

        /// <summary>How long the system takes to launch an activity; the app's own work goes on meanwhile.</summary>
        private const int LaunchMilliseconds = 100;

        /// <summary>Starts an activity as Android does: later, on the main thread, once the system has launched it.</summary>
        internal static void StartActivity(Intent intent, Activity caller, int requestCode)
        {
            if (intent.Type == null)
            {
                lock (ExternalIntents)
                {
                    ExternalIntents.Add(intent);
                    if (caller != null)
                    {
                        PendingResults.Add((caller, requestCode));
                    }
                }

                return;
            }

            Looper.MainLooper.PostDelayed(() => Launch(intent, caller, requestCode), LaunchMilliseconds);
        }

        private static void Launch(Intent intent, Activity caller, int requestCode)
        {
            var previous = Top;
            if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
            {
                var existing = Activities.LastOrDefault(a => a.GetType() == intent.Type);
                if (existing != null)
                {
                    foreach (var above in Activities.SkipWhile(a => a != existing).Skip(1).Reverse())
                    {
                        Remove(above);
                    }

                    if (intent.Flags.HasFlag(ActivityFlags.SingleTop))
                    {
                        existing.PerformRestart();
                        return;
                    }

                    Remove(existing);
                    previous = null;
                }
            }

            var activity = (Activity)Activator.CreateInstance(intent.Type);
            activity.Intent = intent;
            lock (Stack)
            {
                Stack.Add(activity);
                if (caller != null)
                {
                    Callers[activity] = (caller, requestCode);
                }
            }

            if (previous != null && Activities.Contains(previous))
            {
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    Remove(previous);
                }
            }

            activity.PerformCreate();
        }

        public static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
            {
                return;
            }

            var wasTop = Top == activity;
            Remove(activity);
            if (wasTop && Top != null)
            {
                Top.PerformRestart();
            }
        }

        private static void Remove(Activity activity)
        {
            (Activity Caller, int RequestCode) caller;
            bool hasCaller;
            lock (Stack)
            {
                if (!Stack.Remove(activity))
                {
                    return;
                }

                hasCaller = Callers.Remove(activity, out caller);
            }

            activity.IsFinishing = true;
            activity.PerformStop();
            activity.PerformDestroy();
            if (hasCaller)
            {
                caller.Caller.PerformActivityResult(caller.RequestCode, Result.Canceled, null);
            }
        }

        /// <summary>The name of a resource id of the app, e.g. "login_auth" for Resource.Id.login_auth.</summary>
        public static string ResourceName(int id) => _resource?.GetNestedTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
            .FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == id)?.Name;

        /// <summary>The id of "@kind/name" (e.g. @+id/login_auth, @layout/Login), or 0.</summary>
        public static int ResourceId(string reference)
        {
            var parts = reference.TrimStart('@', '+').Split('/');
            var kind = parts[0] switch
            {
                "id" => "Id",
                "layout" => "Layout",
                "string" => "String",
                "drawable" => "Drawable",
                "mipmap" => "Mipmap",
                "color" => "Color",
                "menu" => "Menu",
                "bool" => "Boolean",
                "anim" => "Animation",
                "style" => "Style",
                _ => parts[0]
            };
            var fields = _resource?.GetNestedType(kind)?.GetFields(BindingFlags.Public | BindingFlags.Static);
            var field = fields?.FirstOrDefault(f => f.Name == parts[1]) ?? fields?.FirstOrDefault(f => string.Equals(f.Name, parts[1], StringComparison.OrdinalIgnoreCase));
            return field == null ? 0 : (int)field.GetRawConstantValue();
        }

        /// <summary>The XML file of a layout or menu id.</summary>
        public static XElement Xml(string folder, int id)
        {
            var name = ResourceName(id);
            var file = Directory.GetFiles(Path.Combine(ResourcesFolder, folder), "*.xml")
                .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            if (file == null)
            {
                throw new Resources.NotFoundException($"{folder}/{name}");
            }

            return XElement.Load(file);
        }

        /// <summary>The entries of the app's values files (strings, bools, colours...).</summary>
        public static List<XElement> Values() => _values ??= Directory.GetFiles(Path.Combine(ResourcesFolder, "values"), "*.xml")
            .SelectMany(f => XElement.Load(f).Elements()).ToList();
    }

    public class Dialog : Java.Lang.Object
    {
        public Dialog(Context context = null)
        {
        }

        public string Title { get; set; }

        /// <summary>The dialog's own views, if it has any.</summary>
        public View ContentView { get; protected set; }

        public void SetContentView(View view) => ContentView = view;

        public virtual void Show()
        {
            lock (ActivityThread.Dialogs)
            {
                ActivityThread.Dialogs.Add(this);
            }
        }

        public void Dismiss()
        {
            lock (ActivityThread.Dialogs)
            {
                ActivityThread.Dialogs.Remove(this);
            }
        }

        /// <summary>The person answers the dialog (ok, cancel or a value); a plain dialog just closes.</summary>
        public virtual void Answer(string text) => Dismiss();
    }

    public class Fragment : Java.Lang.Object
    {
        public Activity Activity => ActivityThread.Top;
    }

    public class FragmentManager : Java.Lang.Object
    {
    }

    public class DialogFragment : Fragment
    {
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog();

        public void Show(FragmentManager manager, string tag) => OnCreateDialog(null).Show();
    }

    public class DatePickerDialog : Dialog
    {
        public interface IOnDateSetListener
        {
            void OnDateSet(DatePicker view, int year, int month, int dayOfMonth);
        }

        private readonly IOnDateSetListener _listener;

        public DatePickerDialog(Context context, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            _listener = listener;
            Title = new DateTime(year, month + 1, dayOfMonth).ToString("yyyy-MM-dd");
        }

        /// <summary>The person picks a date (yyyy-MM-dd) or cancels; either closes the picker.</summary>
        public override void Answer(string text)
        {
            Dismiss();
            if (DateTime.TryParse(text == "ok" ? Title : text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
            {
                _listener?.OnDateSet(null, date.Year, date.Month - 1, date.Day);
            }
        }
    }

    public class SearchableInfo : Java.Lang.Object
    {
    }

    public class SearchManager : Java.Lang.Object
    {
        public SearchableInfo GetSearchableInfo(ComponentName componentName) => new SearchableInfo();
    }
}

