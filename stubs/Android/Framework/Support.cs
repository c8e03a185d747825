// Stand-in for the Xamarin Android support libraries (Android.Support.*, not served here).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity => ActivityThread.Top as FragmentActivity;
        public Context Context => Activity;
        public Android.Views.View View { get; internal set; }

        public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;

        public virtual void OnActivityCreated(Bundle savedInstanceState) { }

        /// <summary>Makes the fragment's view and puts it in its container, before the fragment is told its activity is created, as Android does.</summary>
        public Android.Views.View CreateView(ViewGroup container)
        {
            View = OnCreateView(new LayoutInflater(Activity), container, null);
            if (View != null)
            {
                container.AddView(View);
            }

            OnActivityCreated(null);
            return View;
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        private readonly List<Action> _actions = new List<Action>();
        private readonly FragmentActivity _activity;

        internal FragmentTransaction(FragmentActivity activity)
        {
            _activity = activity;
        }

        /// <summary>Puts the fragment's view into the container of that id.</summary>
        public FragmentTransaction Replace(int containerViewId, Fragment fragment)
        {
            _actions.Add(() =>
            {
                // A missing container makes the step do nothing here, where Android throws because
                // no view was found for the id.
                if (_activity.FindViewById(containerViewId) is ViewGroup container)
                {
                    container.RemoveAllViews();
                    fragment.CreateView(container);
                }
            });
            return this;
        }

        public int Commit()
        {
            // Runs the steps at once on the caller's thread, where Android schedules the commit to
            // run later on the main thread.
            _actions.ForEach(a => a());
            // Always 0 here, where Android returns a negative number unless the transaction was
            // added to the back stack.
            return 0;
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        private readonly FragmentActivity _activity;

        internal FragmentManager(FragmentActivity activity)
        {
            _activity = activity;
        }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(_activity);
    }

    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }
    }

    public abstract class FragmentStatePagerAdapter : Android.Support.V4.View.PagerAdapter
    {
        protected FragmentStatePagerAdapter(FragmentManager fm)
        {
        }

        protected FragmentStatePagerAdapter(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public abstract Fragment GetItem(int position);
    }

    public static class ActivityCompat
    {
        /// <summary>The device grants every permission the app asks for.</summary>
        public static void RequestPermissions(Android.App.Activity activity, string[] permissions, int requestCode)
        {
            // No dialog is shown; every permission is granted, where Android asks the user and may
            // deny.
            var results = Array.ConvertAll(permissions, p => Permission.Granted);
            activity.RunOnUiThread(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public abstract int Count { get; }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
    }

    /// <summary>A pager that shows the page of its current item: the adapter's fragment for it, made once.</summary>
    public class ViewPager : ViewGroup
    {
        private readonly Dictionary<int, Android.Support.V4.App.Fragment> _pages = new Dictionary<int, Android.Support.V4.App.Fragment>();
        private PagerAdapter _adapter;
        private int _currentItem;

        public ViewPager(Context context) : base(context)
        {
        }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                _adapter = value;
                _pages.Clear();
                _currentItem = 0;
                ShowPage();
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, false);
        }

        public event EventHandler<PageSelectedEventArgs> PageSelected;

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            // An out-of-range item is ignored here, where Android's ViewPager clamps it to the
            // first or last page.
            if (item < 0 || item >= (_adapter?.Count ?? 0))
            {
                return;
            }

            var changed = item != _currentItem;
            _currentItem = item;
            ShowPage();
            if (changed)
            {
                PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            }
        }

        private void ShowPage()
        {
            RemoveAllViews();
            // Only the current page is shown and its fragment is kept for good, where Android also
            // keeps neighbouring pages and lets the state adapter destroy fragments that are off
            // screen.
            if (_adapter is Android.Support.V4.App.FragmentStatePagerAdapter fragments && _currentItem < _adapter.Count)
            {
                if (!_pages.TryGetValue(_currentItem, out var page))
                {
                    _pages[_currentItem] = page = fragments.GetItem(_currentItem);
                    page.CreateView(this);
                }
                else if (page.View != null)
                {
                    AddView(page.View);
                }
            }
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        /// <summary>The device has granted every permission.</summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;

        public static int GetColor(Context context, int id) => context.Resources.GetColor(id);

        public static Drawable GetDrawable(Context context, int id) => new Drawable { Source = ActivityThread.ResourceName(id) };
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme) => new Drawable { Source = ActivityThread.ResourceName(id) };
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public static class DrawableCompat
    {
        public static Android.Graphics.Drawables.Drawable Wrap(Android.Graphics.Drawables.Drawable drawable) => drawable;

        /// <summary>
        /// No tint is applied in this stub.
        /// </summary>
        public static void SetTintList(Android.Graphics.Drawables.Drawable drawable, ColorStateList tint) { }
    }
}

