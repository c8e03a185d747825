/*
 * Hosts the settings screen as four child view models for connection, catalog, order and general
 * settings, with SelectedIndex choosing the visible one. The static Index carries a tab choice
 * across navigation; Init takes it once and resets it. On resume the connection settings are
 * resumed, and the administration data is reloaded under a loading dialog only when the storage
 * cache is empty.
 */
using System.Threading.Tasks;
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class SettingsViewModel : A4SViewModelBase
    {
        private IStorageService _storageService;
        private int _selectedIndex;

        public ConnectionSettingsViewModel ConnectionSettingsViewModel { get; set; } = new ConnectionSettingsViewModel();

        public CatalogSettingsViewModel CatalogSettingsViewModel { get; set; } = new CatalogSettingsViewModel();

        public OrderSettingsViewModel OrderSettingsViewModel { get; set; } = new OrderSettingsViewModel();

        public GeneralSettingsViewModel GeneralSettingsViewModel { get; set; } = new GeneralSettingsViewModel();

        /// <summary>
        /// Purely used to pass a value around while navigating between viewmodels and need to keep track of the selected index
        /// </summary>
        public static int Index { get; set; } = 0;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetProperty(ref _selectedIndex, value);
        }

        public SettingsViewModel()
        {
            _storageService = Mvx.IoCProvider.Resolve<IStorageService>();
        }

        public void Init()
        {
            OrderButtonDisabled = true;
            OrderCountDisabled = true;

            // Written to the field directly, so no change notification is raised; resetting Index
            // to 0 makes later openings start on the first tab unless it is set again.
            _selectedIndex = Index;
            Index = 0;
        }

        public async override Task OnResume()
        {
            await base.OnResume();

            await ConnectionSettingsViewModel.OnResume();

            // A filled cache skips the reload and its loading dialog.
            if(!_storageService.IsCacheEmpty)
            {
                return;
            }

            using (ShowLoadingDialog("LoadingAdministrationData".Translate()))
            {
                await _storageService.RefreshCacheAsync();
            }
        }

        /// <summary>
        /// Back always goes to the main screen and reports the press as handled.
        /// </summary>
        public async override Task<bool> OnBackPressed()
        {
            await ShowMainViewModel();

            return true;
        }
    }
}
