/*
 * Extends IClientService with app-level values the core code asks the host for: root folder,
 * company name, home-screen choice, orientation, catalog tile counts, toast setup, web page
 * display and server URL building.
 */
using Acr.UserDialogs;
using Ixrono.MvvmcrossEx.Core;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface IA4SClientService : IClientService
    {
        string AppRootFolder { get; }
        string AppCompanyName { get; }
        bool UseCatalogAsHome { get; }
        bool IsLandscape { get; }
        int NumberOfTilesForCatalogPortrait { get; }
        int NumberOfTilesForCatalogLandscape { get; }

        ToastConfig GetToastConfig(string message);
        void ShowWebPage(string url);
        string GetServerUrl(string url);
    }
}
