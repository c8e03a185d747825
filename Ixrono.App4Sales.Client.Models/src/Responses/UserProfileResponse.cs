/*
 * A UserProfile plus four strings named AdditionalImage, Footer, Logo and NoImageAvailable.
 */
namespace Ixrono.App4Sales.Client.Models.Responses
{
    public class UserProfileResponse
    {
        public UserProfile UserProfile { get; set; }
        public string AdditionalImage { get; set; }
        public string Footer { get; set; }
        public string Logo { get; set; }
        public string NoImageAvailable { get; set; }
    }
}
