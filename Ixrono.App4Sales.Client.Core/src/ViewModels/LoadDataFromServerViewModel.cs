/*
 * Dialog that offers ways to reload data from the server. Each action first closes this dialog,
 * then opens the synchronization screen with its own flag set. FullRefresh asks for a full update
 * without a client update, Update asks for a full update plus a client update, and CustomSync sets
 * neither. Cancel only closes the dialog; all four pass justConnected as false.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class LoadDataFromServerViewModel : A4SViewModelBase
    {
        public async Task FullRefresh()
        {
            await NavigationService.Close(this); 
            await this.ShowViewModel<SynchronizationViewModel, SynchronizationViewModelRequest>(new SynchronizationViewModelRequest(fullUpdate: true, updateClient: false, justConnected: false));
        }

        public async Task Update()
        {
            await NavigationService.Close(this); 
            await this.ShowViewModel<SynchronizationViewModel, SynchronizationViewModelRequest>(new SynchronizationViewModelRequest(fullUpdate: true, updateClient: true, justConnected: false));
        }

        public async Task CustomSync()
        {
            await NavigationService.Close(this); 
            await this.ShowViewModel<SynchronizationViewModel, SynchronizationViewModelRequest>(new SynchronizationViewModelRequest(fullUpdate: false, updateClient: false, justConnected: false));
        }

        public async Task Cancel()
        {
            await NavigationService.Close(this); 
        }
    }
}
