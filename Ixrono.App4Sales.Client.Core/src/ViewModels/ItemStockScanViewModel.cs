/*
 * Child view model of the scan screen for item stock, holding only its parent ScanViewModel.
 */
namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ItemStockScanViewModel : ScanChildViewModel
    {
        public ItemStockScanViewModel(ScanViewModel parentViewModel) : base(parentViewModel)
        {

        }
    }
}
