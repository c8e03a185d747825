/*
 * Starts the app as the launcher activity, showing a splash while MvvmCross setup runs, and binds
 * the user dialogs library to this activity on resume.
 */
using Acr.UserDialogs;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;

using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Droid
{
    /// <summary>
    /// NoHistory keeps the splash off the back stack once the next screen opens.
    /// </summary>
    [Activity(
        MainLauncher = true,
        Theme = "@style/Theme.Splash",
        NoHistory = true)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        /// <summary>
        /// Splashs the screen.
        /// </summary>
        public SplashScreen()
            : base(0)
        {
        }

        /// <summary>
        /// Raises the resume event.
        /// </summary>
        protected override void OnResume()
        {
            // Initialising with this activity precedes base.OnResume, which serves dialogs
            // resolved from the instance registered in Setup.
            UserDialogs.Init(this);
            base.OnResume();
        }
    }
}
