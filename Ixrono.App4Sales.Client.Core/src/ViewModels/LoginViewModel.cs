/*
 * Signs a user in to an administration. Authenticate checks that the three inputs are filled in,
 * builds an Administration from the entered administration name, verifies the credentials with the
 * server, stores the administration and then opens the first synchronization. Server, storage and
 * other errors are logged and shown as messages, and the user stays on this screen. UseDemoServer
 * opens registration instead.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using MvvmCross;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class LoginViewModel : A4SViewModelBase
    {
        private static Logger Log = new Logger(typeof(LoginViewModel));

        private string _password;
        private string _username;
        private string _administrationName;

        public LoginViewModel()
        {

        }

        /// <summary>
        /// These three values are bound from the view. Authenticate uses them as entered; it does
        /// not trim them.
        /// </summary>
        public string Password
        {
            get { return this._password; }
            set { this.SetProperty(() => this.Password, ref this._password, value); }
        }

        public string Username
        {
            get { return this._username; }
            set { this.SetProperty(() => this.Username, ref this._username, value); }
        }

        public string AdministrationName
        {
            get { return this._administrationName; }
            set { this.SetProperty(() => this.AdministrationName, ref this._administrationName, value); }
        }

        public async Task Authenticate()
        {
            // The administration name is checked first and gets its own message.
            if (string.IsNullOrWhiteSpace(this.AdministrationName))
            {
                ShowError(TextSource.GetText("AdministrationNameMustBeFilledIn"));
                return;
            }

            // Whitespace-only input counts as empty, so a password of "   " is rejected here.
            if (string.IsNullOrWhiteSpace(this.Username) || string.IsNullOrWhiteSpace(this.Password))
            {
                // Only the username is logged, never the password.
                Log.Error("Username (" + this.Username + ") and/or password was empty");
                ShowError(TextSource.GetText("UsernameOrPasswordNotFilledIn"));
                return;
            }

            // The loading dialog is disposed when this block ends. That includes the early return
            // after a duplicate administration and every caught error.
            using (this.ShowLoadingDialog())
            {
                try
                {
                    // One input gives both the administration name and the server URL through
                    // extension methods.
                    var administrationName = this.AdministrationName.GetNameFromAdministrationName();
                    var serverUrl = this.AdministrationName.GetUrlFromAdministrationName();
                    // The authenticate address below comes from GetServerUrl of this Url, joined
                    // to Name with Path.Combine, which uses the platform's directory separator.
                    var administration = new Administration(administrationName, this.Username, this.Password, serverUrl, true)
                    {
                        V2 = true
                    };

                    // Credentials are checked against the server before anything is stored, so a
                    // failed login saves no administration.
                    await Mvx.IoCProvider.Resolve<IRestService>().Authenticate(Path.Combine(ClientService.GetServerUrl(administration.Url), administration.Name), Routes.Authenticate, administration.Username, administration.Password, "App4Sales");

                    // A duplicate is caught here, inside the outer try. It shows its own message
                    // and skips the synchronization instead of reaching the general handlers
                    // below.
                    try
                    {
                        await this.StorageService.StoreAdministrationAsync(administration, true);
                    }
                    catch (NotUniqueException)
                    {
                        ShowError(TextSource.GetText("AdminAlreadyExists"));
                        return;
                    }

                    // Arguments are fullUpdate true, updateClient false, justConnected true: a
                    // full first sync after sign-in.
                    await this.ShowViewModel<SynchronizationViewModel, SynchronizationViewModelRequest>(new SynchronizationViewModelRequest(true, false, true));
                }
                catch (RestException ex)
                {
                    // Server errors show the text built by GetErrorMessage. Any other failure
                    // below shows its raw exception message.
                    Log.Error("Error during authentication", ex);
                    ShowError(ex.GetErrorMessage());
                }
                catch (Exception ex)
                {
                    Log.Error("Error during authentication", ex);
                    ShowError(ex.Message);
                }
            }
        }

        public async Task UseDemoServer()
        {
            // Navigation happens without checking any of the entered fields.
            await this.ShowViewModel<RegistrationViewModel>();
        }

        /// <summary>
        /// Always returns true.
        /// </summary>
        public override async Task<bool> OnBackPressed()
        {
            return true;
        }
    }
}
