/*
 * Child view model of the scan screen for item details, holding only its parent ScanViewModel.
 */
namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ItemDetailsScanViewModel : ScanChildViewModel
    {
        public ItemDetailsScanViewModel(ScanViewModel parentViewModel) : base(parentViewModel)
        {
        }
    }
}
