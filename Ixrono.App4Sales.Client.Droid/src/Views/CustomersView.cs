/*
 * Android activity that shows a customer list with row dividers and, when the layout contains one,
 * a map of customer locations. The view model's LocationsMap is bound onto the map control through
 * the LocationsMap property. Marker info events are routed to the view model's ClickMarker, and
 * the device location reported by the view model is stored back on it.
 */
using Android.App;
using Android.Support.V7.Widget;
using Mapsui;
using Mapsui.Styles;
using Mapsui.UI;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Controls.CustomerDetails;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Point = Mapsui.Geometries.Point;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class CustomersView : ViewBase<CustomersView, CustomersViewModel>
    {
        private CustomerLocationMap _mapControl;

        public Mapsui.Map LocationsMap
        {
            get => _mapControl?.Map;
            set
            {
                // A null map from the binding is ignored, so the control keeps its current map,
                // and values set before OnCreate finds the control are dropped.
                if (_mapControl != null && value != null)
                {
                    _mapControl.Map = value;
                }
            }
        }

        public CustomersView() : base(Resource.Layout.customers_view)
        {

        }

        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            FindViewById<MvxRecyclerView>(Resource.Id.list)?.AddItemDecoration(new RecyclerViewDivider(this));

            _mapControl = FindViewById<CustomerLocationMap>(Resource.Id.map);
            // Map binding, marker wiring and the permission check run only when the layout has the
            // map control; otherwise the list works alone.
            if (_mapControl != null)
            {
                BindingSet.Bind(this).For(view => view.LocationsMap).To(vm => vm.LocationsMap);
                _mapControl.Info += ViewModel.ClickMarker;

                ValidateLocationPermissions();
            }
        }

        protected override void LoadLocationInfo()
        {
            // The callback hands the reported location back to the view model's DeviceLocation.
            ViewModel.LoadLocationInfo((location) =>
            {
                ViewModel.DeviceLocation = location;
            });
        }
    }
}
