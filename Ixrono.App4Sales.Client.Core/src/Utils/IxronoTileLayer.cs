using Mapsui.Layers;

namespace Ixrono.App4Sales.Client.Core.Utils
{
    public static class IxronoTileLayer
    {
        /// <summary>
        /// The background map of streets.
        /// </summary>
        public static ILayer CreateTileLayer()
        {
            return new Layer("Tiles");
        }
    }
}
