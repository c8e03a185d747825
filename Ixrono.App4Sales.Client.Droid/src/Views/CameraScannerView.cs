/*
 * Runs a live barcode scanner in the top part of the screen, with a tabbed pager below it for the
 * scanned item's details and stock. OnCreate first checks for a camera, then wires the views,
 * pager, tabs and bindings. It creates the preview only once the camera permission is granted.
 * LoadScannerFragment creates the preview, starts scanning and sizes the layout through
 * OnWindowFocusChanged, which does nothing until a preview exists. Each decoded barcode goes
 * through ScanResult, which drops repeats within a second and passes the rest to the view model's
 * Barcode, so the view model reacts to new scans.
 */
using System;
using Android;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Adapters;
using Ixrono.App4Sales.Client.Droid.Controls;
using Ixrono.App4Sales.Client.Droid.Extensions;
using Ixrono.App4Sales.Client.Droid.Fragments;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Plugins;
using ZXing.Mobile;
using static Android.Views.ViewGroup;

namespace Ixrono.App4Sales.Client.Droid.Views
{
    [Activity(ScreenOrientation = ScreenOrientation.Portrait)]
    public class CameraScannerView : ItemView<CameraScannerView, CameraScannerViewModel, object>
    {
        private ViewPager _viewPager;
        private CameraPreviewView _scanner;
        private BarcodeOverlayView _overlay;
        private LinearLayout _itemDetails;
        private LinearLayout _noItemActive;
        private RelativeLayout _previewLayout;
        private ImageButton _flashButton;

        private System.Diagnostics.Stopwatch _stopwatch = System.Diagnostics.Stopwatch.StartNew();

        public CameraScannerView() : base(Resource.Layout.CameraScanner)
        {

        }

        /// <summary>
        /// Reads and sets the pager page, animating the move; the binding below keeps it tied to
        /// the view model's SelectedIndex.
        /// </summary>
        public int SelectedTabIndex
        {
            get => _viewPager.CurrentItem;
            set => _viewPager.SetCurrentItem(value, true);
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Without a camera the view model is told and creation stops before any view is looked
            // up, so every field stays null; OnWindowFocusChanged then returns early because no
            // preview exists.
            if (!Mvx.IoCProvider.Resolve<IDeviceInfoPlugin>().HasCamera)
            {
                ViewModel.NoCameraAvailable();
                return;
            }
            _previewLayout = FindViewById<RelativeLayout>(Resource.Id.layout_cameraView);
            _overlay = FindViewById<BarcodeOverlayView>(Resource.Id.overlay);
            _itemDetails = FindViewById<LinearLayout>(Resource.Id.item_details_container);
            _noItemActive = FindViewById<LinearLayout>(Resource.Id.no_item_active);
            _flashButton = FindViewById<ImageButton>(Resource.Id.toggleFlash);
            _viewPager = FindViewById<ViewPager>(Resource.Id.viewPager);

            if (_viewPager != null)
            {
                // The order of this list sets the tab indexes: item details is page 0 and stock is
                // page 1, which is what SelectedTabIndex and the view model's SelectedIndex refer
                // to.
                var fragmentInfoList = new List<FragmentInfo>
                {
                    new FragmentInfo
                    {
                        FragmentType = typeof(ItemDetailsScanFragment),
                        Title = "ShowItemDetails".Translate(),
                        ViewModel = ViewModel.ItemDetailsViewModel
                    },
                     new FragmentInfo
                    {
                         FragmentType = typeof(ItemStockFragment),
                         Title = "StockSettings".Translate(),
                         ViewModel = ViewModel.ItemStockViewModel
                    }
                };

                _viewPager.Adapter = new CameraScanStateAdapter(this, SupportFragmentManager, fragmentInfoList);
            }

            var tabs = FindViewById<TabLayout>(Resource.Id.tabs);
            tabs.SetupWithViewPager(_viewPager);

            var set = this.CreateBindingSet<CameraScannerView, CameraScannerViewModel>();
            // This binding is applied at once; the four bindings that follow only take effect at
            // the Apply call after them.
            set.Bind(this).For(v => v.SelectedTabIndex).To(vm => vm.SelectedIndex).Apply();

            set.Bind(this).For(view => view.FreeFields).To(vm => vm.FreeFields);

            set.Bind(this).For(view => view.StockInformation).To(vm => vm.StockInformation);

            set.Bind(this).For(view => view.DeliveryDates).To(vm => vm.DeliveryDates);

            set.Bind(this).For(view => view.ThumbnailUrls).To(vm => vm.Thumbnails);

            set.Apply();

            _flashButton.Click += ((sender, e) => ToggleFlash());

            // With the permission already granted the preview starts now; otherwise the camera
            // permission is requested and no preview is created here.
            if (ContextCompat.CheckSelfPermission(this, Manifest.Permission.Camera) == (int)Permission.Granted)
            {
                LoadScannerFragment();
            }
            else
            {
                GrantPermissions(new[] { Manifest.Permission.Camera }, 12);
            }


        }

