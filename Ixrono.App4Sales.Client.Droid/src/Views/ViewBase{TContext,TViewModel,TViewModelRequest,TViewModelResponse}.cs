/*
 * Base for Android views that share one options menu bound to an A4S view model. OnCreate builds a
 * fluent binding set typed to the concrete view TContext and binds ViewIsBusy. OnCreateOptionsMenu
 * inflates the menu, caches and translates each item, binds the item visibility properties,
 * applies the whole set, then wires the search view to the view model's SearchText and OnSearch.
 * The button and count properties read and write the cached menu items, so their bindings work
 * only after OnCreateOptionsMenu has run.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Webkit;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// TContext is the concrete subclass, so bindings in BindingSet can target properties that
    /// subclasses add as well as the ones declared here.
    /// </summary>
    public abstract class ViewBase<TContext, TViewModel, TViewModelRequest, TViewModelResponse> : ViewBase<TViewModel, TViewModelRequest, TViewModelResponse> where TContext : ViewBase<TViewModel, TViewModelRequest, TViewModelResponse> where TViewModel : A4SViewModelBase<TViewModelRequest, TViewModelResponse>
    {
        TextView _orderLinesCountLabel;
        IMenuItem _orderButton;
        IMenuItem _customerDashboardButton;
        IMenuItem _catalogButton;
        IMenuItem _searchButton;
        IMenuItem _sendButton;
        IMenuItem _editButton;
        IMenuItem _lockButton;
        IMenuItem _unlockButton;
        IMenuItem _cameraButton;
        IMenuItem _filterButton;
        IMenuItem _nearbyCustomersLocationButton;
        IMenuItem _createNewButton;
        int _orderLinesCount;
        protected IMenuItem FlashButton { get; private set; }
        bool _viewIsBusy;

        /// <summary>
        /// Hides the base BindingSet with a set typed to TContext; it is created in OnCreate and
        /// applied at the end of OnCreateOptionsMenu.
        /// </summary>
        public new MvxFluentBindingDescriptionSet<TContext, TViewModel> BindingSet { get; private set; }
        /// <summary>
        /// Resolved from the MvvmCross IoC container on every access rather than cached.
        /// </summary>
        protected IClientService ClientService => MvvmCross.Mvx.IoCProvider.Resolve<IClientService>();

        protected ViewBase()
        {
        }

        protected ViewBase(int viewResourceId)
        {
            // Stored on the base view, which uses it as the layout resource for this screen.
            ViewResourceId = viewResourceId;
        }

        public int OrderLinesCount
        {
            get => _orderLinesCount;
            set
            {
                // Needs _orderLinesCountLabel, which is found in OnCreateOptionsMenu, so this
                // setter must not run before the menu exists; invariant culture keeps a count of
                // 12 as "12" in any locale.
                _orderLinesCountLabel.Text = value.ToString(CultureInfo.InvariantCulture);
                _orderLinesCount = value;
            }
        }

        public bool OrderButtonDisabled
        {
            get => _orderButton.IsVisible;
            // Inverted mapping: setting true hides the order item, setting false shows it.
            set => _orderButton.SetVisible(!value);
        }

        public bool CustomerDashboardEnabled
        {
            get => _customerDashboardButton.IsVisible;
            // Enabled here means visible; hidden items are removed from the toolbar, not greyed
            // out.
            set => _customerDashboardButton.SetVisible(value);
        }
        public bool CatalogButtonEnabled
        {
            get => _catalogButton.IsVisible;
            set => _catalogButton.SetVisible(value);
        }
        public bool SearchButtonEnabled
        {
            get => _searchButton.IsVisible;
            set => _searchButton.SetVisible(value);
        }

        public bool SendButtonEnabled
        {
            get => _sendButton.IsVisible;
            set => _sendButton.SetVisible(value);
        }

        public bool EditButtonEnabled
        {
            get => _editButton.IsVisible;
            set => _editButton.SetVisible(value);
        }

        public bool LockButtonEnabled
        {
            get => _lockButton.IsVisible;
            set => _lockButton.SetVisible(value);
        }

        public bool UnlockButtonEnabled
        {
            get => _unlockButton.IsVisible;
            set => _unlockButton.SetVisible(value);
        }

        public bool CameraButtonEnabled
        {
            get => _cameraButton.IsVisible;
            set => _cameraButton.SetVisible(value);
        }

        public bool FilterButtonEnabled
        {
            get => _filterButton.IsVisible;
            set => _filterButton.SetVisible(value);
        }

        public bool NearbyCustomersLocationButtonEnabled
        {
            get => _nearbyCustomersLocationButton.IsVisible;
            set => _nearbyCustomersLocationButton.SetVisible(value);
        }

        public bool CreateNewButtonEnabled
        {
            get => _createNewButton.IsVisible;
            set => _createNewButton.SetVisible(value);
        }

        public bool ViewIsBusy
        {
            get => _viewIsBusy;
            set
            {
                _viewIsBusy = value;
                // Locked freezes the current orientation while busy, so a rotation cannot restart
                // the activity mid-operation; Unspecified gives the choice back to the system.
                RequestedOrientation = _viewIsBusy ? ScreenOrientation.Locked : ScreenOrientation.Unspecified;
            }
        }
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Casting through object is needed because a generic this cannot convert to TContext
            // directly; "as" yields null if this instance is not a TContext.
            BindingSet = new MvxFluentBindingDescriptionSet<TContext, TViewModel>((object)this as TContext);
            var set = BindingSet;

            // This binding takes effect only when BindingSet.Apply runs in OnCreateOptionsMenu.
            set.Bind(this)
                .For(v => v.ViewIsBusy)
                .To(vm => vm.ViewIsBusy);
        }

        static readonly Logger Log = new Logger(typeof(ViewBase<TContext, TViewModel, TViewModelRequest, TViewModelResponse>));

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // One shared menu resource holds every item; each screen shows its subset by binding
            // visibility below.
            MenuInflater.Inflate(Resource.Menu.view, menu);
                       
            _searchButton = menu.FindItem(Resource.Id.menu_search);
            _searchButton.SetTitle("Search".Translate());

            _sendButton = menu.FindItem(Resource.Id.menu_send);
            _sendButton.SetTitle("Send".Translate());

            _orderButton = menu.FindItem(Resource.Id.menu_openOrder);
            // The count in the title is fixed when the menu is created, e.g. "Order (3)"; only the
            // badge label below follows later changes through the OrderLinesCount binding.
            _orderButton.SetTitle("Order".Translate() + $" ({ViewModel.OrderService.Count})");
            // The item uses a FrameLayout action view with a count label; a custom action view
            // does not route taps through OnOptionsItemSelected, so its own Click handler opens
            // the order.
            _orderLinesCountLabel = (_orderButton.ActionView as FrameLayout).FindViewById<TextView>(Resource.Id.orderlinesCountLabel);
            (_orderButton.ActionView as FrameLayout).Click += (sender, e) => ViewModel.OpenOrder();

            _customerDashboardButton = menu.FindItem(Resource.Id.menu_customerDashboard);
            _customerDashboardButton.SetTitle("Dashboard".Translate());

            _catalogButton = menu.FindItem(Resource.Id.menu_Catalog);
            _catalogButton.SetTitle("Catalog".Translate());

            _editButton = menu.FindItem(Resource.Id.menu_edit);
            _editButton.SetTitle("Edit".Translate());

            _lockButton = menu.FindItem(Resource.Id.menu_lock);
            _lockButton.SetTitle("Lock".Translate());

            _unlockButton = menu.FindItem(Resource.Id.menu_unlock);
            _unlockButton.SetTitle("Unlock".Translate());

            _cameraButton = menu.FindItem(Resource.Id.menu_camera);
            _cameraButton.SetTitle("Camera".Translate());

            _nearbyCustomersLocationButton = menu.FindItem(Resource.Id.menu_nearbyCustomersLocationButton);
            _nearbyCustomersLocationButton.SetTitle("NearbyCustomersLocation".Translate());

            _createNewButton = menu.FindItem(Resource.Id.menu_createNew);
            _createNewButton.SetTitle("NewCustomer".Translate());

            _filterButton = menu.FindItem(Resource.Id.menu_filter);
            _filterButton.SetTitle("Filter".Translate());

            // Bindings are added only after every item field is assigned, because each bound
            // setter dereferences its cached item.
            BindingSet.Bind(this).For(v => v.OrderButtonDisabled).To(vm => vm.OrderButtonDisabled);
            BindingSet.Bind(this).For(v => v.OrderLinesCount).To(vm => vm.OrderService.Count);
            
            BindingSet.Bind(this).For(v => v.CatalogButtonEnabled).To(vm => vm.CatalogButtonEnabled);
            BindingSet.Bind(this).For(v => v.SearchButtonEnabled).To(vm => vm.SearchButtonEnabled);
            BindingSet.Bind(this).For(v => v.SendButtonEnabled).To(vm => vm.SendButtonEnabled);
            BindingSet.Bind(this).For(v => v.CameraButtonEnabled).To(vm => vm.CameraButtonEnabled);
            BindingSet.Bind(this).For(v => v.FilterButtonEnabled).To(vm => vm.FilterButtonEnabled);
            BindingSet.Bind(this).For(v => v.CustomerDashboardEnabled).To(vm => vm.CustomerDashboardEnabled);
            BindingSet.Bind(this).For(v => v.EditButtonEnabled).To(vm => vm.EditButtonEnabled);
            BindingSet.Bind(this).For(v => v.LockButtonEnabled).To(vm => vm.LockButtonEnabled);
            BindingSet.Bind(this).For(v => v.UnlockButtonEnabled).To(vm => vm.UnlockButtonEnabled);
            BindingSet.Bind(this).For(v => v.CreateNewButtonEnabled).To(vm => vm.CreateNewButtonEnabled);
            BindingSet.Bind(this).For(v => v.NearbyCustomersLocationButtonEnabled).To(vm => vm.NearbyCustomersLocationEnabled);

            // Applying here also activates the ViewIsBusy binding added in OnCreate and pushes
            // current view model values into the menu items.
            BindingSet.Apply();

            var searchManager = (SearchManager)GetSystemService(Context.SearchService);

            Android.Support.V7.Widget.SearchView searchView = null;
            if (_searchButton != null)
            {
                searchView = (Android.Support.V7.Widget.SearchView)_searchButton.ActionView;
                if (searchView != null)
                {                    
                    // Links the search view to this activity's searchable configuration.
                    searchView.SetSearchableInfo(searchManager.GetSearchableInfo(ComponentName));
                    // Captured by the handlers below so QueryTextChange can tell a clear caused by
                    // collapsing after a submit from a clear made by the user.
                    bool submitted = false;

                    searchView.QueryTextChange += (sender, e) =>
                    {
                        // Example: the user submits "shoes"; collapsing empties the field and
                        // raises a change with empty text, so the query is put back to "shoes" and
                        // the flag reset instead of wiping SearchText.
                        if (submitted && string.IsNullOrEmpty(e.NewText))
                        {
                            // This gets triggered on SearchView Close, so we need to reset the search text
                            searchView.SetQuery(ViewModel.SearchText, submit: false);
                            submitted = false;
                        }
                        else
                        {
                            // Every keystroke updates SearchText, but the search itself only runs
                            // on submit or close.
                            ViewModel.SearchText = e.NewText;
                        }
                    };

                    searchView.QueryTextSubmit += (sender, e) =>
                    {
                        // Set before collapsing so the empty-text change that follows is
                        // recognised.
                        submitted = true;
                        // submit: false rewrites the shown text without raising QueryTextSubmit
                        // again.
                        searchView.SetQuery(ViewModel.SearchText, submit: false);
                        ViewModel.OnSearch();
                        searchView.OnActionViewCollapsed();
                    };
                    // Closing clears SearchText and reruns OnSearch with the empty text.
                    searchView.Close += (sender, e) =>
                    {
                        searchView.OnActionViewCollapsed();
                        ViewModel.SearchText = "";
                        ViewModel.OnSearch();
                    };
                }
            }

            // Returning true lets the menu be displayed.
            return true;
        }
    }
}
