/*
 * A view model that holds an editable menu list, loads it, starts a full sync and shows errors
 * with an optional title and callback.
 */
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface IMenuViewModel
    {
        System.Collections.Generic.List<Models.MenuItem> Menu { get; set; }
        Task LoadMenu();
        Task StartFullSync();
        void ShowError(string message, string title = null, System.Action callback = null);
    }
}
