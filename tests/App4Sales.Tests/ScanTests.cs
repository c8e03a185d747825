/*
 * Drives the scan screen through the app's own views. OpenScan must come first in every test: it
 * seeds and launches the app against the shared server fixture, switches the scanning order
 * settings on the activity thread, reloads the menu so the scan entry appears, and opens that
 * entry. Each test then types barcodes or hands one to the camera preview. It checks the item
 * panel, the order lines read from IOrderService and the toasts shown through Acr.UserDialogs.
 */
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>Scanning barcodes with the keyboard or a hardware scanner, and with the device's camera.</summary>
    [Collection("Server")]
    public class ScanTests
    {
        /// <summary>
        /// Shared fixture of the "Server" collection; OpenScan seeds a data folder from it on every
        /// launch.
        /// </summary>
        private readonly ServerFixture _server;

        public ScanTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Resolved from the MvvmCross container on every access instead of being kept in a field.
        /// </summary>
        private static IOrderService Orders => Mvx.IoCProvider.Resolve<IOrderService>();

        /// <summary>Opens Scan from the side menu, with the scanning settings given.</summary>
        private TView OpenScan<TView>(bool camera, bool continuous = false, bool retour = false) where TView : Activity
        {
            Launch(Seeded(_server));
            var main = Screen<MainView>();
            ActivityThread.Do(() =>
            {
                // The four scanning flags are set together on the activity thread, before the scan
                // view that reads them is opened.
                var settings = Mvx.IoCProvider.Resolve<ISettingsService>().OrderSettings;
                (settings.AddScanButtonToMenu, settings.UseCameraScanner, settings.ContinuousScanning, settings.RetourScanning) = (true, camera, continuous, retour);
                // The task from LoadMenu is discarded; the menu count below tells when the reload
                // has finished.
                _ = main.ViewModel.LoadMenu();
            });
            // The lambda returns null until the menu holds ten entries, the count that includes
            // the scan entry.
            Until(() => main.ViewModel.Menu.Count() == 10 ? "scan entry" : null);
            // Position 6 of the navigation list is the scan entry once the menu has been reloaded.
            Item("lstNavigation", 6);
            return Screen<TView>();
        }

        /// <summary>
        /// Types the code and presses search, the way a keyboard or hardware scanner enters it.
        /// </summary>
        private static void Scan(string barcode)
        {
            Type("editTextBarcode", barcode);
            Tap("searchButton");
        }

        [Fact]
        public void AScannedBarcodeShowsItsItemAndAddWritesTheLine()
        {
            OpenScan<ScanView>(camera: false);

            Scan("8712345678906");
            // Waits for a non-empty item code, then reads the quantity field, which shows 1.0 for
            // a fresh scan.
            Assert.Equal(("A100", "1.0"), (Until(() => Text("itemCode") is { Length: > 0 } t ? t : null), Text("quantityField")));
            Assert.Equal(new[] { "Available Stock", "15" }, Until(() => Texts("lyout_Stock") is { Length: > 0 } s ? s : null));
            // One press of plus takes the quantity from 1 to 2, which the add then writes as the
            // line's quantity.
            Tap("plus");
            Tap("addButton");

            Assert.Equal(2m, Until(() => Orders.GetOrderLine("A100"))?.Quantity);
            Assert.Equal("2", Text("orderlinesCountLabel"));
            // After the add, the item panel (the parent of itemCode) must no longer be visible.
            Assert.Null(OnMainThread(() => ActivityThread.FindView("itemCode").Parent is Android.Views.View panel && panel.Visibility == Android.Views.ViewStates.Visible ? "shown" : null));
        }

        [Fact]
        public void OnlyACodeSearchValueOrEanThatMatchesExactlyFindsAnItem()
        {
            OpenScan<ScanView>(camera: false);

            // Lowercase b200 still finds B200, so the code match ignores case.
            Scan("b200");
            Assert.Equal("B200", Until(() => Text("itemCode") is { Length: > 0 } t ? t : null));
            // B20 is only a prefix of B200 and is reported as not found, with the scanned text in
            // the message.
            Scan("B20");
            Assert.Equal("BarcodeNotFound".Translate("B20"), Until(() => Text("barcodeNotFound") is { Length: > 0 } t ? t : null));
            // An empty scan leaves the previous not-found message as it was.
            Scan("");
            Assert.Equal("BarcodeNotFound".Translate("B20"), Text("barcodeNotFound"));
        }

        [Fact]
        public void ContinuousScanningWritesEachScanAtOnceAndToastsThePreviousLine()
        {
            OpenScan<ScanView>(camera: false, continuous: true);

            // In continuous mode a scan writes its line at once, with no add button.
            Scan("A100");
            Until(() => Orders.GetOrderLine("A100"));
            Scan("A100");
            // The lambda waits for quantity exactly 2, not just for the line, because the line
            // already exists after the first scan.
            Assert.Equal(2m, Until(() => Orders.GetOrderLine("A100")?.Quantity == 2 ? Orders.GetOrderLine("A100") : null).Quantity);
            Scan("B200");
            // One scan of B200 adds 6, the same step the return test takes off.
            Assert.Equal(6m, Until(() => Orders.GetOrderLine("B200"))?.Quantity);
            // Scanning the next code toasts the line just finished, here A100 at quantity 2.
            Assert.Contains("2x A100", OnMainThread(() => UserDialogs.Toasts.ToList()));
            Scan("nope");
            // In continuous mode an unknown code is reported by a toast instead of the not-found
            // label.
            Assert.NotNull(Until(() => UserDialogs.Toasts.Contains("BarcodeNotFound".Translate("nope")) ? "toasted" : null));
        }

        [Fact]
        public void ReturnScanningTakesOffOnePackageAtATime()
        {
            OpenScan<ScanView>(camera: false, continuous: true, retour: true);
            // .Result blocks the test thread until the item lookup completes.
            var bag = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("B200").Result;
            // The line of 18 is written directly and waited for before scanning, so the scan
            // starts from a known quantity.
            ActivityThread.Do(() => _ = Orders.AddOrderLine(bag, 18, null, null));
            Until(() => Orders.GetOrderLine("B200")?.Quantity == 18 ? "added" : null);

            Scan("B200");
            // With return scanning one scan takes a package of 6 off: 18 becomes 12.
            Assert.Equal(12m, Until(() => Orders.GetOrderLine("B200")?.Quantity == 12 ? Orders.GetOrderLine("B200") : null)?.Quantity);
        }

        [Fact]
        public void TheCameraSearchesTheBarcodeItIsShownAndShowsItsTabs()
        {
            var scanner = OpenScan<CameraScannerView>(camera: true);
            // The lambda stays null until the camera preview is scanning; the preview must start
            // with the torch on.
            Assert.True(Until(() => ZXing.Mobile.CameraPreviewView.Scanning)?.IsTorchOn);

            // Hands a decoded barcode to the running preview, as if the camera had read it.
            ActivityThread.Do(() => ZXing.Mobile.CameraPreviewView.Scanning.Show("8712345678906"));
            Assert.Equal("A100", Until(() => Text("itemCode") is { Length: > 0 } code ? code : null));
            Assert.Equal(new[] { "Material", "Cotton" }, Until(() => Texts("lyoutFreeFields") is { Length: > 0 } f ? f : null));
            // The stock panel shows on the second tab, not the first.
            Item("tabs", 1);
            Assert.Equal(new[] { "Available Stock", "15" }, Until(() => Texts("lyout_Stock") is { Length: > 0 } s ? s : null));

            Tap("toggleFlash");
            // The torch state is read straight after the tap; the toggle must have turned it off.
            Assert.False(ZXing.Mobile.CameraPreviewView.Scanning.IsTorchOn);
            Tap("addButton");
            // The camera path adds the default quantity of 1, where the keyboard test pressed plus
            // to get 2.
            Assert.Equal(1m, Until(() => Orders.GetOrderLine("A100"))?.Quantity);
        }
    }
}
