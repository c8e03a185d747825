/*
 * Shows nearby customers on a Mapsui map for a GeoLocation request. Location permissions are
 * checked on create and again on restart. Once location info is loaded, the map gets marker-tap
 * and click handlers along with the view model's map, and tapping a marker opens that customer's
 * information.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;
using Mapsui.Styles;
using Mapsui.UI;
using Mapsui.UI.Android;
using MvvmCross.Commands;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Android.Locations;
using Color = Mapsui.Styles.Color;
using Point = Mapsui.Geometries.Point;
using Android;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Ixrono.App4Sales.Client.Droid.Controls;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity]
    public class NearbyCustomersView : ViewBase<NearbyCustomersView, NearbyCustomersViewModel, GeoLocation, bool>
    {
        private MapControl _mapControl;

        public NearbyCustomersView() : base(Resource.Layout.view_nearby_customers) { }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _mapControl = FindViewById<MapControl>(Resource.Id.map);
            ValidateLocationPermissions();
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            ValidateLocationPermissions();
        }

        private void ClickedOnMarker(object sender, MapInfoEventArgs args)
        {
            // Taps that hit no feature are ignored; a marker's Code attribute identifies the
            // customer.
            if (args.MapInfo.Feature != null)
                ViewModel.DisplayCustomerInformation(args.MapInfo.Feature["Code"].ToString());
        }

        protected override void LoadLocationInfo()
        {
            ViewModel.LoadLocationInfo(location =>
            {
                // These handlers are subscribed inside the callback, so each run of the callback
                // adds another pair.
                _mapControl.Info += ClickedOnMarker;
                _mapControl.Click += (sender, e) =>
                {
                    ViewModel.CloseExtraInfo();
                };

                ViewModel.LoadLocations(location);

                // The current map is kept when the view model produced none.
                if (ViewModel.LocationsMap != null)
                {
                    _mapControl.Map = ViewModel.LocationsMap;
                }
            });
        }
    }
}
