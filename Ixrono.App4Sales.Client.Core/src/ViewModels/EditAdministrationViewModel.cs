/*
 * Creates or edits one administration entry with a name, username and password, and stores it. A
 * Prepare overload runs first: with a parameter it edits that object, and without one it builds a
 * new V2 administration marked as current. Initialize copies the object into the bound fields, and
 * Save validates them and writes them back before storing. The object is kept in the bundle across
 * state restore. After a save, a new entry goes on to synchronization and an edited one to the
 * main screen.
 */
using System.IO;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System.Threading.Tasks;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class EditAdministrationViewModel : A4SViewModelBase<Administration>
    {
        private bool _isNew;
        private Administration _administration;
        private string _administrationName;
        private string _username;
        private string _password;

        /// <summary>
        /// Title reads the stored object rather than the edited field, so it shows the add text
        /// until the object itself has a name.
        /// </summary>
        public override string Title => _administration == null || string.IsNullOrEmpty(_administration.Name) ? "AddAdministration".Translate() : "EditAdministration".Translate();
        public string AdministrationName { get => _administrationName; set => SetProperty(() => AdministrationName, ref _administrationName, value); }
        public string Username { get => _username; set => SetProperty(() => Username, ref _username, value); }
        public string Password { get => _password; set => SetProperty(() => Password, ref _password, value); }
        public bool CanDelete => !_administration.IsCurrent;

        public override void Prepare(Administration parameter)
        {
            // A null parameter leaves the state from any earlier Prepare untouched.
            if (parameter == null)
            {
                return;
            }
            _administration = parameter;

            _isNew = false;
        }

        public override void Prepare()
        {
            _administration = new Administration();
            _administration.V2 = true;
            // A new entry is marked as current, so Delete refuses it while that flag stays set.
            _administration.IsCurrent = true;
            _isNew = true;
        }

        public override Task Initialize()
        {
            Username = _administration.Username;
            Password = _administration.Password;
            // When a URL is stored, the field shows URL and name joined as a path, for example
            // "host" and "admin" give "host/admin" with the platform separator; Save splits the
            // field back into name and URL.
            AdministrationName = !string.IsNullOrEmpty(_administration.Url) ? Path.Combine(_administration.Url, _administration.Name) : _administration.Name;

            return base.Initialize();
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // Stores the administration object so that ReloadFromBundle can restore it when the
            // view model is recreated.
            bundle.SaveState<EditAdministrationViewModel>(_administration);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            _administration = state.ReloadState<EditAdministrationViewModel, Administration>();
        }

        public async Task Save()
        {
            if (string.IsNullOrWhiteSpace(AdministrationName))
            {
                this.ShowError("AdministrationNameMustBeFilledIn".Translate());
                return;
            }

            // Both credentials are required, and a whitespace-only value counts as missing.
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrWhiteSpace(Password))
            {
                this.ShowError("UsernameOrPasswordNotFilledIn".Translate());
                return;
            }

            // Name and URL are both derived from the single combined field the user edits.
            _administration.Name = AdministrationName.GetNameFromAdministrationName();
            _administration.Url = AdministrationName.GetUrlFromAdministrationName();
            _administration.Username = Username;
            _administration.Password = Password;

            try
            {
                using (this.ShowLoadingDialog())
                {
                    // The storage call signals a duplicate entry with NotUniqueException; the
                    // loading dialog is closed before the error is shown.
                    await StorageService.StoreAdministrationAsync(_administration, true);
                }
            }
            catch (NotUniqueException)
            {
                this.ShowError("AdminAlreadyExists".Translate());
                return;
            }

            // The editor closes before moving on, so it does not stay on the navigation stack.
            await NavigationService.Close(this, default);

            if (_isNew)
                await this.ShowViewModel<SynchronizationViewModel, SynchronizationViewModelRequest>(new SynchronizationViewModelRequest(true, true, true));
            else
                await this.ShowMainViewModel();
        }

        public async Task Cancel()
        {
            await NavigationService.Close(this, default);
        }

        public async Task Delete()
        {
            // The administration in use cannot be deleted.
            if (_administration.IsCurrent)
            {
                this.ShowError("CouldNotDeleteCurrentAdministration");
                return;
            }

            // Deletion runs only when the user confirms; the view closes first, and then the entry
            // is removed by its Id.
            this.ShowConfirmDialog("DeleteAdministration".Translate(_administration.Name), "DeleteTitle".Translate(), async (obj) =>
            {
                if (obj)
                {
                    await NavigationService.Close(this, default);

                    await StorageService.DeleteAdministrationAsync(_administration.Id);
                }
            }, null, null);
        }
    }
}
