/*
 * Carries one flag, Expired, which reads false when it is not set.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class LicenseCheckResponse
    {
        public bool Expired { get; set; }
    }
}
