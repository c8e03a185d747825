/*
 * Base activities for the Android client. A non-generic layer initializes user dialogs, wires the
 * side navigation drawer, handles runtime location permissions and shows a sort-options popup. A
 * generic layer over it forwards lifecycle events, back presses and toolbar menu items to an
 * A4SViewModelBase view model. Subclasses override LoadLocationInfo and ToggleFlash to react to
 * granted location permission and to the flash menu item. Location access either goes straight to
 * LoadLocationInfo or through a permission request whose answer returns via
 * OnRequestPermissionsResult.
 */
using System;
using System.Collections.ObjectModel;
using Acr.UserDialogs;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Support.V7.View.Menu;
using Android.Views;
using Android.Widget;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Interfaces;
using Ixrono.App4Sales.Client.Models;
using DrawerLayout = Android.Support.V4.Widget.DrawerLayout;
using Toolbar = Android.Support.V7.Widget.Toolbar;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Generic layer that pins the view model to an A4SViewModelBase with request and response
    /// types and relays Android events to it.
    /// </summary>
    public abstract class ViewBase<TViewModel, TViewModelRequest, TViewModelResponse> : ViewBase
        where TViewModel : A4SViewModelBase<TViewModelRequest, TViewModelResponse>
    {
        protected ViewBase()
        {
        }

        /// <summary>
        /// Hides the base property with a typed one. The getter casts whatever view model MvvmCross
        /// assigned, so that object has to be a TViewModel.
        /// </summary>
        public new TViewModel ViewModel { get => (TViewModel)base.ViewModel; set => base.ViewModel = value; }

        /// <summary>
        /// Lets the view model react after the activity itself has resumed; the call is skipped
        /// when no view model is attached.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel)?.OnResume();
        }

        /// <summary>
        /// Same pattern as OnResume, for an activity returning from the stopped state.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();

            ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel)?.OnRestart();
        }

        /// <summary>
        /// The override must return void, so it is async void. The view model's awaited answer
        /// decides the outcome: true means the view model consumed the press, while false lets the
        /// default back handling run.
        /// </summary>
        public override async void OnBackPressed()
        {
            if (ViewModel != null && !await ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).OnBackPressed())
            {
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The drawer toggle gets the first chance, so a press on its home button opens or
            // closes the drawer and never reaches the switch.
            if (DrawerToggle != null)
            {
                if (DrawerToggle.OnOptionsItemSelected(item))
                {
                    return true;
                }
            }

            // Each menu id maps to one view model action, and menu_lock and menu_unlock share
            // LockUnlock.
            switch (item.ItemId)
            {
                case Resource.Id.menu_customerDashboard:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).OpenCustomerDashboard();
                    break;
                case Resource.Id.menu_edit:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).EditCustomer();
                    break;
                case Resource.Id.menu_lock:
                case Resource.Id.menu_unlock:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).LockUnlock();
                    break;
                case Resource.Id.menu_nearbyCustomersLocationButton:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).OpenNearbyCustomers();
                    break;
                case Resource.Id.menu_createNew:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).CreateNew();
                    break;
                case Resource.Id.menu_Catalog:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).OpenCatalog();
                    break;
                // Flash is handled by the activity rather than the view model; ToggleFlash does
                // nothing unless a subclass overrides it.
                case Resource.Id.toggleFlash:
                    ToggleFlash();
                    break;
                case Resource.Id.menu_send:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).Send();
                    break;
                case Resource.Id.menu_filter:
                    ((A4SViewModelBase<TViewModelRequest, TViewModelResponse>)ViewModel).Sorting();
                    break;
            }
            // Every item is reported as handled, including ids not matched above, so
            // base.OnOptionsItemSelected is never called.
            return true;
        }
    }

    /// <summary>
    /// Non-generic base shared by the derived screens. It covers dialog setup, the side menu layout
    /// and drawer, runtime permission handling and the sorting popup.
    /// </summary>
    public abstract class ViewBase : MvxAppCompatActivity, ISlidingMenuActivity, View.IOnClickListener, IHandlePermissions
    {
        private static Logger Log = new Logger(typeof(ViewBase));

        protected ViewBase()
        {
        }

        /// <summary>
        /// Stores a layout id that LoadMenu later passes to SetMenuContentView during OnCreate.
        /// With the parameterless constructor the id stays null and the subclass sets its own
        /// content.
        /// </summary>
        protected ViewBase(int viewResourceId)
        {
            ViewResourceId = viewResourceId;
        }

        public Toolbar Toolbar { get; set; }

        public DrawerLayout DrawerLayout { get; set; }

        public ActionBarDrawerToggle DrawerToggle { get; set; }

        protected int? ViewResourceId { get; set; }

        /// <summary>
        /// Optional callback that receives every permission result before the base handling and the
        /// location check.
        /// </summary>
        public Action<int, string[], Permission[]> OnRequestPermissions { get; set; }

        /// <summary>
        /// UserDialogs.Init(this) comes first so Acr.UserDialogs has this activity to show dialogs
        /// on. Base creation follows, then LoadMenu, which may set the content and then looks up
        /// the navigation list.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            UserDialogs.Init(this);
            base.OnCreate(bundle);
            LoadMenu();
        }

        protected void LoadMenu()
        {
            if (ViewResourceId != null)
            {
                this.SetMenuContentView<ViewBase>((int)ViewResourceId);
            }

            // Only layouts containing the navigation list get the click handler; other layouts
            // skip this step.
            var lstNavigation = FindViewById<ListView>(Resource.Id.lstNavigation);
            if (lstNavigation != null)
            {
                lstNavigation.ItemClick += (sender, e) =>
                {
                    if (DrawerLayout != null)
                    {
                        if (DrawerLayout.IsDrawerOpen((int)GravityFlags.Start))
                        {
                            // A tap on a navigation entry closes an open drawer 200 ms later,
                            // posted through a Handler on the current looper rather than closed
                            // inside the click callback.
                            new Handler().PostDelayed(() => { DrawerLayout.CloseDrawer((int)GravityFlags.Start); }, 200);
                        }
                    }
                };
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
            // Syncs the toggle's indicator with the drawer state once the activity state is
            // restored. The call is skipped when no toggle was set up.
            DrawerToggle?.SyncState();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Forwarded so the toggle can refresh itself after configuration changes such as
            // rotation.
            DrawerToggle?.OnConfigurationChanged(newConfig);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            // The callback and the base implementation run for every request code, before the
            // location check.
            OnRequestPermissions?.Invoke(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // Location counts as granted only if every result is Granted. For example, [Granted,
            // Denied] stops at the second entry with false, and an empty array leaves false, so
            // LoadLocationInfo is not called.
            if(requestCode == (int) RequestsPermissions.LocationInfo)
            {
                var hasPermissions = false;
                foreach (var permission in grantResults)
                {
                    hasPermissions = permission == Permission.Granted;
                    if (!hasPermissions)
                    {
                        break;
                    }
                }

                if (hasPermissions)
                {
                    LoadLocationInfo();
                }
            }
        }

        /// <summary>
        /// Hook for subclasses. It runs once location permission is known to be granted, either
        /// immediately or after the request result arrives.
        /// </summary>
        protected virtual void LoadLocationInfo()
        {
        }

        /// <summary>
        /// Requests both coarse and fine location if either is missing. The outcome arrives in
        /// OnRequestPermissionsResult under RequestsPermissions.LocationInfo.
        /// </summary>
        protected void ValidateLocationPermissions()
        {
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessCoarseLocation) != Permission.Granted ||
                ContextCompat.CheckSelfPermission(this, Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                GrantPermissions(new[] { Manifest.Permission.AccessCoarseLocation, Manifest.Permission.AccessFineLocation }, (int)RequestsPermissions.LocationInfo);
            }
            else
            {
                LoadLocationInfo();
            }
        }

        protected virtual void ToggleFlash()
        {

        }

        /// <summary>
        /// Ignores null or empty arrays, and logs rather than throws when the request fails.
        /// </summary>
        protected void GrantPermissions(string[] permissions, int requestId)
        {
            try
            {
                if (permissions == null || permissions.Length == 0)
                {
                    return;
                }

                // Runtime requests are only issued above LollipopMr1 (API 22). Below that, Android
                // grants permissions at install time, so no request is made and no result callback
                // follows.
                if(Build.VERSION.SdkInt > BuildVersionCodes.LollipopMr1)
                {
                    ActivityCompat.RequestPermissions(this, permissions, requestId);
                }
            }
            catch(Exception e)
            {
                Log.Error("Could to request permissions", e);
            }
        }

        /// <summary>
        /// Click listener entry point: any click delivered here opens the drawer from the start
        /// edge, so DrawerLayout must already be assigned.
        /// </summary>
        public void OnClick(View v)
        {
            DrawerLayout.OpenDrawer((int) GravityFlags.Start);
        }

        /// <summary>
        /// Builds a popup listing sort options in a bound MvxRecyclerView. Choosing an option runs
        /// mvxCommand, and arrowPosition is subtracted from the popup's horizontal position.
        /// </summary>
        public void ShowSortingPopup(IMvxCommand mvxCommand, ObservableCollection<SortOption> options, int arrowPosition)
        {
            var popupView = ((LayoutInflater) GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.sorting_popup, null);
            var sortOptions = popupView.FindViewById<MvxRecyclerView>(Resource.Id.sortOptions);
            // The filter menu button is the preferred anchor; screens without it fall back to the
            // back button.
            View anchorView = FindViewById<ActionMenuItemView>(Resource.Id.menu_filter);

            if (anchorView == null)
            {
                anchorView = FindViewById<ImageButton>(Resource.Id.generic_view_back_button);
            }

            sortOptions.ItemTemplateId = Resource.Layout.control_sort2_option;
            // The adapter uses this activity's binding context, so each row of
            // control_sort2_option binds to its SortOption.
            sortOptions.Adapter = new MvxRecyclerAdapter((IMvxAndroidBindingContext)BindingContext);
            sortOptions.ItemsSource = options;
            sortOptions.ItemClick = mvxCommand;

            try
            {
                var popupLocation = new int[2];
                anchorView.GetLocationInWindow(popupLocation);

                // The x position is the anchor's left edge in the window, minus arrowPosition,
                // plus DpToPx(15). For example, an anchor at 600 with arrowPosition 200 gives 400
                // plus DpToPx(15); y is the anchor's bottom edge.
                var popupXPosition = popupLocation[0] - arrowPosition + this.DpToPx(15);

                PopupWindow popupWindow = new PopupWindow(popupView, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
                {
                    OutsideTouchable = true
                };
                // The anchor gives the window that the popup is shown on.
                popupWindow.ShowAtLocation(anchorView, GravityFlags.NoGravity, popupXPosition,
                            popupLocation[1] + anchorView.Height);
                popupWindow.ShowAsDropDown(sortOptions, 0, 0);
                popupWindow.Update();
            }
            catch (Exception ex)
            {
                // Any failure while placing or showing the popup is logged and not rethrown.
                Log.Error("Error in show as popup", ex);
            }
        }
    }
}
