namespace Ixrono.MvvmcrossEx.Models
{
    /// <summary>
    /// A point on the earth in degrees.
    /// </summary>
    public class GeoLocation
    {
        public GeoLocation()
        {
        }

        public GeoLocation(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
