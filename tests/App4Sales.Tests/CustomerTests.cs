/*
 * Drives the customer screens of a seeded app against the shared server fixture, both online and
 * offline. Start launches the app and sets the connection mode once the main screen shows.
 * OpenCustomers and OpenDetails build on it to reach the list and a relation card, and the form
 * helpers read and fill the new-customer inputs by their position on the device. Tests act through
 * the static Device helpers, check screens, alerts, intents and toasts, and cross-check the
 * customer service. That includes its offline queues of notes and new customers, which the
 * settings screen later sends. Services are resolved from the MvvmCross container on each use, so
 * they belong to the current launch.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Views;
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
    /// <summary>Customers: the list, the relation card and its actions, location, notes, new and edited customers, business cards, credit cards and the offline queues.</summary>
    [Collection("Server")]
    public class CustomerTests
    {
        private readonly ServerFixture _server;

        public CustomerTests(ServerFixture server)
        {
            _server = server;
        }

        private static ISettingsService Settings => Mvx.IoCProvider.Resolve<ISettingsService>();

        private static ICustomerService Customers => Mvx.IoCProvider.Resolve<ICustomerService>();

        /// <summary>
        /// Online mode is set only after the main screen shows, so the same seeded launch serves
        /// both modes.
        /// </summary>
        private void Start(bool online = true)
        {
            Launch(Seeded(_server));
            Screen<MainView>();
            ActivityThread.Do(() => Settings.ConnectionSettings.OnlineMode = online);
        }

        /// <summary>
        /// Waits until Corner Shop is in the list, taken as the sign that customers have loaded.
        /// </summary>
        private CustomersView OpenCustomers(bool online = true)
        {
            Start(online);
            Item("lstNavigation", 3);
            var view = Screen<CustomersView>();
            Until(() => Texts("list").Contains("Corner Shop") ? "loaded" : null);
            return view;
        }

        /// <summary>Opens the details of the customer on that row of the list (0 Shop One, 1 Beach Store, 2 Corner Shop).</summary>
        private CustomerDetailsView OpenDetails(int row, bool online = true)
        {
            OpenCustomers(online);
            Item("list", row);
            return Screen<CustomerDetailsView>();
        }

        /// <summary>
        /// The list's texts must be non-empty before names are read. Until then the lambda yields
        /// null and Until has nothing to return.
        /// </summary>
        private static string[] Names() => Until(() => Texts("list").Length > 0 ? ActivityThread.FindViews("customerName").Select(v => ((TextView)v).Text).ToArray() : null);

        /// <summary>The new-customer form's inputs in order, as the device numbers them (@0 name, @1 address, @12/@13 passwords, @16 last name...).</summary>
        private static View[] Inputs() => OnMainThread(() => All(ActivityThread.FindView("customerFormContent")).Where(v => v is EditText || v is CompoundButton || v is Spinner).ToArray());

        /// <summary>
        /// Waits for more than 16 inputs so that index 16 exists, then writes all the texts in one
        /// activity-thread action.
        /// </summary>
        private static void Fill(params (int Input, string Text)[] values)
        {
            var inputs = Until(() => Inputs() is { Length: > 16 } all ? all : null);
            ActivityThread.Do(() => Array.ForEach(values, v => ((EditText)inputs[v.Input]).Text = v.Text));
        }

        [Fact]
        public void TheListCountsTheCustomersAndTheSearchMatchesCodeNameAddressOrContactSortedByName()
        {
            OpenCustomers();
            Assert.Equal("Customers".Translate() + " - 3", Text("toolbar_title"));

            // Matching ignores case across code, name, address and contact, and results are sorted
            // by name, so "shop" gives Corner Shop before Shop One.
            Search("shop");
            Assert.Equal(new[] { "Corner Shop", "Shop One" }, Until(() => Names() is { Length: 2 } n ? n : null));
            Search("oostende");
            Assert.Equal(new[] { "Beach Store" }, Until(() => Names() is { Length: 1 } n ? n : null));
            Search("ann smit");
            // The check against Beach Store skips the previous search's single result, which has
            // the same length.
            Assert.Equal(new[] { "Shop One" }, Until(() => Names() is { Length: 1 } n && n[0] != "Beach Store" ? n : null));
            Assert.Equal("Customers".Translate() + " - 1", Text("toolbar_title"));

            // After the search the first row is Shop One, and its details show code C001.
            Item("list", 0);
            Screen<CustomerDetailsView>();
            Assert.Equal("C001", Until(() => Text("customerCode") is { Length: > 0 } t ? t : null));
        }

        [Fact]
        public void TheRelationCardShowsTheCommandsActionsAndFieldsAndOfflineOnlyTheLocalCustomer()
        {
            OpenDetails(1);
            // Online, the card has three actions and an extra section with the code, both
            // addresses and the order count.
            Assert.Equal(new[] { "Creditcard", "Orders", "Customer card" }, Until(() => Texts("item_detail_actions_container") is { Length: 3 } t ? t : null));
            Tap("extraHeader");
            Assert.Equal(new[] { "Code", "C002", "VisitAddress", "Zeedijk 5, Oostende", "DeliveryAddress", "Havenlaan 2, Oostende", "Orders", "0" }, Texts("extraFields"));
            Assert.Equal("Jan Peeters", Text("contactName"));

            // Offline, the card shows the OfflineModeEnabled message and no actions, but the name
            // and contact still come from the stored customer.
            OpenDetails(1, online: false);
            Assert.Equal("OfflineModeEnabled".Translate(), Until(() => Text("message") is { Length: > 0 } t ? t : null));
            Assert.Equal(("Beach Store", "Jan Peeters"), (Text("customerName"), Text("contactName")));
            Assert.Empty(Texts("item_detail_actions_container"));
        }

        [Fact]
        public void ARelationActionOpensTheListItsCommandReturnsAndANullResponseIsABackofficeError()
        {
            var details = OpenDetails(0);
            // The second action opens a FlexibleListView with the list its command returned.
            Action(1);
            Assert.NotNull(Screen<FlexibleListView>());

            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Assert.NotNull(Screen<CustomerDetailsView>());
            // The non-public HandleFlexibleCommand is called through reflection with all four
            // arguments null, a response with nothing in it, which must raise the BackofficeError
            // alert.
            var handle = typeof(A4SViewModelBase<Ixrono.App4Sales.Client.Models.Customer, bool>).GetMethod("HandleFlexibleCommand", BindingFlags.NonPublic | BindingFlags.Instance);
            ActivityThread.Do(() => handle.Invoke(details.ViewModel, new object[] { null, null, null, null }));
            Assert.Equal("BackofficeError".Translate(), Answer("alert"));
        }

        [Fact]
        public void TheLocationShowsTheCustomerAndNavigateHandsTheAddressToANavigationApp()
        {
            OpenDetails(0);
            Tap("locationHeader");
            Tap("navigate");
            // The intent passes the customer's coordinates and address as a google.navigation
            // query.
            Assert.Contains("google.navigation:q=52.09,5.12(Main st 1, Utrecht)", Until(() => Intents() is { Length: > 0 } i ? i : null));
        }

        [Fact]
        public void NearbyCustomersAreThoseWithinTheSetDistanceOfTheDeviceAndACustomerWithoutCoordinatesHasNone()
        {
            // The device position is set for the map and reset in finally, so later tests do not
            // inherit it.
            Android.Locations.LocationManager.DevicePosition = new Android.Locations.Location { Latitude = 52.09, Longitude = 5.12 };
            try
            {
                OpenCustomers();
                // With distance 1, only Shop One, at the device's own coordinates, counts as near;
                // with 10, Beach Store joins it.
                ActivityThread.Do(() => Settings.GeneralSettings.DistanceForNearbyCustomers = 1);
                Menu("menu_nearbyCustomersLocationButton");
                var nearby = Screen<NearbyCustomersView>();
                Assert.Equal(new[] { "Shop One" }, Until(() => nearby.ViewModel.LocationsMap == null ? null : Markers()));

                ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
                ActivityThread.Do(() => Settings.GeneralSettings.DistanceForNearbyCustomers = 10);
                Menu("menu_nearbyCustomersLocationButton");
                Assert.Equal(new[] { "Shop One", "Beach Store" }, Until(() => Markers() is { Length: 2 } m ? m : null));

                // Once the device is moved far away, only the own-location marker remains, and the
                // m[0] check waits for the map to drop Shop One. Tapping that marker shows its
                // label in an alert.
                Android.Locations.LocationManager.DevicePosition = new Android.Locations.Location { Latitude = 53.80, Longitude = -1.55 };
                ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
                Menu("menu_nearbyCustomersLocationButton");
                Assert.Equal(new[] { "YourLocation".Translate() }, Until(() => Markers() is { Length: 1 } m && m[0] != "Shop One" ? m : null));
                ActivityThread.Do(() =>
                {
                    var map = (Mapsui.UI.Android.MapControl)ActivityThread.FindView("map");
                    map.Tap(map.Markers[0]);
                });
                Assert.Equal("YourLocation".Translate(), Answer("alert"));
            }
            finally
            {
                Android.Locations.LocationManager.DevicePosition = null;
            }

            // Corner Shop has no coordinates, so asking for customers near it only shows the
            // CustomerNoValidLocation toast.
            OpenDetails(2);
            Tap("locationHeader");
            Tap("nearby");
            Assert.NotNull(Until(() => Acr.UserDialogs.UserDialogs.Toasts.ToList().FirstOrDefault(t => t == "CustomerNoValidLocation".Translate())));
        }

        /// <summary>
        /// Returns null while the map view is missing; otherwise it returns each marker's Label.
        /// </summary>
        private static string[] Markers() => OnMainThread(() => ((Mapsui.UI.Android.MapControl)ActivityThread.FindView("map"))?.Markers.Select(m => (string)m["Label"]).ToArray());

        [Fact]
        public void TheDashboardOpensInAPdfAppOrInTheWebView()
        {
            OpenDetails(0);
            // Waits for the three actions so the card is loaded before its menu is used.
            Until(() => Texts("item_detail_actions_container") is { Length: 3 } t ? t : null);
            ActivityThread.Do(() => Settings.GeneralSettings.UseExternalPdfViewer = true);
            Menu("menu_customerDashboard");
            // With the external viewer, the PDF goes out as an intent with its URL and the
            // application/pdf type. Without it, a WebView opens on the same file.
            Assert.EndsWith("Customers/Dashboards/C001.pdf application/pdf", Until(() => Intents().LastOrDefault()));

            ActivityThread.Do(() => Settings.GeneralSettings.UseExternalPdfViewer = false);
            Menu("menu_customerDashboard");
            Assert.EndsWith("C001.pdf", Until(() => (ActivityThread.Top as WebView)?.Url));
        }

        [Fact]
        public void ANoteIsSentAndKeptAndOfflineItIsQueuedUntilSentFromTheConnectionSettings()
        {
            OpenDetails(0);
            Tap("notesHeader");
            Tap("addNote");
            Screen<AddCustomerNoteView>();
            Type("Subject", "Visit");
            Type("Message", "Bring the samples");
            Tap("saveButton");
            Screen<CustomerDetailsView>();
            // Online, the note is sent at once and listed under notes, so nothing is queued.
            Assert.Contains("Bring the samples", Until(() => Texts("notes") is { } t && t.Contains("Bring the samples") ? t : null));
            Assert.Equal(0, Customers.GetOfflineCustomerNotesCount());

            ActivityThread.Do(() => Settings.ConnectionSettings.OnlineMode = false);
            Tap("addNote");
            Screen<AddCustomerNoteView>();
            Type("Subject", "Call");
            Type("Message", "Called back");
            Tap("saveButton");
            // Offline, the note is queued instead, and the count reaching 1 is the signal.
            Until(() => Customers.GetOfflineCustomerNotesCount() == 1 ? "queued" : null);

            ActivityThread.Do(() => Settings.ConnectionSettings.OnlineMode = true);
            Item("lstNavigation", 8);
            Screen<SettingsView>();
            // The ninth navigation entry is the settings screen. Its SendOfflineCustomerNotes text
            // carries the queue size: 1 before sending and 0 after.
            Assert.Equal("SendToBackoffice".Translate(1), Until(() => Text("SendOfflineCustomerNotes") is { Length: > 0 } t ? t : null));
            Tap("SendOfflineCustomerNotes");
            Assert.Equal("SendToBackoffice".Translate(0), Until(() => Text("SendOfflineCustomerNotes") == "SendToBackoffice".Translate(0) ? Text("SendOfflineCustomerNotes") : null));
            Assert.Equal(0, Customers.GetOfflineCustomerNotesCount());
        }

        [Fact]
        public void ANewCustomerIsSentAndOpensWithItsCodeAndTheFormListsEmptyMandatoryFieldsAndUnequalPasswords()
        {
            Start();
            Item("lstNavigation", 4);
            Screen<AddNewCustomerView>();
            // Inputs 12 and 13 get different passwords and the mandatory inputs stay empty. The
            // alert therefore lists Name, Address, the password mismatch and Last name, joined by
            // CRLF.
            Fill((12, "one"), (13, "two"));
            Tap("saveButton");
            Assert.Equal(string.Join("\r\n", "Name", "Address", "PasswordDoesNotMatch".Translate(), "Last name"), Answer("alert"));

            Fill((0, "Harbour Sports"), (1, "Kadestraat 12"), (13, "one"), (16, "de Vries"));
            // Input 11 is toggled on, and the one clickable plain TextView opens a date dialog.
            // These are saved as the Newsletter value True and the FirstVisit date in yyyyMMdd
            // digits.
            ActivityThread.Do(() => ActivityThread.Tap(Inputs()[11]));
            ActivityThread.Do(() => ActivityThread.Tap(All(ActivityThread.FindView("customerFormContent")).OfType<TextView>().Single(v => v.HasOnClickListeners && v is not Button && v is not EditText)));
            ActivityThread.Do(() => ActivityThread.Dialogs.Last().Answer("2027-01-15"));
            Tap("saveButton");
            Screen<CustomerDetailsView>();
            Assert.Equal("Harbour Sports", Until(() => Text("customerName") is { Length: > 0 } t ? t : null));
            // A customer created on the device gets a code starting with N.
            Assert.StartsWith("N", Text("customerCode"));
            var saved = Newtonsoft.Json.JsonConvert.SerializeObject(Customers.GetCustomerByCode(Text("customerCode")).Result);
            Assert.Matches("\"Newsletter\"[^}]*\"Value\":\"True\"", saved);
            Assert.Matches("\"FirstVisit\"[^}]*\"Value\":\"20270115\"", saved);
        }

        [Fact]
        public void EditingACustomerShowsItsValuesAndSavesThemUnderItsCode()
        {
            OpenDetails(1);
            Until(() => Texts("item_detail_actions_container") is { Length: 3 } t ? t : null);
            Menu("menu_edit");
            Screen<AddNewCustomerView>();
            // Edit opens the same form filled with the customer's values at inputs 0, 1 and 16.
            Assert.Equal(("Beach Store", "Zeedijk 5", "Peeters"), OnMainThread(() => Inputs() is { } i ? (((EditText)i[0]).Text, ((EditText)i[1]).Text, ((EditText)i[16]).Text) : default));

            Fill((0, "Beach Store Oostende"));
            Tap("saveButton");
            Screen<CustomerDetailsView>();
            // The new name is saved under the existing code C002 rather than as a new customer.
            Assert.Equal("Beach Store Oostende", Customers.GetCustomerByCode("C002").Result.Name);
        }

        /// <summary>Takes a picture of the card with the new-customer form's camera.</summary>
        private void PhotographCard(string picture)
        {
            Start();
            Item("lstNavigation", 4);
            Screen<AddNewCustomerView>();
            Menu("menu_camera");
            Screen<TakePictureView>();
            // Camera.Shown is set before the tap so that the picture taken is this file.
            Android.Hardware.Camera.Shown = picture;
            Tap("takePictureButton");
        }

        [Fact]
        public void ABusinessCardsReadLinesFillTheFormFieldsTheyWereAssignedTo()
        {
            PhotographCard(Path.Combine(AppContext.BaseDirectory, "BusinessCard.png"));
            Screen<BusinessCardCheckView>();
            // More than eight read lines must appear before the company name is looked for.
            Assert.Contains("Harbour Sports B.V.", Until(() => Texts("ocrFields") is { Length: > 8 } t ? t : null));
            Tap("saveButton");

            Screen<AddNewCustomerView>();
            var inputs = Until(() => Inputs() is { Length: > 16 } all && ((EditText)all[0]).Text.Length > 0 ? all : null);
            // Saving the check puts each line into the input it was assigned to: name, address,
            // postal code, e-mail and phone at inputs 0, 1, 2, 17 and 18.
            Assert.Equal(new[] { "Harbour Sports B.V.", "Kadestraat 12", "3011 AB", "anna@harboursports.nl", "+31 10 123 4567" },
                OnMainThread(() => new[] { 0, 1, 2, 17, 18 }.Select(i => ((EditText)inputs[i]).Text).ToArray()));
        }

        [Fact]
        public void EachReadTypeIsOfferedItsFieldUnknownOrHiddenOnesNoneAndABlankCardHasNoResults()
        {
            PhotographCard(Path.Combine(AppContext.BaseDirectory, "BusinessCard.png"));
            var check = Screen<BusinessCardCheckView>();
            var fields = Until(() => check.ViewModel.Fields is { Count: > 8 } f ? f : null);
            // Target gives the field name chosen for a read line. Lines with no fitting field,
            // such as the job title, city and website, get "...".
            string Target(string text) => fields.Single(f => f.TextValue == text).SelectedValue.Name;
            Assert.Equal(("Name (Customer)", "E-mail (MainContactPerson)", "Postal code (VisitAddress)"), (Target("Harbour Sports B.V."), Target("anna@harboursports.nl"), Target("3011 AB")));
            Assert.Equal(new[] { "...", "...", "..." }, new[] { Target("Sales Manager"), Target("Rotterdam"), Target("www.harboursports.nl") });

            PhotographCard(Path.Combine(AppContext.BaseDirectory, "BlankCard.png"));
            // A blank card yields no results, so the analyzer error and the no-results text come
            // together in one alert.
            Assert.Equal("Erroranalyzer".Translate() + "\r\n" + "ErrorNoAnalyzedResults".Translate(), Answer("alert"));
        }

        [Fact]
        public void ACreditCardNeedsANameAndNumberIsShownMaskedAndIsRemoved()
        {
            OpenDetails(0);
            Action(0);
            Assert.NotNull(Screen<CreditCardView>());
            // Manual entry checks the name before the number, so each save reports only the first
            // missing field.
            Tap("fillManual");
            Screen<CreditCardFormView>();
            Tap("saveButton");
            Assert.Equal("NameMustBeFilledIn".Translate(), Answer("alert"));
            Type("Name", "Ann Smit");
            Tap("saveButton");
            Assert.Equal("CreditCardNumberMustBeFilledIn".Translate(), Answer("alert"));

            Type("CreditCardNumber", "4111 1111 1111 1111");
            Type("CvcCode", "123");
            Tap("saveButton");
            Screen<CreditCardView>();
            // Only the last four digits stay readable; the rest are masked in groups of four.
            Assert.Equal("**** **** **** 1111", Until(() => Text("creditCardNumber") is { Length: > 0 } t ? t : null));

            Tap("removeCreditCard");
            Answer("confirm");
            // After removal is confirmed, linearLayout becomes visible again, which the test takes
            // as the card being gone.
            Assert.NotNull(Until(() => OnMainThread(() => ActivityThread.FindView("linearLayout").Visibility) == ViewStates.Visible ? "removed" : null));
        }

        [Fact]
        public void CustomersCreatedOfflineAreListedDeletedAndSentFromTheConnectionSettings()
        {
            // While offline, each saved customer goes into the offline queue instead of to the
            // server.
            Start(online: false);
            foreach (var name in new[] { "Harbour Sports", "Dune Surf" })
            {
                Item("lstNavigation", 4);
                Screen<AddNewCustomerView>();
                Fill((0, name), (1, "Kadestraat 12"), (16, "de Vries"));
                Tap("saveButton");
                Screen<CustomerDetailsView>();
            }

            // A yes/no left alone is sent as shown; leaving an edit of the customer keeps it.
            Assert.Matches("\"Newsletter\"[^}]*\"Value\":\"False\"", Newtonsoft.Json.JsonConvert.SerializeObject(Customers.GetOfflineNewCustomers().Result.Single(c => c.Name == "Dune Surf")));
            Menu("menu_edit");
            Screen<AddNewCustomerView>();
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Answer("confirm");
            Screen<CustomerDetailsView>();

            Item("lstNavigation", 8);
            Screen<SettingsView>();
            // The settings screen counts both queued customers.
            Assert.Equal("ShowNumberOf".Translate(2), Until(() => Text("ShowOfflineNewCustomers") is { Length: > 0 } t ? t : null));
            Tap("ShowOfflineNewCustomers");
            Screen<OfflineNewCustomersView>();
            Until(() => Texts("offlineCustomerList") is { Length: > 0 } t ? t : null);
            // A long press on the second row asks to delete it, and confirming leaves one queued
            // customer.
            ActivityThread.Do(() => ActivityThread.Hold(((ViewGroup)ActivityThread.FindView("offlineCustomerList")).Children[1]));
            Answer("confirm");
            Assert.Equal("deleted", Until(() => Customers.GetOfflineNewCustomersCount() == 1 ? "deleted" : null));

            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<SettingsView>();
            Tap("SendOfflineNewCustomers");
            // Sending while still offline is refused with an alert and leaves no dialog open. Once
            // online, the queue empties and exactly one customer with an N code is in the loaded
            // list.
            Assert.Equal("OfflineModeEnabled".Translate(), Answer("alert"));
            Assert.Empty(Acr.UserDialogs.UserDialogs.Open.ToList());
            ActivityThread.Do(() => Settings.ConnectionSettings.OnlineMode = true);
            Tap("SendOfflineNewCustomers");
            Assert.Equal("sent", Until(() => Customers.GetOfflineNewCustomersCount() == 0 ? "sent" : null));
            Assert.Single(Customers.LoadCustomersAsync().Result, c => c.Code.StartsWith("N"));
        }
    }
}
