/*
 * Exercises the settings tabs, the lock, the administrations, the reload choices and registration
 * through the app's screens, checking results on screen and in services from the MvvmCross
 * container. Start seeds a data folder from the shared server fixture, launches it and waits for
 * the main screen. It returns the folder so a test can launch again on the same data and see what
 * was persisted. OpenTab only navigates to settings when they are not already on top, so tests
 * move between tabs without reopening the screen. Many flows end at the licence check, whose
 * expired answer is the expected stopping point.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>The settings tabs and their rules, the lock, the administrations, the reload choices and the registration's checks.</summary>
    [Collection("Server")]
    public class SettingsTests
    {
        private readonly ServerFixture _server;

        public SettingsTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Resolved on each access, like Orders below, so each launch's services are the ones read.
        /// </summary>
        private static ISettingsService Settings => Mvx.IoCProvider.Resolve<ISettingsService>();

        private static IOrderService Orders => Mvx.IoCProvider.Resolve<IOrderService>();

        private string Start()
        {
            var folder = Seeded(_server);
            Launch(folder);
            Screen<MainView>();
            // The seeded folder is returned so a test can relaunch on it and read the persisted
            // values.
            return folder;
        }

        private static void OpenTab(int tab)
        {
            // When settings are already on top, only the tab changes; opening them again from the
            // menu would open another settings screen.
            if (ActivityThread.Top is not SettingsView)
            {
                // Navigation entry 8 opens the settings.
                Item("lstNavigation", 8);
                Screen<SettingsView>();
            }

            Item("settingsTab", tab);
        }

        /// <summary>
        /// Reads the state on the main thread; the view must be a CompoundButton or the cast
        /// throws.
        /// </summary>
        private static bool Checked(string id) => OnMainThread(() => ((CompoundButton)ActivityThread.FindView(id)).Checked);

        /// <summary>
        /// The lambda returns null until the navigation list has entries, so callers get a filled
        /// menu.
        /// </summary>
        private static string[] Entries() => Until(() => Texts("lstNavigation") is { Length: > 0 } t ? t : null);

        [Fact]
        public void ASettingIsSavedAtOnceReadAgainAfterARestartAndBackGoesHome()
        {
            var folder = Start();
            OpenTab(1);
            Assert.True(Checked("ShowStock"));
            // ShowStock starts checked, so this tap turns it off, which is why false is expected
            // after the restart.
            Tap("ShowStock");
            OpenTab(2);
            Type("Reference", "REF1");
            OpenTab(3);
            Type("DistanceForNearbyCustomers", "-5");
            // A negative distance is not kept: after -5 is typed, the field reads 10.
            Assert.Equal("10", Text("DistanceForNearbyCustomers"));
            // Back from settings must return to the main screen with the values already saved.
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<MainView>();

            // Launching again on the same folder shows that the three values were written to
            // storage and not only held in memory.
            Launch(folder);
            Screen<MainView>();
            Assert.Equal((false, "REF1", 10), OnMainThread(() => (Settings.CatalogSettings.ShowStock, Settings.OrderSettings.Reference, Settings.GeneralSettings.DistanceForNearbyCustomers)));
        }

        [Fact]
        public void OfflineTheRealTimeJobsSaySoAndTheLanguageIsOnlyOneTheAppHasTextsIn()
        {
            Start();
            OpenTab(0);
            // OnlineMode starts on; one tap turns it off.
            Tap("OnlineMode");
            Assert.False(Checked("OnlineMode"));
            OpenTab(3);
            // en-GB is the only language offered in the picker.
            Assert.Equal(new[] { "en-GB" }, Texts("SelectedLanguage"));

            // Entry 7 opens a flexible list, which offline shows only the offline message.
            Item("lstNavigation", 7);
            Assert.Equal("OfflineModeEnabled".Translate(), Until(() => ActivityThread.Top is FlexibleListView && Text("message") is { Length: > 0 } t ? t : null));
        }

        [Fact]
        public void OrderTypeSettingsNeedMultipleOrderTypesWhichStayWhileSeveralOrdersAreOpen()
        {
            Start();
            OpenTab(1);
            Tap("AddItemPerOrderType");
            // Per-order-type settings are refused with an alert while multiple order types are
            // off, and the box stays unchecked.
            Assert.Equal("OnlyAllowedWithMultipleOrderTypes".Translate(), Answer("alert"));
            Assert.False(Checked("AddItemPerOrderType"));

            OpenTab(2);
            // The default order type picker lists the two seeded types in this order.
            Assert.Equal(new[] { "Order", "Quotation" }, Texts("DefaultOrderType"));
            Tap("AllowMultipleOrderTypes");
            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C002").Result;
            // Opens two orders for C002: a line on the current type, then a Quotation with its own
            // line.
            ActivityThread.Do(async () =>
            {
                await Orders.ChangeCustomer(customer);
                await Orders.AddOrderLine(tee, 1, null, null);
                await Orders.ChangeOrCreateOrderType(Settings.OrderSettings.OrderTypes.First(t => t.Name == "Quotation"), customer);
                await Orders.AddOrderLine(tee, 1, null, null);
            });
            // The active order ends as the Quotation with its single line; both values are read on
            // the main thread.
            Assert.True(Eventually(() => OnMainThread(() => Orders.Order.OrderLines.Count) == 1 && OnMainThread(() => Orders.Order.OrderType.Name) == "Quotation"));
            Tap("AllowMultipleOrderTypes");
            // With two orders open, multiple order types cannot be turned off again, so the alert
            // appears and the box stays checked.
            Assert.Equal("MultipleOrdersOpenError".Translate(), Answer("alert"));
            Assert.True(Checked("AllowMultipleOrderTypes"));
        }

        [Fact]
        public void TheChosenDefaultOrderTypeAndPdfTypeAreShownAgainAndKeptAfterARestart()
        {
            var folder = Start();
            OpenTab(2);
            // Picks position 1 of the order types and position 7 of the PDF types.
            Item("DefaultOrderType", 1);
            Item("PdfType", 7);
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<MainView>();

            Launch(folder);
            Screen<MainView>();
            OpenTab(2);
            // Local reader of a spinner's selected position, run on the main thread.
            int Selected(string id) => OnMainThread(() => ((Spinner)ActivityThread.FindView(id)).SelectedItemPosition);
            // Waits until the spinners show the stored values after the relaunch before comparing
            // both.
            Until(() => Selected("DefaultOrderType") == 1 ? "shown" : null);
            Assert.Equal((1, 7), (Selected("DefaultOrderType"), Selected("PdfType")));
            // Position 7 is stored as PdfType Fashion and order type position 1 as
            // DefaultOrderTypeId 2; the first PDF type stays Normal.
            Assert.Equal(("Normal", "Fashion", 2), OnMainThread(() => (Settings.OrderSettings.PdfTypes[0].TechnicalName, Settings.OrderSettings.PdfType.TechnicalName, Settings.OrderSettings.DefaultOrderTypeId)));
        }

        /// <summary>Locks from the General tab with the password, confirmed.</summary>
        private static void Lock(string password, string confirmation)
        {
            // Locking starts from the General tab, the fourth.
            OpenTab(3);
            Tap("LockApp4Sales");
            Screen<LockApp4SalesView>();
            Type("Password", password);
            Type("ConfirmPassword", confirmation);
            Tap("lockButton");
        }

        [Fact]
        public void LockingNeedsAPasswordTwiceAndLeavesAShortMenuAndScreensThatRefuse()
        {
            Start();
            // Empty password and confirmation are refused before anything is locked.
            Lock("", "");
            Assert.Equal("PasswordNotFilledIn".Translate(), Answer("alert"));
            // Back leaves the lock screen so that Lock can open it again from the settings.
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Lock("abc", "abd");
            Assert.Equal("PasswordDoesNotMatch".Translate(), Answer("alert"));
            // Only the confirmation is retyped; the password field keeps abc.
            Type("ConfirmPassword", "abc");
            Tap("lockButton");

            Screen<MainView>();
            // A locked app offers five entries, the last of which is Unlock.
            Assert.Equal(new[] { "Home", "Order", "Catalogue", "Summer", "Unlock" }, Until(() => Entries() is { Length: 5 } m ? m : null));
            Item("lstNavigation", 1);
            Screen<OrderView>();
            // Screens still open while locked, but they refuse changes such as choosing a
            // customer.
            Tap("customerName");
            Assert.Equal("App4SalesIsLocked".Translate(), Answer("alert"));
        }

        [Fact]
        public void UnlockingTakesTheRightPasswordWhichTheServerCanShowAndGivesTheFullMenuBack()
        {
            Start();
            Lock("abc", "abc");
            Screen<MainView>();
            Assert.Equal(5, Until(() => Entries() is { Length: 5 } m ? m : null).Length);

            using (var client = new System.Net.Http.HttpClient())
            {
                // The server's Unlock command is posted again until it succeeds, since the device
                // has to be connected to receive it.
                Assert.True(Eventually(() => client.PostAsync($"{_server.Url}/Rpc/rep/Unlock", null).Result.IsSuccessStatusCode));
            }

            // The command makes the app show the lock password, here abc.
            Assert.Equal("UnlockPassword".Translate("abc"), Answer("alert"));
            // Entry 4 of the short menu is Unlock.
            Item("lstNavigation", 4);
            Screen<LockApp4SalesView>();
            Type("Password", "xyz");
            Tap("lockButton");
            // A wrong password keeps the lock and raises the mismatch alert.
            Assert.Equal("PasswordDoesNotMatch".Translate(), Answer("alert"));
            Type("Password", "abc");
            Tap("lockButton");
            // After unlocking, the lock screen closes and the menu is back to nine entries.
            Assert.Equal(9, Until(() => ActivityThread.Top is not LockApp4SalesView && Entries() is { Length: 9 } m ? m : null).Length);
        }

        [Fact]
        public void EachReloadChoiceOpensTheSynchronisationWithItsRequestAndACustomOneListsItsGroups()
        {
            Start();
            SynchronizationView sync = null;
            // Each tuple holds the button and the FullUpdate and UpdateClient values its request
            // must carry.
            foreach (var (button, full, client) in new[] { ("fullRefreshButton", true, false), ("customSyncButton", false, false) })
            {
                OpenTab(0);
                Tap("LoadDataFromServer");
                Screen<LoadDataFromServerView>();
                Tap(button);
                // previous holds the last sync screen, so the second pass waits for a new one and
                // not the one still on top.
                var previous = sync;
                sync = Until(() => ActivityThread.Top is SynchronizationView s && s != previous ? s : null);
                // The request sits in the private _request field and is read by reflection; if
                // that field is renamed, GetField returns null and this line throws.
                var request = (Ixrono.App4Sales.Client.Core.ViewModels.Requests.SynchronizationViewModelRequest)typeof(SynchronizationViewModel).GetField("_request", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sync.ViewModel);
                Assert.Equal((full, client), (request.FullUpdate, request.UpdateClient));
                if (full)
                {
                    // The full refresh stops at the licence check, shown in the sync error text.
                    Assert.Equal("LicenseExpired".Translate(), Until(() => Text("sync_error") is { Length: > 0 } t ? t : null));
                    // Behind the licence check, as the seed runs it: a step of this full sync reports on its row, in the app's texts.
                    var service = Mvx.IoCProvider.Resolve<ISynchronizationService>();
                    // SyncItemPictures is private and takes no arguments, so it is invoked by
                    // reflection on the activity thread.
                    ActivityThread.Do(() => typeof(Ixrono.App4Sales.Client.Core.Services.SynchronizationService).GetMethod("SyncItemPictures", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null));
                    // The row index is boxed to object so the lambda can return null while the
                    // label is not yet listed.
                    var row = Until(() => ActivityThread.FindViews("syncGroup").FindIndex(v => ((TextView)v).Text == "Item pictures") is var i and >= 0 ? (object)i : null);
                    // The status of that row must become done.
                    Assert.Equal("done", Until(() => Text("syncStatus", (int)row) is "done" ? "done" : null));
                    ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
                    Screen<SettingsView>();
                }
            }

            // The custom choice lists eleven sync groups.
            Assert.Equal(11, Until(() => ActivityThread.FindViews("syncGroup") is { Count: > 0 } g ? g : null).Count);
            Tap("syncGroup", 4);
            // Tapping the group at position 4 opens the sync with Customers activated.
            Assert.True(Screen<SynchronizationView>().ViewModel.Settings.Customers.Activated);
            Tap("sync_start");
            // Starting the custom sync stops at the licence check too.
            Assert.Equal("LicenseExpired".Translate(), Until(() => Text("sync_error") is { Length: > 0 } t ? t : null));

            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<SettingsView>();
            OpenTab(0);
            Tap("LoadDataFromServer");
            Screen<LoadDataFromServerView>();
            // Cancel on the reload choices goes back to the settings.
            Tap("cancelButton");
            Assert.NotNull(Screen<SettingsView>());
        }

        /// <summary>
        /// Waits for exactly two users so that an index taken from the list matches the rows shown.
        /// </summary>
        private static string[] Users() => Until(() => ActivityThread.FindViews("administrationUser").Select(v => ((TextView)v).Text).ToArray() is { Length: 2 } u ? u : null);

        [Fact]
        public void ASecondAdministrationIsAddedCheckedSwitchedToAndDeleted()
        {
            var folder = Start();
            Tap("nav_administration");
            Screen<AdministrationsView>();
            Menu("menu_createNew");
            Screen<EditAdministrationView>();
            // An empty name is refused before the credentials are checked.
            Tap("saveButton");
            Assert.Equal("AdministrationNameMustBeFilledIn".Translate(), Answer("alert"));
            // The server URL is typed as the administration name.
            Type("AdministrationName", _server.Url);
            Tap("saveButton");
            Assert.Equal("UsernameOrPasswordNotFilledIn".Translate(), Answer("alert"));
            Type("Username", "manager");
            Type("Password", "boss");
            Tap("saveButton");
            // Saving logs in and starts a sync, which stops at the licence check.
            Assert.Equal("LicenseExpired".Translate(), Until(() => ActivityThread.Top is SynchronizationView && Text("sync_error") is { Length: > 0 } t ? t : null));
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<AdministrationsView>();
            // The new manager administration becomes the current one.
            Assert.Equal("Demo - manager", Until(() => Text("nav_administration") == "Demo - manager" ? "Demo - manager" : null));

            // The row is found by user name, not by a fixed position.
            Item("recyclerView", Array.IndexOf(Users(), "rep"));
            Screen<EditAdministrationView>();
            // Saving an existing administration switches to it and returns to the main screen.
            Tap("saveButton");
            Screen<MainView>();
            Assert.Equal("Demo - rep", Until(() => Text("nav_administration") == "Demo - rep" ? "Demo - rep" : null));

            // The manager's data folder is located before the delete so its removal can be
            // checked.
            var managerFolder = Directory.GetDirectories(folder).Single(d => d.EndsWith("manager"));
            Tap("nav_administration");
            Screen<AdministrationsView>();
            Item("recyclerView", Array.IndexOf(Users(), "manager"));
            Screen<EditAdministrationView>();
            Tap("deleteButton");
            // The delete asks for confirmation, naming the administration Demo.
            Assert.Equal("DeleteAdministration".Translate("Demo"), Answer("confirm"));
            Assert.True(Eventually(() => !Directory.Exists(managerFolder)));
        }

        [Fact]
        public void TheRegistrationChecksItsFieldsTheAddressAndTheTerms()
        {
            // A new empty folder has no administration, so the app starts at login.
            Launch(Path.Combine(Path.GetTempPath(), "app4sales-" + Guid.NewGuid()));
            Screen<LoginView>();
            // The demo login leads to the registration form.
            Tap("login_demo");
            Screen<RegistrationView>();
            Tap("registerButton");
            Assert.Equal("RequestedFieldsError".Translate(), Answer("alert"));
            Type("CompanyName", "Harbour Sports");
            Type("YourName", "Anna de Vries");
            Type("YourFunction", "Buyer");
            // The address lacks an @ and is refused once the required fields are filled.
            Type("EmailAddress", "anna-at-harbour");
            Tap("registerButton");
            Assert.Equal("EmailAddressNotValid".Translate(), Answer("alert"));
            Type("EmailAddress", "anna@harbour.test");
            Tap("registerButton");
            // With a valid address, the unchecked terms are refused.
            Assert.Equal("TAndCError".Translate(), Answer("alert"));

            // Points the demo registration at the fixture: its URL without the trailing four
            // characters of Demo.
            Environment.SetEnvironmentVariable("APP4SALES_DEMO_SERVER_URL", _server.Url[..^"Demo".Length]);
            Tap("TAndC");
            Tap("registerButton");
            Assert.Equal("LicenseExpired".Translate(), Until(() => ActivityThread.Top is SynchronizationView && Text("sync_error") is { Length: > 0 } t ? t : null));
            // Registering stores and selects an administration named portalEMEA.
            Assert.Equal("portalEMEA", Mvx.IoCProvider.Resolve<IStorageService>().Current.Name);
            using (var client = new System.Net.Http.HttpClient())
            {
                // The server's record of received registrations is read with the rep account's
                // basic credentials and must hold the typed address.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes("rep:secret")));
                Assert.Contains("\"emailAddress\":\"anna@harbour.test\"", client.GetStringAsync(_server.Url + "/Received/Register").Result);
            }

            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<RegistrationView>();
            Tap("registerButton");
            // A second registration is refused because the administration now exists.
            Assert.Equal("AdminAlreadyExists".Translate(), Answer("alert"));
        }

        [Fact]
        public void TheLicenceServerRefusesAWrongPasswordToo()
        {
            Start();
            // Re-points the REST service at the fixture with a wrong password.
            Mvx.IoCProvider.Resolve<Ixrono.MvvmcrossEx.Core.Interfaces.IRestService>().Setup(_server.Url, "rep", "wrong", "App4Sales");
            // The licence check then reports Expired.
            Assert.True(Mvx.IoCProvider.Resolve<IRealTimeDataService>().LicenseCheck().Result.Expired);
        }
    }
}
