/*
 * Registers a demo account. Register validates the form, authenticates against the demo server
 * with a fixed demo administration and stores that administration locally. It then sends the form
 * fields to the register route and opens synchronization. Validation failures, a duplicate
 * administration and REST errors are all reported through ShowError, and a loading dialog covers
 * the network part.
 */
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Services;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Services;
using Ixrono.MvvmcrossEx.Models;
using System;
using System.Collections.Generic;
using RestException = Ixrono.MvvmcrossEx.Core.Exceptions.RestException;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Interfaces;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
	public class RegistrationViewModel : A4SViewModelBase
    {
        private static readonly Logger Log = new Logger(typeof(RegistrationViewModel));

        private readonly IRestService _restService;

        public RegistrationViewModel()
        {
            _restService = MvvmCross.Mvx.IoCProvider.Resolve<IRestService>();
        }

        private string _companyName;
        public string CompanyName
        {
            get => _companyName;
            set => SetProperty(() => CompanyName, ref _companyName, value);
        }
        private string _yourName;
        public string YourName
        {
            get => _yourName;
            set => SetProperty(() => YourName, ref _yourName, value);
        }
        private string _yourFunction;
        public string YourFunction
        {
            get => _yourFunction;
            set => SetProperty(() => YourFunction, ref _yourFunction, value);
        }
        private string _emailAddress;
        public string EmailAddress
        {
            get => _emailAddress;
            set => SetProperty(() => EmailAddress, ref _emailAddress, value);
        }

        private bool _contactMe;
        public bool ContactMe
        {
            get => _contactMe;
            set => SetProperty(() => ContactMe, ref _contactMe, value);
        }

        private bool _tAndC;
        public bool TAndC
        {
            get => _tAndC;
            set => SetProperty(() => TAndC, ref _tAndC, value);
        }

        /// <summary>The demo server, a setting of the app's environment (on Android its environment file), by default the address the app names.</summary>
        private static string DemoServerUrl => Environment.GetEnvironmentVariable("APP4SALES_DEMO_SERVER_URL") ?? "https://demo-api.example/";

        public async void Register()
        {
            // Fields are checked in order, and the first failure shows one message and returns
            // before any network call. A whitespace-only value passes this check.
            if (string.IsNullOrEmpty(CompanyName) || string.IsNullOrEmpty(YourName) || string.IsNullOrEmpty(YourFunction) || string.IsNullOrEmpty(EmailAddress))
            {
                ShowError("RequestedFieldsError".Translate());
                return;
            }

            if (!EmailAddress.IsValidEmailAddress())
            {
                ShowError("EmailAddressNotValid".Translate());
                return;
            }

            if (!TAndC)
            {
                ShowError("TAndCError".Translate());
                return;
            }

            using (ShowLoadingDialog())
            {
                try
                {
                    // Path.Combine appends "portalEMEA" to the server URL to form the base URL
                    // used for both authentication and registration.
                    Administration administration = new Administration("portalEMEA", "demo-user", "<demo-password>", DemoServerUrl, false);

                    var url = System.IO.Path.Combine(DemoServerUrl, "portalEMEA");

                    // Authentication runs before anything is stored, so a failing server leaves no
                    // administration behind; its RestException lands in the outer catch.
                    await _restService.Authenticate(url, Routes.Authenticate, administration.Username, administration.Password, "App4Sales");

                    try
                    {
                        // A NotUniqueException means this administration is already stored; the
                        // method stops before the registration request, and the using block still
                        // closes the loading dialog.
                        await StorageService.StoreAdministrationAsync(administration, true);
                    }
                    catch (NotUniqueException)
                    {
                        ShowError("AdminAlreadyExists".Translate());
                        return;
                    }

                    // ContactMe selects one of two fixed texts, which is sent as the "contact"
                    // parameter.
                    string contact = ContactMe ? "Wil contact opnemen" : "Wil geen contact opnemen";

                    // Configures the service with the same base URL and demo credentials for the
                    // Get that follows.
                    _restService.Setup(url, "demo-user", "<demo-password>", "App4Sales");

                    // The returned bool is not used; only a thrown RestException is treated as a
                    // failure.
                    await _restService.Get<bool>(Routes.Register, new List<RestParam>
                    {
                        new RestParam("companyName", CompanyName),
                        new RestParam("name", YourName),
                        new RestParam("function", YourFunction),
                        new RestParam("emailAddress", EmailAddress),
                        new RestParam("contact", contact)
                    });

                    // The three flags are passed by position, and their meaning is defined by
                    // SynchronizationViewModelRequest.
                    await NavigationService.Navigate<SynchronizationViewModel, SynchronizationViewModelRequest>(new SynchronizationViewModelRequest(true, false, true));
                }
                catch (RestException ex)
                {
                    Log.Error("Error during authentication", ex);
                    ShowError(ex.GetErrorMessage());
                }
            }
        }
    }
}