        /// <summary>
        /// Removes and disposes any existing preview before making a new one, so only one preview
        /// is ever attached. Index 0 places it first among the layout's children, under the overlay
        /// and other views added by the layout.
        /// </summary>
        private void LoadScannerFragment()
        {
            if (_scanner != null)
            {
                _previewLayout.RemoveView(_scanner);
                _scanner.Dispose();
                _scanner = null;
            }

            _scanner = new CameraPreviewView(this);
            _previewLayout.AddView(_scanner, 0);
            // The torch icon follows the new preview's torch state rather than the previous one's.
            _flashButton?.SetImageResource(_scanner.IsTorchOn ? Resource.Drawable.torch_on : Resource.Drawable.torch);
            StartScanning(ScanResult);
            // Called directly so the overlay and panel heights are set as soon as the preview
            // exists, without waiting for a focus change.
            OnWindowFocusChanged(true);
        }


        protected override void OnResume()
        {
            base.OnResume();
        }
        /// <summary>
        /// Splits the screen by integer arithmetic: the scan area is 40 percent of the height,
        /// taken as height / 100 * 40. For a 1920 px screen that gives 19 * 40 = 760 px. The
        /// overlay then gets 760 px minus 20 dp, each details panel gets 1920 - 760 px minus 50 dp,
        /// and the preview is made full height.
        /// </summary>
        public override void OnWindowFocusChanged(bool hasFocus)
        {
            if (_scanner == null)
                return;


            var heightPx = this.GetScreenHeight() / 100 * 40;

            var screenHeight = this.GetScreenHeight();
            if (_overlay != null)
            {
                var overlayLayoutParams = (RelativeLayout.LayoutParams)_overlay.LayoutParameters;
                overlayLayoutParams.Height = heightPx - this.DpToPx(20);
                _overlay.LayoutParameters = overlayLayoutParams;
            }

            if (_itemDetails != null)
            {
                var detailsLayoutParams = (RelativeLayout.LayoutParams)_itemDetails.LayoutParameters;
                detailsLayoutParams.Height = screenHeight - heightPx - this.DpToPx(50);
                _itemDetails.LayoutParameters = detailsLayoutParams;
            }

            if (_noItemActive != null)
            {
                var detailsLayoutParams = (RelativeLayout.LayoutParams)_noItemActive.LayoutParameters;
                detailsLayoutParams.Height = screenHeight - heightPx - this.DpToPx(50);
                _noItemActive.LayoutParameters = detailsLayoutParams;
            }

            if (_previewLayout != null)
            {
                var previewLayoutParams = _previewLayout.LayoutParameters as RelativeLayout.LayoutParams;
                previewLayoutParams.Height = screenHeight;

                // The negative top margin of half the remaining height (1160 px minus 20 dp,
                // halved, for a 1920 px screen) pulls the full-height preview upward so its middle
                // lines up with the overlay strip.
                previewLayoutParams.SetMargins(0, -((screenHeight - heightPx - this.DpToPx(20)) / 2), 0, 0);
                _previewLayout.LayoutParameters = previewLayoutParams;
            }
        }

        public void StartScanning(Action<ZXing.Result> scanResultHandler,MobileBarcodeScanningOptions options = null)
        {
            _scanner?.ToggleTorch();
            _scanner?.StartScanning(scanResultHandler, options);
        }

        public void StopScanning()
        {
            _scanner?.StopScanning();
        }

        protected override void ToggleFlash()
        {
            _scanner?.ToggleTorch();
            // Comparing with true makes a missing preview show the torch-off icon.
            _flashButton?.SetImageResource(_scanner?.IsTorchOn == true ? Resource.Drawable.torch_on : Resource.Drawable.torch);
        }

        /// <summary>
        /// Debounces repeats: the same text as the current Barcode within one second of the last
        /// accepted scan is ignored. A different text, or the same one after a second, is accepted
        /// and restarts the timer. For example, the same code at 0.4 s is dropped and at 1.2 s is
        /// passed on.
        /// </summary>
        private void ScanResult(ZXing.Result obj)
        {
            if (obj.Text == ViewModel.Barcode && _stopwatch.Elapsed.TotalSeconds < 1)
            {
                return;
            }

            _stopwatch.Restart();

            ViewModel.Barcode = obj.Text;
        }
    }
}
