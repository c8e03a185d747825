/*
 * Settings screen that hosts four settings pages in a ViewPager, with a TabLayout strip above
 * them. Each page pairs a fragment type with a translated title and one of the child view models
 * exposed by SettingsViewModel. The visible page is exposed through SelectedTabIndex, which is
 * bound to the view model's SelectedIndex so the view model can choose the tab.
 */
using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Support.Design.Widget;
using Android.Support.V4.View;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    /// <summary>
    /// Rotation and screen-size changes are handled by the running activity instead of recreating
    /// it, so the pager and its fragments stay in place across them.
    /// </summary>
    [Activity(ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class SettingsView : ViewBase<SettingsView, SettingsViewModel>
    {
        private ViewPager _viewPager;

        /// <summary>
        /// Hands the layout id to the base constructor rather than calling SetContentView in
        /// OnCreate, as the order views do.
        /// </summary>
        public SettingsView() : base(Resource.Layout.SettingsView)
        {
        }

        /// <summary>
        /// Reads or moves the pager's current page. Setting it scrolls with animation; for example,
        /// 3 selects the General page.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _viewPager.CurrentItem;
            set => _viewPager.SetCurrentItem(value, smoothScroll: true);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _viewPager = FindViewById<ViewPager>(Resource.Id.settings_pager);

            if (_viewPager != null)
            {
                var vm = ViewModel;

                // Page order fixes the tab indices: 0 is Connection, 1 Catalog, 2 Order and 3
                // General.
                var fragments = new List<FragmentInfo>()
                {
                    new FragmentInfo()
                    {
                        FragmentType = typeof(ConnectionSettingsFragment),
                        Title = "Connection".Translate(),
                        ViewModel = vm.ConnectionSettingsViewModel
                    },
                    new FragmentInfo()
                    {
                        FragmentType = typeof(CatalogSettingsFragment),
                        Title = "Catalog".Translate(),
                        ViewModel = vm.CatalogSettingsViewModel
                    },
                    new FragmentInfo()
                    {
                        FragmentType = typeof(OrderSettingsFragment),
                        Title = "Order".Translate(),
                        ViewModel = vm.OrderSettingsViewModel
                    },
                    new FragmentInfo()
                    {
                        FragmentType = typeof(GeneralSettingsFragment),
                        Title = "General".Translate(),
                        ViewModel = vm.GeneralSettingsViewModel
                    }
                };

                var pagerAdapter = new SettingsStateAdapter(this, SupportFragmentManager, fragments);
                _viewPager.Adapter = pagerAdapter;
            }

            var tabs = FindViewById<TabLayout>(Resource.Id.settingsTab);
            tabs.SetupWithViewPager(_viewPager);

            BindingSet.Bind(this).For(v => v.SelectedTabIndex).To(vm => vm.SelectedIndex).Apply();
        }
    }
}