namespace Android.Support.V4.Widget
{
    /// <summary>A layout whose second child is a drawer that is open or shut.</summary>
    public class DrawerLayout : ViewGroup
    {
        public DrawerLayout(Context context) : base(context)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// Gravity is ignored; the single IsOpen flag answers for any drawer.
        /// </summary>
        public bool IsDrawerOpen(int gravity) => IsOpen;

        public void CloseDrawer(int gravity) => IsOpen = false;

        public void OpenDrawer(int gravity) => IsOpen = true;
    }

    public class NestedScrollView : FrameLayout
    {
        public NestedScrollView(Context context) : base(context)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }
    }
}

namespace Android.Support.V7.App
{
    public class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        public float Elevation { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
    }

    public class AppCompatActivity : Android.Support.V4.App.FragmentActivity
    {
        private Android.Support.V7.Widget.Toolbar _toolbar;

        public ActionBar SupportActionBar { get; private set; }

        public void SetSupportActionBar(Android.Support.V7.Widget.Toolbar toolbar)
        {
            _toolbar = toolbar;
            SupportActionBar = toolbar == null ? null : new ActionBar();
        }

        /// <summary>The toolbar shows a view per menu item: its action view, or a view with the item's id.</summary>
        protected internal override void OnOptionsMenuShown(IMenu menu)
        {
            foreach (var item in menu.Items)
            {
                _toolbar?.AddView(item.ActionView ?? new Android.Support.V7.View.Menu.ActionMenuItemView(this) { Id = item.ItemId, Text = item.Title });
            }
        }

        public ActionMode StartSupportActionMode(ActionMode.ICallback callback) => StartActionMode(callback);
    }

    /// <summary>The toolbar button that opens the drawer.</summary>
    public class ActionBarDrawerToggle : Java.Lang.Object
    {
        private readonly Android.Support.V4.Widget.DrawerLayout _drawerLayout;

        public ActionBarDrawerToggle(Android.App.Activity activity, Android.Support.V4.Widget.DrawerLayout drawerLayout, Android.Support.V7.Widget.Toolbar toolbar, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawerLayout = drawerLayout;
        }

        public bool DrawerIndicatorEnabled { get; set; }
        public Android.Views.View.IOnClickListener ToolbarNavigationClickListener { get; set; }

        public void SetHomeAsUpIndicator(int resId) { }
        public void SyncState() { }
        public void OnConfigurationChanged(Configuration newConfig) { }

        /// <summary>The home item opens or shuts the drawer.</summary>
        public bool OnOptionsItemSelected(IMenuItem item)
        {
            // DrawerIndicatorEnabled is not checked here, where Android's toggle acts on the home
            // item only while the indicator is enabled.
            if (item.ItemId != HomeId || _drawerLayout == null)
            {
                return false;
            }

            if (_drawerLayout.IsOpen)
            {
                _drawerLayout.CloseDrawer(0);
            }
            else
            {
                _drawerLayout.OpenDrawer(0);
            }

            return true;
        }

        public const int HomeId = 16908332;
    }
}


