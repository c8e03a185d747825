/*
 * Opens a navigation app toward a coordinate pair, constrained by an MvxViewModel type argument,
 * and removes a notification.
 */
using MvvmCross.ViewModels;

namespace Ixrono.MvvmcrossEx.Plugins
{
    public interface INavigationPlugin
    {
        /// <summary>
        /// Longitude comes before latitude in this signature.
        /// </summary>
        bool OpenNavigationApp<TViewModel>(double longitude, double latitude, string destinationName) where TViewModel : MvxViewModel;

        void RemoveNotification();
    }
}
