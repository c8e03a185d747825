/*
 * Activity with the full transparent theme that shows the administration edit layout, setting its
 * content once the base OnCreate has run.
 */
using Android.App;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(Theme = "@style/Theme.TransparentFull")]
    public class EditAdministrationView : ViewBase<EditAdministrationView, EditAdministrationViewModel, Administration, bool>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.Setting_EditAdministration);
        }
    }
}
