/*
 * Location tracking: Start takes an update interval in milliseconds, and updates arrive through
 * the assignable LocationUpdate callback rather than an event.
 */
using System;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface IGeoLocationPlugin
    {
        bool Started { get; }

        Action<GeoLocation> LocationUpdate { get; set; }

        void Start(int updateTimeMs);

        void Stop();

        GeoLocation GetLastKnownLocation();

        void GetSingleLocationUpdate();
    }
}
