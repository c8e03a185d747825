/*
 * Base for view models that carry item filters, exposing a filters view model that is created on
 * first read.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Interfaces;

// ReSharper disable once CheckNamespace
namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public abstract class A4SItemFilterViewModelBase<TViewModelRequest> : A4SViewModelBase<TViewModelRequest>
    {
        private ItemFiltersViewModel _itemFiltersViewModel;
        public ItemFiltersViewModel ItemFiltersViewModel
        {
            // A value assigned through the setter replaces the lazily created one and raises
            // change notification.
            get => _itemFiltersViewModel ?? (_itemFiltersViewModel = new ItemFiltersViewModel());
            set => SetProperty(ref _itemFiltersViewModel, value);
        }
    }
}
