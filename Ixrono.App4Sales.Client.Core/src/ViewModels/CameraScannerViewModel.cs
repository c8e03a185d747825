/*
 * A camera scan screen: a recognised barcode written to Barcode starts the inherited Search at
 * once, and two child view models for item details and item stock are built on top of this
 * scanner.
 */
using static Ixrono.MvvmcrossEx.Core.Extensions.StringExtensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class CameraScannerViewModel : ScanViewModel
    {
        private string _barcode;
        private int _selectedIndex;

        public override string Barcode
        {
            get => _barcode;
            set
            {
                SetProperty(() => Barcode, ref _barcode, value);

                // Blank or cleared values are stored without starting a search.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    Search();
                }
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(() => SelectedIndex, ref _selectedIndex, value);
        }

        /// <summary>
        /// Each read builds a new child bound to this scanner, because no instance is cached.
        /// </summary>
        public ScanChildViewModel ItemDetailsViewModel => new ItemDetailsScanViewModel(this);

        public ScanChildViewModel ItemStockViewModel => new ItemStockScanViewModel(this);

        /// <summary>
        /// Shows the localised message and closes this screen once the user confirms it.
        /// </summary>
        public void NoCameraAvailable()
        {
            ShowInfoConfirm("NoCameraAvailable", "Error", () => NavigationService.Close(this));
        }
    }
}
