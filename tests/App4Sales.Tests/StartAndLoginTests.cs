/*
 * Covers starting the app and logging in against the shared server fixture.
 * StartWithAnAdministration launches on an empty folder and reaches login. It stores the server's
 * administration through the storage service on the activity thread, then launches again so that
 * start leads to the main screen. The remaining tests drive either the server's full-sync command
 * or the login form, and each expects the sync that follows to stop at the licence check.
 */
using System;
using System.IO;
using System.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using MvvmCross.ViewModels;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>The app on the device stand-in, started as the device starts it, used through its screens.</summary>
    [Collection("Server")]
    public class StartAndLoginTests
    {
        private readonly ServerFixture _server;
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh, empty data
        /// folder.
        /// </summary>
        private readonly string _dataFolder = Path.Combine(Path.GetTempPath(), "app4sales-" + Guid.NewGuid());

        public StartAndLoginTests(ServerFixture server)
        {
            _server = server;
        }

        private static string TapAndReadDialog(string id)
        {
            // Clicks on the activity thread, then returns the text of the alert it raises.
            ActivityThread.Do(() => ActivityThread.FindView(id).PerformClick());
            return Device.Answer("alert");
        }

        /// <summary>Starts the app at login, stores the server's administration through the app and starts it again.</summary>
        private MainView StartWithAnAdministration()
        {
            Launch(_dataFolder);
            // With no administration stored, the app opens at login.
            Assert.NotNull(Until(() => ActivityThread.Top as LoginView));

            System.Threading.Tasks.Task<bool> stored = null;
            // Storing runs on the activity thread; the task is captured so the test thread can
            // wait on it. The URL drops its trailing Demo, which is passed as the name.
            ActivityThread.Do(() => stored = Mvx.IoCProvider.Resolve<IStorageService>().StoreAdministrationAsync(new Administration("Demo", "rep", "secret", _server.Url[..^"Demo".Length], true), true));
            // Fails if storing takes more than 30 seconds or returns false.
            Assert.True(stored.Wait(30000) && stored.Result);
            // The second launch finds the stored administration and opens at the main screen.
            Launch(_dataFolder);
            return Until(() => ActivityThread.Top as MainView);
        }

        /// <summary>
        /// The cast result is null-checked, so the lambda returns null until the view exists and
        /// shows non-empty text.
        /// </summary>
        private static string SyncError() => Until(() => ((TextView)ActivityThread.FindView("sync_error"))?.Text is { Length: > 0 } text ? text : null);

        [Fact]
        public void TheAppStartsAtLoginWithoutAnAdministrationAndAtMainWithOne()
        {
            var main = StartWithAnAdministration();

            // The menu is built asynchronously; the test waits for it before reading it.
            Assert.NotNull(Until(() => main.ViewModel.Menu));
            Assert.Equal("Demo - rep", main.ViewModel.AdministrationName);
            Assert.Contains(main.ViewModel.Menu, m => m.ViewModelType == typeof(CatalogViewModel));
            // No errors may have been recorded on the activity thread during start.
            Assert.Empty(ActivityThread.Errors);
        }

        [Fact]
        public void TheServersFullSyncCommandOpensTheSynchronisation()
        {
            StartWithAnAdministration();

            using (var client = new System.Net.Http.HttpClient())
            {
                // Sent once the device is connected.
                Assert.NotNull(Until(() => client.PostAsync(_server.Url + "/Rpc/rep/FullSync", null).Result.IsSuccessStatusCode ? "sent" : null));
            }

            // The command opens the synchronisation screen.
            Assert.NotNull(Until(() => ActivityThread.Top as SynchronizationView));
            Assert.Equal("LicenseExpired".Translate(), SyncError());
        }

        [Fact]
        public void LoggingInChecksTheFieldsAndTheServerThenSyncsUntilTheLicenceCheckStopsIt()
        {
            Launch(_dataFolder);
            Until(() => ActivityThread.Top as LoginView);
            // With every field empty, the administration name is checked first.
            Assert.Equal("AdministrationNameMustBeFilledIn".Translate(), TapAndReadDialog("login_auth"));

            Type("login_administration", _server.Url);
            Type("login_username", "rep");
            // With a name and user but no password, the credentials alert follows.
            Assert.Equal("UsernameOrPasswordNotFilledIn".Translate(), TapAndReadDialog("login_auth"));

            Type("login_password", "wrong");
            // The server's refusal comes through as plain text, and nothing is stored as current.
            Assert.Equal("Invalid username or password", TapAndReadDialog("login_auth"));
            Assert.Null(Mvx.IoCProvider.Resolve<IStorageService>().Current);

            Type("login_password", "secret");
            // Clicked without reading a dialog, because a successful login goes straight to the
            // sync.
            ActivityThread.Do(() => ActivityThread.FindView("login_auth").PerformClick());

            Until(() => ActivityThread.Top as SynchronizationView);
            Assert.Equal("LicenseExpired".Translate(), SyncError());
            // The login stored rep as the current administration before the sync was stopped.
            Assert.Equal("rep", Mvx.IoCProvider.Resolve<IStorageService>().Current.Username);
            Assert.Empty(ActivityThread.Errors);
        }

    }
}
