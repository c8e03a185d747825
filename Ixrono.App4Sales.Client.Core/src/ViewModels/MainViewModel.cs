/*
 * Loads administration data for the main screen on first preparation and on every restart, showing
 * a loading dialog meanwhile. The user profile is read from storage only when none is held in
 * memory yet, and a flag stops a second load from starting while one is running.
 */
using System;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class MainViewModel : A4SViewModelBase
    {
        private static readonly Logger Log = new Logger(typeof(MainViewModel));

        private bool _loadingData;

        public string AdditionUrl => StorageService.AdditionalImageUrl;

        public string FooterUrl => StorageService.FooterUrl;

        public override async Task OnRestart()
        {
            await base.OnRestart();
            await LoadData();
        }

        public override async void Prepare()
        {
            await LoadData();
        }

        private async Task LoadData()
        {
            // A call made while a load is running returns at once without loading.
            if (_loadingData)
            {
                return;
            }

            try
            {
                _loadingData = true;

                using (ShowLoadingDialog("LoadingAdministrationData"))
                {
                    // admin set but not available in memory?
                    if (StorageService.UserProfile == null)
                    {
                        StorageService.UserProfile = await StorageService.GetObjectAsync<UserProfile>();
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, with the current storage id, and the screen stays
                // open.
                Log.Error("Could not load the data: " + StorageService.Current?.StorageId, ex);
            }
            finally
            {
                // Reset in finally so a failed load does not block later loads.
                _loadingData = false;
            }
        }
    }
}
