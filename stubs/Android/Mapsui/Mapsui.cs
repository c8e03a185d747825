// Stand-in for Mapsui 2 (not served here): a map of layers and features in spherical-mercator coordinates. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Providers;

namespace Mapsui.Geometries
{
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public class BoundingBox
    {
        public BoundingBox(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        public double MinX { get; }
        public double MinY { get; }
        public double MaxX { get; }
        public double MaxY { get; }
        public Point Centroid => new Point((MinX + MaxX) / 2, (MinY + MaxY) / 2);
    }
}

namespace Mapsui.Projection
{
    public static class SphericalMercator
    {
        private const double Radius = 6378137;

        public static Point FromLonLat(double lon, double lat) =>
            new Point(Radius * lon * Math.PI / 180, Radius * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360)));
    }
}

namespace Mapsui.Providers
{
    public interface IFeature
    {
        IGeometry Geometry { get; set; }
        object this[string key] { get; set; }
        IEnumerable<string> Fields { get; }
    }

    public interface IGeometry
    {
    }

    public class Feature : IFeature
    {
        private readonly Dictionary<string, object> _fields = new Dictionary<string, object>();

        public IGeometry Geometry { get; set; }

        public object this[string key]
        {
            get => _fields.TryGetValue(key, out var value) ? value : null;
            set => _fields[key] = value;
        }

        public IEnumerable<string> Fields => _fields.Keys;
    }

    /// <summary>A point geometry of a feature.</summary>
    public class PointGeometry : IGeometry
    {
        public PointGeometry(Point point)
        {
            Point = point;
        }

        public Point Point { get; }
    }

    public class MemoryProvider
    {
        public MemoryProvider(IEnumerable<IFeature> features)
        {
            Features = features.ToList();
        }

        public List<IFeature> Features { get; }
    }
}

namespace Mapsui.Layers
{
    public interface ILayer
    {
        string Name { get; set; }
    }

    public class Layer : ILayer
    {
        public Layer(string name = null)
        {
            Name = name;
        }

        public string Name { get; set; }
    }

    public class MemoryLayer : Layer
    {
        public MemoryLayer(string name = null) : base(name)
        {
        }

        public MemoryProvider DataSource { get; set; }

        /// <summary>The box around the layer's points, or null when it has none.</summary>
        public BoundingBox Envelope
        {
            get
            {
                var points = DataSource?.Features.Select(f => f.Geometry).OfType<PointGeometry>().Select(g => g.Point).ToList();
                return points?.Count > 0
                    ? new BoundingBox(points.Min(p => p.X), points.Min(p => p.Y), points.Max(p => p.X), points.Max(p => p.Y))
                    : null;
            }
        }
    }
}

namespace Mapsui
{
    public interface INavigator
    {
        void NavigateTo(Point center, double resolution, long duration = 0);
    }

    public class LayerCollection : List<ILayer>
    {
    }

    public class Map
    {
        public LayerCollection Layers { get; } = new LayerCollection();

        /// <summary>Called with the map's navigator when the map is shown.</summary>
        public Action<INavigator> Home { get; set; }

        /// <summary>Metres per pixel of the web-mercator zoom levels 0 to 19.</summary>
        public IReadOnlyList<double> Resolutions { get; } = Enumerable.Range(0, 20).Select(z => 156543.03392804097 / Math.Pow(2, z)).ToList();
    }
}

namespace Mapsui.UI
{
    public interface IMapControl
    {
        Map Map { get; set; }
        INavigator Navigator { get; }
    }

    public class MapInfo
    {
        public IFeature Feature { get; set; }
    }

    public class MapInfoEventArgs : EventArgs
    {
        public MapInfo MapInfo { get; set; }
    }
}
