using System.Globalization;
using Android.App;
using Android.Content;
using MvvmCross.ViewModels;

namespace Ixrono.MvvmcrossEx.Plugins.Droid
{
    /// <summary>
    /// Hands a destination to the device's navigation app.
    /// </summary>
    public class NavigationPlugin : INavigationPlugin
    {
        public bool OpenNavigationApp<TViewModel>(double longitude, double latitude, string destinationName) where TViewModel : MvxViewModel
        {
            var uri = string.Format(CultureInfo.InvariantCulture, "google.navigation:q={0},{1}({2})", latitude, longitude, destinationName);
            Application.Context.StartActivity(new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(uri)));
            return true;
        }

        /// <summary>
        /// The app posts no notifications, so there is none to remove.
        /// </summary>
        public void RemoveNotification()
        {
        }
    }
}
