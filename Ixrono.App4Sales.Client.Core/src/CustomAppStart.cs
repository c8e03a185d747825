/*
 * Picks the first screen when the app starts. With no current value stored it opens the login
 * screen; otherwise it first fills an empty cache under a loading dialog, then opens the catalog,
 * a look book or the main screen. The order of the checks sets the priority, so the catalog
 * setting wins over a home edition.
 */
using System;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core
{
    public class CustomAppStart : MvxAppStart
    {
        public CustomAppStart() : base(Mvx.IoCProvider.Resolve<IMvxApplication>(), Mvx.IoCProvider.Resolve<IMvxNavigationService>())
        {
        }

        protected override async System.Threading.Tasks.Task NavigateToFirstViewModel(object hint = null)
        {
            try
            {
                var restService = Mvx.IoCProvider.Resolve<IRestService>();
                // Sets a five-minute timeout, which is 300000 milliseconds; any failure to resolve
                // the service or set the value is swallowed, so startup continues.
                restService.RequestTimeout = (int)new TimeSpan(0, 5, 0).TotalMilliseconds;
            }
            catch
            {
                // ignored
            }

            var storageService = Mvx.IoCProvider.Resolve<IStorageService>();
            // Nothing further runs without a current value, since later steps read its
            // HomeEditionId.
            if (storageService.Current == null)
            {
                await NavigationService.Navigate<LoginViewModel>();
                return;
            }

            // The cache is filled only when it is empty; the loading dialog is disposed when the
            // refresh ends, including when it throws.
            if (storageService.IsCacheEmpty)
            using (UserDialogs.Instance.Loading(
                "LoadingAdministrationData".Translate()))
            {
                await storageService.RefreshCacheAsync();
            }

            if (Mvx.IoCProvider.Resolve<IA4SClientService>().UseCatalogAsHome)
            {
                await NavigationService.Navigate<CatalogViewModel>();
                return;
            }

            // Opens the look book for the home edition, passing false as the request's second
            // argument.
            if (storageService.Current.HomeEditionId != null)
            {
                await NavigationService.Navigate<LookBookViewModel, LookBookViewModelRequest>(new LookBookViewModelRequest(Mvx.IoCProvider.Resolve<IStorageService>().Current.HomeEditionId.Value, false));
                return;
            }

            await NavigationService.Navigate<MainViewModel>();
        }
    }
}
