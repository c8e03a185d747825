/*
 * Navigation is a presentation change: a ClearBackstackHintA4S carrying the short name of the
 * target view model type and the reset flag goes to ChangePresentation. The generic overload only
 * supplies typeof(TViewModel).
 */
using System;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class NavigationServiceExtensions
    {
        public static async Task NavigateClearStack<TViewModel>(this IMvxNavigationService navigationService, bool resetData) where TViewModel : IMvxViewModel
        {
            await navigationService.NavigateClearStack(typeof(TViewModel), resetData);
        }

        public static async Task NavigateClearStack(this IMvxNavigationService navigationService, Type viewModelType, bool resetData)
        {
            MvxPresentationHint hint = new ClearBackstackHintA4S(viewModelType.Name, resetData);
            await navigationService.ChangePresentation(hint);
        }
    }
}
