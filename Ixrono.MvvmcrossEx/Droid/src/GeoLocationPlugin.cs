/*
 * Reads the device position from Android's location manager, either once on request or repeatedly
 * on a timer between Start and Stop. Each read takes the GPS provider's last known fix and passes
 * it to LocationUpdate only when a fix exists.
 */
using System;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    /// <summary>
    /// The device's position from its location manager, once or every interval while started.
    /// </summary>
    public class GeoLocationPlugin : IGeoLocationPlugin
    {
        private Timer _timer;

        public bool Started => _timer != null;

        public Action<GeoLocation> LocationUpdate { get; set; }

        public void Start(int updateTimeMs)
        {
            // Stopping first keeps at most one timer alive, so calling Start again only changes
            // the interval.
            Stop();
            // A due time of 0 makes the first read happen at once and then every updateTimeMs on a
            // thread-pool thread, so LocationUpdate handlers do not run on the UI thread.
            _timer = new Timer(_ => GetSingleLocationUpdate(), null, 0, updateTimeMs);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public GeoLocation GetLastKnownLocation()
        {
            var manager = (LocationManager)Application.Context.GetSystemService(Context.LocationService);
            // Only the cached GPS fix is read and no new fix is requested, so the result may be
            // old, or null when there is none.
            var location = manager.GetLastKnownLocation(LocationManager.GpsProvider);
            return location == null ? null : new GeoLocation(location.Latitude, location.Longitude);
        }

        public void GetSingleLocationUpdate()
        {
            var location = GetLastKnownLocation();
            if (location != null)
            {
                LocationUpdate?.Invoke(location);
            }
        }
    }
}
