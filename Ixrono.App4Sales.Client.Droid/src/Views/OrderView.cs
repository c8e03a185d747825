/*
 * Order screen with one tab per order in the order service, each tab backed by a fragment and its
 * own tab view model, plus a date picker for the order date. RefreshScreen looks up the views,
 * wires the click and page-selection handlers, adjusts the margins for the totals table and calls
 * LoadingOrders. LoadingOrders rebuilds the tabs only when forced or when they no longer match the
 * orders. The selected tab is tracked in ViewModel.CurrentViewModel and SelectedIndex, and the
 * action-mode menu items act on that tab. OrderTypeFragmentsStateAdapter turns each FragmentInfo
 * into a fragment when the ViewPager needs the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Commands;
using MvvmCross.Droid.Support.V4;
using MvvmCross.IoC;
using Ixrono.App4Sales.Client.Core;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.App4Sales.Client.Droid.Handlers;
using Ixrono.App4Sales.Client.Models.Enums;
using Android.App;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(ConfigurationChanges =ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class OrderView : ViewBase<OrderView, OrderViewModel>
    {
        private static readonly Logger Log = new Logger(typeof(OrderView));

        private ViewPager _viewPager;
        private TextView _orderDateText;
        private ImageView _orderDateIcon;
        private ActionModeHandler<OrderLine> _actionModeHandler;
        /// <summary>
        /// Holds one entry per order whose order type has a name, in order-service order. Tab
        /// positions index this list, and the adapter holds the same list.
        /// </summary>
        private List<FragmentInfo> _fragments;

        public OrderView() : base(Resource.Layout.OrderView)
        {

        }
                
        /// <summary>
        /// Orientation and screen-size changes don't recreate the activity, so the layout is
        /// re-inflated here. RefreshScreen(true) must run afterwards, because the stored views
        /// belong to the old layout and the tabs need a fresh adapter.
        /// </summary>
        public override void OnConfigurationChanged(Configuration newConfig)
        {            
            SetContentView(Resource.Layout.OrderView);
            LoadMenu();
            base.OnConfigurationChanged(newConfig);
            RefreshScreen(true);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Created before RefreshScreen, because the adapter built in LoadingOrders receives
            // this handler and passes it to every fragment.
            _actionModeHandler = new ActionModeHandler<OrderLine>(this, OnActionItemClicked, OnActionModeFinished);
            ViewModel.ShowFilterPopUpFunction = ShowSortingPopUp;
            RefreshScreen(true);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
        }

        public override ActionMode StartActionMode(ActionMode.ICallback callback)
        {
            // Hides the toolbar whenever an action mode starts, before the base class starts it.
            Toolbar.Visibility = ViewStates.Gone;
            return base.StartActionMode(callback);
        }

        private void RefreshOrderDate()
        {
            // DateTime.MinValue is treated as no order date, so today's date is shown; the view
            // model value itself is left unchanged.
            _orderDateText.Text = ViewModel.OrderDate == DateTime.MinValue ? DateTime.Now.ToString("d") : ViewModel.OrderDate.ToString("d");
        }

        private void RefreshScreen(bool forceRedraw)
        {
            // Null only on the first call. Later calls detach the handlers from the previously
            // found views before looking the views up again, so no view carries two handlers.
            if (_orderDateText != null)
            {
                _orderDateText.Click -= ShowOrderDatePicker;
                _orderDateIcon.Click -= ShowOrderDatePicker;
            }
            _orderDateText = FindViewById<TextView>(Resource.Id.orderDateText);
            _orderDateText.Click += ShowOrderDatePicker;
            _orderDateIcon = FindViewById<ImageView>(Resource.Id.orderDateIcon);
            _orderDateIcon.Click += ShowOrderDatePicker;

            if (_viewPager != null)
            {
                _viewPager.PageSelected -= SelectTabPage;
            }

            _viewPager = FindViewById<ViewPager>(Resource.Id.tabSelectorPager);
            _viewPager.PageSelected += SelectTabPage;

            var tableLayoutParams = FindViewById<LinearLayout>(Resource.Id.layoutTable)?.LayoutParameters as LinearLayout.LayoutParams;
            var tabsLayoutParams = FindViewById<CoordinatorLayout>(Resource.Id.coorinatorLayoutTab)?.LayoutParameters as FrameLayout.LayoutParams;

            // Margins change only when both views are found with the expected layout-parameter
            // types.
            if (tableLayoutParams != null && tabsLayoutParams != null)
            {
                if (ViewModel.OrderSettings.OrderTotalsVisible == false)
                {
                    tableLayoutParams.TopMargin = 0;
                    tabsLayoutParams.BottomMargin = 0;
                }
                else
                {
                    // The table is pulled up under the tabs by 82 dp, and the tabs leave the same
                    // space at the bottom; each disabled row gives back 20 dp. With shipping costs
                    // off and VAT on, the margins end at -62 dp and 62 dp; with both off, at -42
                    // dp and 42 dp.
                    tableLayoutParams.TopMargin = this.DpToPx(-82);
                    tabsLayoutParams.BottomMargin = this.DpToPx(82);

                    if (ViewModel.OrderSettings.ShippingCostsEnabled == false)
                    {
                        tableLayoutParams.TopMargin += this.DpToPx(20);
                        tabsLayoutParams.BottomMargin -= this.DpToPx(20);
                    }
                    if (ViewModel.OrderSettings.VatEnabled == false)
                    {
                        tableLayoutParams.TopMargin += this.DpToPx(20);
                        tabsLayoutParams.BottomMargin -= this.DpToPx(20);
                    }

                }
            }

            // A refresh from the view model rebuilds the tabs only when they no longer match the
            // orders.
            ViewModel.RefreshCommand = new MvxCommand(() =>
            {
                LoadingOrders(false);
            });

            LoadingOrders(forceRedraw);
        }

        private void SelectTabPage(object sender, ViewPager.PageSelectedEventArgs e)
        {
            try
            {
                // ElementAt throws for a position outside the list; the exception is caught below
                // and the current selection stays as it was.
                var tabPageFragment = _fragments?.ElementAt(e.Position);

                if (tabPageFragment != null)
                {
                    // Keeps the view model on the tab the user moved to. SelectedIndex is used to
                    // reselect that tab after the pager is rebuilt.
                    ViewModel.CurrentViewModel = tabPageFragment.ViewModel as OrderTypeViewModel;
                    ViewModel.SelectedIndex = e.Position;
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void ShowOrderDatePicker(object sender, EventArgs e)
        {
            new DatePickerFragment(ViewModel.OrderDate, val =>
            {
                ViewModel.OrderDate = val.Date;
                RefreshOrderDate();
            }).Show(FragmentManager, DatePickerFragment.TAG);
        }

        private void LoadingOrders(bool forceRedraw)
        {
            if (_viewPager != null)
            {
                var model = ViewModel;

                // Without forcing, an unchanged set of order types returns at once and leaves the
                // fragments, adapter, tab selection and date display as they are.
                if (!forceRedraw && ValidateFragments())
                {
                    return;
                }

                _fragments = new List<FragmentInfo>();

                foreach (var order in ViewModel.OrderService.Orders.List)
                {
                    // Orders without an order type name get no tab, so tab positions can differ
                    // from positions in the order list.
                    if (string.IsNullOrEmpty(order?.OrderType?.Name))
                    {
                        Log.Info("The order/ordertype was null");
                        continue;
                    }

                    var fragment = new FragmentInfo{ Title = order.OrderType?.Name };
                    // The fragment type and the view model class follow the mobile-view setting,
                    // and each tab gets a new view model instance.
                    if (model.OrderSettings.UseMobileView)
                    {
                        fragment.FragmentType = typeof(OrderTypeMobileFragment);
                        fragment.ViewModel = new OrderTypeMobileViewModel();
                    }
                    else
                    {
                        fragment.FragmentType = typeof(OrderTypeFragment);
                        fragment.ViewModel = new OrderTypeViewModel();
                    }
                    _fragments.Add(fragment);
                }

                // A new adapter replaces the old one, so the pager drops its old pages and asks
                // the adapter for fresh fragments.
                _viewPager.Adapter = new OrderTypeFragmentsStateAdapter(this, SupportFragmentManager, _fragments, _actionModeHandler);
                if (_fragments?.Count > 0)
                {
                    var fragmentInfo = _fragments?.ElementAt(0);
                    model.CurrentViewModel = fragmentInfo.ViewModel as OrderTypeViewModel;
                }
            }

            var orderTypes = FindViewById<TabLayout>(Resource.Id.orderTypeTabs);
            orderTypes.SetupWithViewPager(_viewPager);

            // GetTabAt returns null for an index past the last tab; in that case no tab is
            // selected here.
            var tabToSelect = orderTypes.GetTabAt(ViewModel.SelectedIndex);

            if (tabToSelect != null && !tabToSelect.IsSelected)
                tabToSelect.Select();

            RefreshOrderDate();

            ViewModel.SortingService.Sort(ViewModel.OrderService.Orders.List, typeof(OrderViewModel));

        }

        private bool OnActionItemClicked(int menuItemId)
        {
            // Collects the Ids of the lines selected in action mode. Delete and edit act on the
            // current tab's view model, other menu ids do nothing, and every case returns false.
            List<Guid> selectedLinesIds = _actionModeHandler.SelectedItems.Select(x => x.Id).ToList();

            var currentModel = ViewModel.CurrentViewModel;
            switch (menuItemId)
            {
                case Resource.Id.delete:
                    currentModel.DeleteOrderLines(selectedLinesIds);
                    break;

                case Resource.Id.edit:
                    currentModel.EditOrderLines(selectedLinesIds);                    
                    break;
            }
            return false;
        }
        
        private void OnActionModeFinished()
        {
            ViewModel.CurrentViewModel.Update();
        }

        /// <summary>
        /// Returns true only when there is one fragment per order and each order's type name
        /// matches some fragment title. Only names are compared, so reordered orders still pass.
        /// </summary>
        private bool ValidateFragments()
        {
            var model = ViewModel;

            if (_fragments?.Count != model.OrderService.Orders.List.Count)
            { 
                return false;
            }

            foreach (var order in ViewModel.OrderService.Orders.List)
            {
                if (!_fragments.Any(x => x.Title == order.OrderType.Name))
                {
                    return false;
                }
            }

            return true;
        }

        public void ShowSortingPopUp()
        {
            ShowSortingPopup(ViewModel.SortChangedCommand, ViewModel.SortingOptions, this.DpToPx(100));
        }
    }

    public class OrderTypeFragmentsStateAdapter : FragmentStatePagerAdapter
    {
        /// <summary>
        /// This is the same list LoadingOrders built, so the FragmentInfo view models outlive any
        /// fragment the adapter creates.
        /// </summary>
        public IEnumerable<FragmentInfo> Fragments { get; private set; }
        public ActionModeHandler<OrderLine> ActionModeHandler { get; private set; }

        public OrderTypeFragmentsStateAdapter(Context context, Android.Support.V4.App.FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments, ActionModeHandler<OrderLine> actionModeHandler) : base(fragmentManager)
        {
            Fragments = fragments;
            ActionModeHandler = actionModeHandler;
        }

        protected OrderTypeFragmentsStateAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The pager calls this whenever a page must be created. Each call returns a new fragment
        /// bound to the stored view model for that position, so a recreated page keeps the same
        /// view model.
        /// </summary>
        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            var fragment = Fragments.ElementAt(position);

            var viewModel = fragment.ViewModel as OrderTypeViewModel;

            if (viewModel.SettingsService.OrderSettings.UseMobileView)
            {
                return new OrderTypeMobileFragment()
                {
                    ViewModel = fragment.ViewModel as OrderTypeMobileViewModel,
                    ActionModeHandler = this.ActionModeHandler
                };
            }
            else
            {
                return new OrderTypeFragment()
                {
                    ViewModel = viewModel,
                    ActionModeHandler = ActionModeHandler
                };
            }
        }

        public override int Count
        {
            get { return Fragments.Count(); }
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(Fragments.ElementAt(position).Title);
        }
            
    }
}
