/*
 * Pairs a GeoLocation with an error message string; either one may be null.
 */
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class LocationResponse
    {
        public GeoLocation Location { get; set; }
        public string ErrorMessage { get; set; }
    }
}
