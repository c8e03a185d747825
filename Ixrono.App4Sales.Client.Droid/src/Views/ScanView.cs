/*
 * Barcode screen that binds five of its properties to ScanViewModel when created. Orientation and
 * screen-size changes are declared as handled by the activity, so it is not recreated on rotation.
 * Instead it reloads its own layout and menu and re-raises every view-model property.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ScanView : ItemView<ScanView, ScanViewModel, object>
    {
        private string _localBarcode;
        /// <summary>
        /// Target of the vm.Barcode binding. Each new barcode moves focus to the barcode edit box
        /// if the current layout has one.
        /// </summary>
        public string LocalBarCode
        {
            get
            {
                return _localBarcode;
            }
            set
            {
                _localBarcode = value;
                FindViewById(Resource.Id.editTextBarcode)?.RequestFocus();
            }
        }

        public ScanView() : base(Resource.Layout.view_scan_barcode)
        {

        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var set = this.CreateBindingSet<ScanView, ScanViewModel>();
            set.Bind(this).For(v => v.FreeFields).To(vm => vm.FreeFields);
            set.Bind(this).For(v => v.StockInformation).To(vm => vm.StockInformation);
            set.Bind(this).For(v => v.DeliveryDates).To(vm => vm.DeliveryDates);
            set.Bind(this).For(v => v.LocalBarCode).To(vm => vm.Barcode);
            set.Bind(this).For(v => v.ThumbnailUrls).To(vm => vm.Thumbnails);
            // None of the bindings above take effect until Apply runs.
            set.Apply();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            // The new layout replaces every view. The menu is therefore loaded again, and
            // RaiseAllPropertiesChanged makes each binding push its current value again.
            SetContentView(Resource.Layout.view_scan_barcode);
            LoadMenu();
            ViewModel.RaiseAllPropertiesChanged();
            base.OnConfigurationChanged(newConfig);
        }
    }
}
