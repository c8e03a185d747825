// Stand-in for Mono.Android's Android.Views (not served here): views that keep their state, the view tree, the layout
// inflater that builds it from the app's layout files, menus and touch input. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views.Animations;

namespace Android.Views
{
    /// <summary>
    /// Keeps view state in memory: a View holds its id, visibility, size and handlers, and a
    /// ViewGroup owns its child list, sets each child's Parent and searches its subtree by id.
    /// LayoutInflater reads layout elements from ActivityThread, builds each view by reflection,
    /// gives it the parent's LayoutParams and passes it to Factory before adding children;
    /// MenuInflater fills menus the same way, and ActionMode runs its callback's create and prepare
    /// steps on Start.
    /// </summary>
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17,
        Bottom = 80,
        Start = 8388611
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2
    }

    [Flags]
    public enum Edge
    {
        Left = 4,
        Right = 8
    }

    public enum Keycode
    {
        Enter = 66
    }

    public enum SoftInput
    {
        AdjustPan = 32,
        AdjustNothing = 48
    }

    [Flags]
    public enum WindowManagerFlags
    {
        DimBehind = 2,
        KeepScreenOn = 128
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEventActions Action { get; set; }
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; set; }
        public Edge EdgeFlags { get; set; }
        public float RawX { get; set; }
        public float RawY { get; set; }
        public float GetX() => RawX;
        public float GetY() => RawY;
    }

    public interface IViewParent
    {
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper()
        {
        }

        public ContextThemeWrapper(Context context, int themeResId)
        {
        }
    }

    /// <summary>The attributes of a view's element in its layout file, by local name (id, text, MvxBind...).</summary>
    public class XmlAttributeSet : Android.Util.IAttributeSet
    {
        public XmlAttributeSet(XElement element)
        {
            Element = element;
        }

        public XElement Element { get; }

        public string this[string localName] => Element?.Attributes().FirstOrDefault(a => a.Name.LocalName == localName)?.Value;
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context)
        {
        }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : this(context)
        {
        }

        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        public interface IOnTouchListener
        {
            bool OnTouch(View v, MotionEvent e);
        }

        public class LongClickEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }

        public class TouchEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }

        public class FocusChangeEventArgs : EventArgs
        {
            public FocusChangeEventArgs(bool hasFocus)
            {
                HasFocus = hasFocus;
            }

            public bool HasFocus { get; }
        }

        public class KeyEventArgs : EventArgs
        {
            public Keycode KeyCode { get; set; }
            public KeyEvent Event { get; set; }
            public bool Handled { get; set; }
        }

        public class ScrollChangeEventArgs : EventArgs
        {
        }

        public Context Context { get; }
        public int Id { get; set; } = -1;
        public ViewStates Visibility { get; set; }
        public bool Enabled { get; set; } = true;
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Drawable Background { get; set; }
        public string ContentDescription { get; set; }
        public bool FocusableInTouchMode { get; set; }
        public bool SoundEffectsEnabled { get; set; }
        public int NextFocusLeftId { get; set; }
        public int NextFocusRightId { get; set; }
        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }
        public int Width => MeasuredWidth;
        public int Height => MeasuredHeight;
        /// <summary>
        /// Bottom here is the measured height, whereas Android's Bottom is the position of the
        /// lower edge in the parent.
        /// </summary>
        public int Bottom => MeasuredHeight;
        public int PaddingLeft { get; private set; }
        public int PaddingRight { get; private set; }
        public int ScrollX { get; private set; }
        public IViewParent Parent { get; internal set; }
        /// <summary>
        /// Always null in this stub; Android gives a token once the view is attached to a window.
        /// </summary>
        public IBinder WindowToken => null;
        public Resources Resources => Context?.Resources ?? Resources.Instance;
        public object Tag { get; set; }

        /// <summary>The attributes the view was inflated with, or null.</summary>
        public XmlAttributeSet Attributes { get; internal set; }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<TouchEventArgs> Touch;
        public event EventHandler<FocusChangeEventArgs> FocusChange;
        public event EventHandler<KeyEventArgs> KeyPress;
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        private IOnTouchListener _touchListener;

        /// <summary>
        /// Views start with Id -1, so asking for -1 returns the first view without an id; Android's
        /// findViewById returns null for that id.
        /// </summary>
        public virtual View FindViewById(int id) => Id == id ? this : null;

        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;

        public void SetBackgroundResource(int resId) { }
        public void SetBackgroundColor(Color color) { }

        /// <summary>
        /// Only left and right are kept, and top and bottom are dropped; Android keeps all four
        /// paddings.
        /// </summary>
        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingRight = right;
        }

        public bool RequestFocus()
        {
            // FocusChange is raised with true and true is returned on every call, even when the
            // view already has focus or is not focusable, unlike Android.
            FocusChange?.Invoke(this, new FocusChangeEventArgs(true));
            return true;
        }

        public bool HasOnClickListeners => Click != null;

        /// <summary>A tap: Click handlers run when the view is enabled.</summary>
        public bool PerformClick()
        {
            // A disabled view runs no Click handlers and returns false here; Android's
            // performClick runs the click listener whether or not the view is enabled.
            if (!Enabled || Click == null)
            {
                return false;
            }

            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            LongClick?.Invoke(this, new LongClickEventArgs());
            return LongClick != null;
        }

        /// <summary>
        /// The array is left as it is, and GetY always gives 0; Android fills in the view's
        /// position.
        /// </summary>
        public void GetLocationInWindow(int[] location) { }
        public float GetY() => 0;
        public void StartAnimation(Animation animation) { }
        public void RefreshDrawableState() { }
        public void SetOnTouchListener(IOnTouchListener listener) => _touchListener = listener;
        /// <summary>
        /// Only the horizontal offset is kept and y is ignored, while Android scrolls both ways.
        /// </summary>
        public void ScrollBy(int x, int y) => ScrollX += x;

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }

        protected virtual void OnAttachedToWindow() { }

        protected virtual void OnDetachedFromWindow() { }

        public virtual bool OnTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs();
            Touch?.Invoke(this, args);
            return args.Handled || (_touchListener?.OnTouch(this, e) ?? false);
        }

        public virtual bool DispatchTouchEvent(MotionEvent e) => OnTouchEvent(e);

        public static View Inflate(Context context, int resource, ViewGroup root) => new LayoutInflater(context).Inflate(resource, root);
    }

    public class ViewGroup : View, IViewParent
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height)
            {
            }

            public int TopMargin { get; set; }
            public int BottomMargin { get; set; }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                // Left and right margins are dropped; Android's setMargins keeps all four.
                TopMargin = top;
                BottomMargin = bottom;
            }
        }

        public int ChildCount => _children.Count;

        public IReadOnlyList<View> Children => _children;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child) => AddView(child, _children.Count);

        public void AddView(View child, int index)
        {
            // A child that already has a parent is moved here, where Android throws instead. An
            // index outside 0..ChildCount goes to the end, while Android appends only for -1.
            if (child.Parent is ViewGroup old)
            {
                old.RemoveView(child);
            }

            _children.Insert(index < 0 || index > _children.Count ? _children.Count : index, child);
            child.Parent = this;
        }

        public void AddView(View child, LayoutParams layoutParams)
        {
            child.LayoutParameters = layoutParams;
            AddView(child);
        }

        public void RemoveView(View child)
        {
            if (_children.Remove(child))
            {
                child.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children.ToList())
            {
                RemoveView(child);
            }
        }

        public override View FindViewById(int id) => base.FindViewById(id) ?? _children.Select(c => c.FindViewById(id)).FirstOrDefault(v => v != null);

        public void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
    }

    public class SurfaceView : View
    {
        public SurfaceView(Context context) : base(context)
        {
        }

        public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ISurfaceHolder Holder { get; } = new SurfaceHolder();

        private class SurfaceHolder : ISurfaceHolder
        {
            public Surface Surface { get; } = new Surface();
            /// <summary>
            /// The callback is dropped, so SurfaceCreated, SurfaceChanged and SurfaceDestroyed are
            /// never called, unlike on Android.
            /// </summary>
            public void AddCallback(ISurfaceHolderCallback callback) { }
        }
    }

    public class Surface : Java.Lang.Object
    {
    }

    public interface ISurfaceHolder
    {
        Surface Surface { get; }
        void AddCallback(ISurfaceHolderCallback callback);
    }

    public interface ISurfaceHolderCallback
    {
        void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
        void SurfaceCreated(ISurfaceHolder holder);
        void SurfaceDestroyed(ISurfaceHolder holder);
    }

    public class GestureDetector : Java.Lang.Object
    {
        public interface IOnGestureListener
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }
    }

    /// <summary>
    /// Builds a view tree from a layout file of the app: each element becomes the view type of its
    /// name, made with (Context, IAttributeSet) or (Context); its id and plain text attributes are set.
    /// A factory, such as a binding context's, sees each view with its attributes.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private static readonly string[] AndroidNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        /// <summary>Called for each view made, with the attributes of its element.</summary>
        public Action<View, XmlAttributeSet> Factory { get; set; }

        /// <summary>Where view types are looked up by name, besides the Android ones.</summary>
        public static List<Assembly> ViewAssemblies { get; } = new List<Assembly>();

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var view = Create(ActivityThread.Xml("layout", resource), root);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }

            return view;
        }

        private View Create(XElement element, ViewGroup parent)
        {
            if (element.Name.LocalName == "include")
            {
                return Create(ActivityThread.Xml("layout", ActivityThread.ResourceId(new XmlAttributeSet(element)["layout"])), parent);
            }

            var attributes = new XmlAttributeSet(element);
            var type = ViewType(element.Name.LocalName);
            var view = (View)(type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) }) != null
                ? Activator.CreateInstance(type, Context, attributes)
                : Activator.CreateInstance(type, Context));
            view.Attributes = attributes;
            view.LayoutParameters = LayoutParams(parent, Size(attributes["layout_width"]), Size(attributes["layout_height"]));
            if (attributes["id"] != null)
            {
                view.Id = ActivityThread.ResourceId(attributes["id"]);
            }

            view.Visibility = attributes["visibility"] switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => view.Visibility
            };
            Factory?.Invoke(view, attributes);
            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                {
                    group.AddView(Create(child, group));
                }
            }

            return view;
        }

        /// <summary>The layout parameters of a view in that parent: of the parent's own LayoutParams type, as Android makes them.</summary>
        private static ViewGroup.LayoutParams LayoutParams(ViewGroup parent, int width, int height)
        {
            for (var type = parent?.GetType(); type != null; type = type.BaseType)
            {
                var constructor = type.GetNestedType("LayoutParams")?.GetConstructor(new[] { typeof(int), typeof(int) });
                if (constructor != null)
                {
                    return (ViewGroup.LayoutParams)constructor.Invoke(new object[] { width, height });
                }
            }

            return new ViewGroup.LayoutParams(width, height);
        }

        /// <summary>A layout size: match_parent, wrap_content, or dp/px as pixels at the device's density.</summary>
        private static int Size(string text) => text switch
        {
            null or "wrap_content" => ViewGroup.LayoutParams.WrapContent,
            "match_parent" or "fill_parent" => ViewGroup.LayoutParams.MatchParent,
            _ when text.EndsWith("dp") => (int)(int.Parse(text[..^2]) * new Android.Util.DisplayMetrics().Density),
            _ => int.Parse(text.TrimEnd('p', 'x'))
        };

        private static Type ViewType(string name)
        {
            var assemblies = ViewAssemblies.Prepend(typeof(View).Assembly).Distinct().ToList();
            var candidates = name.Contains('.') ? new[] { name } : AndroidNamespaces.Select(ns => ns + name).ToArray();
            foreach (var candidate in candidates)
            {
                var type = assemblies.Select(a => a.GetType(candidate, false, true)).FirstOrDefault(t => t != null);
                if (type != null)
                {
                    return type;
                }
            }

            var simple = name.Split('.').Last();
            return assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => typeof(View).IsAssignableFrom(t) && t.Name == simple)
                   ?? throw new InvalidOperationException("No view type for layout element " + name);
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        string Title { get; }
        View ActionView { get; }
        bool IsVisible { get; }
        IMenuItem SetVisible(bool visible);
        IMenuItem SetTitle(string title);
    }

    public interface IMenu
    {
        IMenuItem FindItem(int id);
        IReadOnlyList<IMenuItem> Items { get; }
    }

    /// <summary>A menu of items with ids, titles and visibility, filled from the app's menu files.</summary>
    public class Menu : IMenu
    {
        private readonly List<IMenuItem> _items = new List<IMenuItem>();

        public Menu(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public IReadOnlyList<IMenuItem> Items => _items;

        public IMenuItem FindItem(int id) => _items.FirstOrDefault(i => i.ItemId == id);

        internal void Add(IMenuItem item) => _items.Add(item);
    }

    public class MenuItem : IMenuItem
    {
        public int ItemId { get; set; }
        public string Title { get; set; }
        public View ActionView { get; set; }
        public bool IsVisible { get; set; } = true;

        public IMenuItem SetVisible(bool visible)
        {
            IsVisible = visible;
            return this;
        }

        public IMenuItem SetTitle(string title)
        {
            Title = title;
            return this;
        }
    }

    public class MenuInflater : Java.Lang.Object
    {
        private readonly Context _context;

        public MenuInflater(Context context)
        {
            _context = context;
        }

        /// <summary>Adds the items of a menu file; an item's actionLayout or actionViewClass becomes its ActionView.</summary>
        public void Inflate(int menuRes, IMenu menu)
        {
            // Items are found among all descendants, so the items of a nested submenu land flat in
            // this menu rather than in a submenu as on Android.
            foreach (var element in ActivityThread.Xml("menu", menuRes).Descendants().Where(e => e.Name.LocalName == "item"))
            {
                var attributes = new XmlAttributeSet(element);
                var item = new MenuItem
                {
                    ItemId = ActivityThread.ResourceId(attributes["id"]),
                    Title = attributes["title"],
                    IsVisible = attributes["visible"] != "false"
                };
                if (attributes["actionLayout"] != null)
                {
                    item.ActionView = new LayoutInflater(_context).Inflate(ActivityThread.ResourceId(attributes["actionLayout"]), null);
                }
                else if (attributes["actionViewClass"] != null)
                {
                    item.ActionView = (View)Activator.CreateInstance(typeof(View).Assembly.GetType(attributes["actionViewClass"], true, true), _context);
                }

                ((Menu)menu).Add(item);
            }
        }
    }

    public class ActionMode : Java.Lang.Object
    {
        private readonly ICallback _callback;

        private ActionMode(Context context, ICallback callback)
        {
            _callback = callback;
            MenuInflater = new MenuInflater(context);
        }

        public interface ICallback
        {
            bool OnActionItemClicked(ActionMode mode, IMenuItem item);
            bool OnCreateActionMode(ActionMode mode, IMenu menu);
            void OnDestroyActionMode(ActionMode mode);
            bool OnPrepareActionMode(ActionMode mode, IMenu menu);
        }

        public string Title { get; set; }
        public MenuInflater MenuInflater { get; }
        public IMenu Menu { get; private set; }

        internal static ActionMode Start(Activity activity, ICallback callback)
        {
            var mode = new ActionMode(activity, callback) { _activity = activity };
            mode.Menu = new Menu(activity);
            callback.OnCreateActionMode(mode, mode.Menu);
            callback.OnPrepareActionMode(mode, mode.Menu);
            activity.CurrentActionMode = mode;
            return mode;
        }

        private Activity _activity;

        /// <summary>A tap on one of the action bar's items.</summary>
        public bool Click(IMenuItem item) => _callback.OnActionItemClicked(this, item);

        public void Finish()
        {
            if (_activity.CurrentActionMode == this)
            {
                _activity.CurrentActionMode = null;
            }

            _callback.OnDestroyActionMode(this);
        }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        public GravityFlags Gravity { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public void AddFlags(WindowManagerFlags flags) => Flags |= flags;
    }

    public interface IWindowManager
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManager : IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public class Display : Java.Lang.Object
    {
        public void GetMetrics(DisplayMetrics outMetrics)
        {
            var metrics = new DisplayMetrics();
            outMetrics.Density = metrics.Density;
            outMetrics.DensityDpi = metrics.DensityDpi;
            outMetrics.HeightPixels = metrics.HeightPixels;
            outMetrics.WidthPixels = metrics.WidthPixels;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags
    {
        None = 0,
        NotAlways = 2
    }

    public enum ImeAction
    {
        Unspecified = 0,
        Go = 2,
        Send = 4,
        Next = 5,
        Done = 6
    }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Always true whatever the token, while Android returns whether the keyboard was actually
        /// hidden.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
    }
}

namespace Android.Views.Animations
{
    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
    }

    public static class AnimationUtils
    {
        /// <summary>
        /// The id is ignored: every call gives a new Animation with Duration 0, and StartAnimation
        /// does nothing with it.
        /// </summary>
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}
