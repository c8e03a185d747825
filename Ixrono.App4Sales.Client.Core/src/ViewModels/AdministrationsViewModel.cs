/*
 * Lists the administrations kept in storage and opens the edit screen for a chosen administration,
 * or for a new one. Once each awaited navigation returns, every property is raised again so the
 * view rebinds to the storage list.
 */
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class AdministrationsViewModel : A4SViewModelBase
    {
        public ObservableCollection<Ixrono.App4Sales.Client.Models.Administration> Administrations => StorageService.Administrations.List;

        public override string Title => "ChangeAdministration".Translate();

        public AdministrationsViewModel()
        {
            // Shows the create-new button, which the base class routes to CreateNew.
            CreateNewButtonEnabled = true;
        }

        public async Task EditAdministration(Ixrono.App4Sales.Client.Models.Administration administration)
        {
            await this.ShowViewModel<EditAdministrationViewModel, Ixrono.App4Sales.Client.Models.Administration>(administration);
            // The edit screen may have changed the stored list, so every binding is refreshed.
            this.RaiseAllPropertiesChanged();
        }

        public override async Task CreateNew()
        {
            await this.ShowViewModel<EditAdministrationViewModel>();
            this.RaiseAllPropertiesChanged();
        }
    }
}