namespace Android.Support.V7.View.Menu
{
    public class ActionMenuItemView : TextView
    {
        public ActionMenuItemView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context)
        {
        }

        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public Drawable ThumbDrawable { get; set; }
        public Drawable TrackDrawable { get; set; }
    }

    /// <summary>A search box in the toolbar: its query, and submit and close by the device.</summary>
    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(string newText)
            {
                NewText = newText;
            }

            public string NewText { get; }
            public bool Handled { get; set; }
        }

        public class QueryTextSubmitEventArgs : EventArgs
        {
            public string Query { get; set; }
            public bool Handled { get; set; }
        }

        public class CloseEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }

        public string Query { get; private set; } = string.Empty;

        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;
        public event EventHandler<CloseEventArgs> Close;

        public void SetSearchableInfo(SearchableInfo searchable) { }

        public void SetQuery(string query, bool submit)
        {
            Query = query ?? string.Empty;
            QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(Query));
            if (submit)
            {
                QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs { Query = Query });
            }
        }

        public void OnActionViewCollapsed() => Query = string.Empty;
    }

    public class RecyclerView : ViewGroup
    {
        public const int Vertical = 1;

        public RecyclerView(Context context) : base(context)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public abstract class Adapter : Java.Lang.Object
        {
            public abstract int ItemCount { get; }
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public virtual int GetItemViewType(int position) => 0;
            public event EventHandler DataSetChanged;
            public void NotifyDataSetChanged() => DataSetChanged?.Invoke(this, EventArgs.Empty);
        }

        public class ViewHolder : Java.Lang.Object
        {
            public ViewHolder(Android.Views.View itemView)
            {
                ItemView = itemView;
            }

            public Android.Views.View ItemView { get; }
        }

        public class ItemDecoration : Java.Lang.Object
        {
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
        }

        public class State : Java.Lang.Object
        {
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }
        }

        public class LayoutManager : Java.Lang.Object
        {
        }

        private Adapter _adapter;

        /// <summary>Shows the adapter's items: a view holder is made and bound for each position.</summary>
        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null)
            {
                _adapter.DataSetChanged -= OnDataSetChanged;
            }

            _adapter = adapter;
            if (_adapter != null)
            {
                _adapter.DataSetChanged += OnDataSetChanged;
            }

            OnDataSetChanged(this, EventArgs.Empty);
        }

        private readonly List<ViewHolder> _holders = new List<ViewHolder>();

        private void OnDataSetChanged(object sender, EventArgs e)
        {
            RemoveAllViews();
            _holders.Clear();
            // A holder is made and bound for every position here, with no recycling, where Android
            // makes them only for the rows on screen and reuses them.
            for (var position = 0; position < (_adapter?.ItemCount ?? 0); position++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(position));
                _adapter.OnBindViewHolder(holder, position);
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
        }

        private LayoutManager _layoutManager;

        public void SetLayoutManager(LayoutManager layout) => _layoutManager = layout;
        public LayoutManager GetLayoutManager() => _layoutManager;
        /// <summary>
        /// Decorations are dropped and scrolling does nothing in this stub.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor) { }
        public void ScrollToPosition(int position) { }
        /// <summary>
        /// Any bound position gives its holder here, where Android gives null for rows that are not
        /// laid out.
        /// </summary>
        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < _holders.Count ? _holders[position] : null;
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
        }

        /// <summary>
        /// Always 0 here, even with no items, where Android returns -1 when nothing is visible.
        /// </summary>
        public int FindFirstVisibleItemPosition() => 0;
        public int FindFirstCompletelyVisibleItemPosition() => 0;
        public void SmoothScrollToPosition(RecyclerView recyclerView, RecyclerView.State state, int position) { }
    }
}

namespace Android.Support.Design.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class NavigationView : FrameLayout
    {
        public NavigationView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class TabLayout : HorizontalScrollView
    {
        private readonly List<Tab> _tabs = new List<Tab>();

        public TabLayout(Context context) : base(context)
        {
        }

        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class Tab : Java.Lang.Object
        {
            private readonly TabLayout _layout;
            private readonly int _position;

            internal Tab(TabLayout layout, int position)
            {
                _layout = layout;
                _position = position;
                View = new TextView(layout.Context);
                View.Click += (sender, e) => Select();
            }

            internal TextView View { get; }
            public string Text => View.Text;
            public bool IsSelected => _layout._pager?.CurrentItem == _position;

            public void Select() => _layout._pager?.SetCurrentItem(_position, false);

            public Tab SetText(string text)
            {
                View.Text = text;
                return this;
            }
        }

        private Android.Support.V4.View.ViewPager _pager;

        /// <summary>A tab per page of the pager, titled by the adapter, each shown as a view that selects it when tapped.</summary>
        public void SetupWithViewPager(Android.Support.V4.View.ViewPager viewPager)
        {
            _pager = viewPager;
            _tabs.Clear();
            RemoveAllViews();
            // Tabs are built once and do not follow later adapter or page changes, where Android's
            // TabLayout listens to the pager for both.
            for (var i = 0; i < (viewPager.Adapter?.Count ?? 0); i++)
            {
                var tab = new Tab(this, i).SetText(viewPager.Adapter.GetPageTitleFormatted(i)?.ToString());
                _tabs.Add(tab);
                AddView(tab.View);
            }
        }

        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
    }

    public class BottomSheetDialog : Dialog
    {
        public BottomSheetDialog(Context context) : base(context)
        {
        }

        public Window Window { get; } = new Window();

        /// <summary>
        /// The layout parameters are ignored in this stub.
        /// </summary>
        public void SetContentView(Android.Views.View view, ViewGroup.LayoutParams layoutParams) => ContentView = view;
    }
}
