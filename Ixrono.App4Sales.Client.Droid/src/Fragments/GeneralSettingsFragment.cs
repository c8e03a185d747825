/*
 * Shows general settings by binding-inflating frag_settings_general against
 * GeneralSettingsViewModel. The binding context is ensured first, and the null root returns the
 * view unattached.
 */
using Android.OS;
using Android.Views;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Fragments
{
    public class GeneralSettingsFragment : MvxFragment<GeneralSettingsViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.EnsureBindingContextIsSet();

            return this.BindingInflate(Resource.Layout.frag_settings_general, null);
        }
    }
}
