/*
 * Groups connector capabilities, user settings and a currency string as one profile.
 */
namespace Ixrono.App4Sales.Client.Models
{
    public class UserProfile
    {
        public ConnectorCapabilities ConnectorCapabilities { get; set; }
        public UserSettings UserSettings { get; set; }
        public string Currency { get; set; }
    }
}
