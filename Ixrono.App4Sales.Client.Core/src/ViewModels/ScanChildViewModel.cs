/*
 * Base for scan screen children: keeps the owning ScanViewModel in Parent, set by the constructor
 * and change-notifying when replaced.
 */
namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public abstract class ScanChildViewModel : A4SViewModelBase
    {
        private ScanViewModel _parent;

        public ScanChildViewModel(ScanViewModel parentViewModel)
        {
            Parent = parentViewModel;
        }

        public ScanViewModel Parent
        {
            get => _parent;
            set => SetProperty(ref _parent, value);
        }
    }
}
