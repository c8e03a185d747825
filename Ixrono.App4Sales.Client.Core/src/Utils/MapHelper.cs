using System;
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Models;
using Mapsui;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Providers;

namespace Ixrono.App4Sales.Client.Core.Utils
{
    /// <summary>
    /// Maps of customer locations: a tile layer, and memory layers of points in spherical mercator.
    /// </summary>
    public static class MapHelper
    {
        private const double EarthRadiusKm = 6371;

        public static Map CreateMap()
        {
            var map = new Map();
            map.Layers.Add(IxronoTileLayer.CreateTileLayer());
            return map;
        }

        /// <summary>
        /// One marker that stands for no customer: its Code is "-1", as the map taps read it.
        /// </summary>
        public static MemoryLayer CreateLocation(string name, double longitude, double latitude)
        {
            var feature = new Feature { Geometry = new PointGeometry(SphericalMercator.FromLonLat(longitude, latitude)) };
            feature["Code"] = "-1";
            feature["Label"] = name;
            return new MemoryLayer(name) { DataSource = new MemoryProvider(new[] { feature }) };
        }

        public static MemoryLayer CreateLocations(List<Feature> features)
        {
            return new MemoryLayer("Customers") { DataSource = new MemoryProvider(features) };
        }

        /// <summary>
        /// A feature for each customer with both coordinates, carrying the customer's Code.
        /// </summary>
        public static List<Feature> GetFeatures(List<CustomerLite> customers)
        {
            return customers
                .Where(x => x.Latitude != null && x.Longitude != null)
                .Select(x =>
                {
                    var feature = new Feature { Geometry = new PointGeometry(SphericalMercator.FromLonLat(x.Longitude.Value, x.Latitude.Value)) };
                    feature["Code"] = x.Code;
                    feature["Label"] = x.Name;
                    return feature;
                })
                .ToList();
        }

        /// <summary>
        /// The great-circle distance in kilometres.
        /// </summary>
        public static double GetDistanceTo(float latitude, float longitude, double otherLatitude, double otherLongitude)
        {
            double Radians(double degrees) => degrees * Math.PI / 180;
            var dLat = Radians(otherLatitude - latitude);
            var dLon = Radians(otherLongitude - longitude);
            var a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                    Math.Cos(Radians(latitude)) * Math.Cos(Radians(otherLatitude)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return EarthRadiusKm * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }
}
