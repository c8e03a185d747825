/*
 * Android activity with a transparent theme. It shows the LoadDataFromServerView layout for a
 * LoadDataFromServerViewModel and sets that content only after the base OnCreate has run.
 */
using Android.App;
using Android.OS;
using MvvmCross.Platforms.Android.Views;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.Transparent")]
    public class LoadDataFromServerView : ViewBase<LoadDataFromServerView, LoadDataFromServerViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.LoadDataFromServerView);
        }
    }
}
