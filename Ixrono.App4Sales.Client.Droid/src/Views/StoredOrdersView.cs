/*
 * Shows stored orders in four tabs: completed, incomplete, sent and deleted. Each tab is an
 * OrdersListFragment on one child view model of StoredOrdersViewModel. RefreshScreen builds a new
 * pager adapter, links the TabLayout to it and reselects the tab at SelectedIndex; it runs on
 * resume, after rotation and after sending all orders. Swiping stores the page index in
 * SelectedIndex, and ContextChanged renames a tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using MvvmCross.Droid.Support.V4;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Fragments;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class StoredOrdersView : ViewBase<StoredOrdersView, StoredOrdersViewModel>
    {
        public StoredOrdersView() : base(Resource.Layout.view_stored_orders)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The first tab is chosen only when the activity is created. Rotation does not
            // recreate the activity, so the index survives it.
            ViewModel.SelectedIndex = 0;

        }

        protected override void OnResume()
        {
            base.OnResume();
            RefreshScreen();
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            // Without recreation on rotation, the layout and menu are reloaded here, and
            // RefreshScreen rebuilds the pager on the new views.
            SetContentView(Resource.Layout.view_stored_orders);
            LoadMenu();
            base.OnConfigurationChanged(newConfig);
            RefreshScreen();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.menu_send)
            {
                ViewModel.SendAllOrders();
                RefreshScreen();
            }

            return base.OnOptionsItemSelected(item);
        }

        private void RefreshScreen()
        {
            var vm = ViewModel;
            List<FragmentInfo> fragments = null;

            // If the layout has no pager, no adapter is set and fragments stays null.
            var pager = FindViewById<ViewPager>(Resource.Id.savedOrdersContent);
            if (pager != null)
            {
                fragments = new List<FragmentInfo>
                    {
                        new FragmentInfo() { FragmentType = typeof(OrdersListFragment) , Title = vm.CompletedOrdersViewModel.Title, ViewModel = vm.CompletedOrdersViewModel },
                        new FragmentInfo() { FragmentType = typeof(OrdersListFragment) , Title = vm.IncompleteOrdersViewModel.Title, ViewModel = vm.IncompleteOrdersViewModel },
                        new FragmentInfo() { FragmentType = typeof(OrdersListFragment) , Title = vm.SentOrdersViewModel.Title, ViewModel = vm.SentOrdersViewModel },
                        new FragmentInfo() { FragmentType = typeof(OrdersListFragment) , Title = vm.DeletedOrdersViewModel.Title, ViewModel = vm.DeletedOrdersViewModel }
                    };

                pager.Adapter = new SavedOrdersFragmentsStateAdapter(this, SupportFragmentManager, fragments);
                pager.PageSelected += (sender, e) =>
                {
                    // Swiping to the third page, sent orders, stores 2 in SelectedIndex.
                    if (fragments?.ElementAt(e.Position) != null)
                    {
                        ViewModel.SelectedIndex = e.Position;
                    }
                };
            }


            var tab = FindViewById<TabLayout>(Resource.Id.savedOrdersTabs);
            // Tab captions come from the adapter's GetPageTitleFormatted.
            tab.SetupWithViewPager(pager);

            // The sender must be an OrdersListViewModel, whose Index picks the tab whose text
            // becomes its Title.
            vm.ContextChanged += (obj, e) =>
            {
                var index = (obj as OrdersListViewModel).Index;
                tab.GetTabAt(index).SetText((obj as A4SViewModelBase).Title);
            };


            // GetTabAt gives null for an index with no tab, and then nothing is selected.
            var selectedTab = tab.GetTabAt(ViewModel.SelectedIndex);
            selectedTab?.Select();
        }

    }

    /// <summary>
    /// Creates a new OrdersListFragment for each pager position from the FragmentInfo at that
    /// position, and supplies page titles.
    /// </summary>
    public class SavedOrdersFragmentsStateAdapter : FragmentStatePagerAdapter
    {
        public IEnumerable<FragmentInfo> Fragments { get; private set; }

        /// <summary>
        /// Pages are looked up by position in Fragments, so list order fixes page and tab order.
        /// </summary>
        public override int Count => Fragments.Count();

        protected SavedOrdersFragmentsStateAdapter(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SavedOrdersFragmentsStateAdapter(Context context, Android.Support.V4.App.FragmentManager fragmentManager, IEnumerable<FragmentInfo> fragments) : base(fragmentManager)
        {
            Fragments = fragments;
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            var fragment = Fragments.ElementAt(position);
            // The as cast leaves the fragment with a null view model if the entry holds another
            // type.
            return new OrdersListFragment
            {
                ViewModel = fragment.ViewModel as OrdersListViewModel
            };
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            // The title is wrapped in a Java string for the pager and tabs.
            return new Java.Lang.String(Fragments.ElementAt(position).Title);
        }

    }

}
