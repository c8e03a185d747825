/*
 * Keeps a sort option per view model type and sorts orders or item view models by the option
 * stored for that type.
 */
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface ISortingService
    {
        SortOption SelectedOption { get; }

        void SaveAndSetSortOption(SortOption option, System.Type viewModel);

        /// <summary>
        /// The Order overload returns nothing, while the ItemViewModel overload returns a list.
        /// </summary>
        void Sort(List<Order> orders, System.Type viewModel);

        List<ItemViewModel> Sort(List<ItemViewModel> source, System.Type viewModel);

        SortOption GetSortingOption(System.Type viewModel);
    }
}
