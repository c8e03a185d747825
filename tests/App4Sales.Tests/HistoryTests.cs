/*
 * Drives the order history, its documents and the server's push commands end to end against the
 * shared server fixture, using the Device helpers to launch, tap and poll. Each test launches on
 * data seeded from the server, waits for the main screen, then opens side-menu entry 7 and steps
 * from customer to order to lines by list index. Because every list loads asynchronously, each tap
 * waits for the expected rows before the next one. Orders are created directly through the
 * resolved IOrderService on the UI thread, then the test polls until the stored state or the
 * screen matches. The push test posts commands to the server's RPC endpoint and reads back what
 * the device uploaded.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Android.App;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>The order history the server answers by layout, its documents, the orders sent from the device, and the commands the server pushes.</summary>
    [Collection("Server")]
    public class HistoryTests
    {
        /// <summary>
        /// Injected by xUnit for the "Server" collection and shared by its tests; provides the
        /// server Url and the source for the seeded launch data.
        /// </summary>
        private readonly ServerFixture _server;

        public HistoryTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Resolved from the MvvmCross container on every access rather than cached, so it always
        /// returns whatever service the container holds at that moment.
        /// </summary>
        private static IOrderService Orders => Mvx.IoCProvider.Resolve<IOrderService>();

        /// <summary>
        /// Every test calls this before navigating, because the side menu and its lists exist only
        /// once MainView is on screen.
        /// </summary>
        private void Start()
        {
            Launch(Seeded(_server));
            Screen<MainView>();
        }

        /// <summary>Waits for the rows of the list on screen, each its description; other tests' orders may add customers after Shop One.</summary>
        private static string[] Rows(Func<string[], bool> ready) => Until(() => ActivityThread.Top is FlexibleListView
            && ActivityThread.FindViews("description").Select(v => ((Android.Widget.TextView)v).Text).ToArray() is { } rows && ready(rows) ? rows : null);

        /// <summary>
        /// Used after a search, for example Rows(1) waits until the filter has narrowed the list to
        /// a single row.
        /// </summary>
        private static string[] Rows(int count) => Rows(rows => rows.Length == count);

        /// <summary>
        /// The customer list also has two rows ("Sent from this device" and Shop One), so the
        /// length alone can't tell the lists apart. The first row being SO-0901 proves the orders
        /// have replaced the customers.
        /// </summary>
        private static string[] ShopOneOrders() => Rows(rows => rows.Length == 2 && rows[0] == "SO-0901");

        /// <summary>
        /// Keeps only the first two rows, which are the device's own entry and Shop One. This lets
        /// exact comparisons ignore customers that other tests add later in the list.
        /// </summary>
        private static string[] Customers() => Rows(rows => rows.Contains("Shop One")).Take(2).ToArray();

        /// <summary>Order history → Shop One → its order SO-0901.</summary>
        private void OpenHistoricOrder()
        {
            // Menu index 7 is "Order history", and sourceList index 1 is Shop One because index 0
            // is the "Sent from this device" entry.
            Start();
            Item("lstNavigation", 7);
            Customers();
            Item("sourceList", 1);
            ShopOneOrders();
            Item("sourceList", 0);
            Screen<OrderLinesView>();
        }

        [Fact]
        public void TheHistoryGoesFromCustomersToTheirOrdersToAnOrdersLinesAndTotals()
        {
            Start();
            Item("lstNavigation", 7);
            Assert.Equal(new[] { "Sent from this device", "Shop One" }, Customers());
            Item("sourceList", 1);
            Assert.Equal(new[] { "SO-0901", "SO-0902" }, ShopOneOrders());
            Item("sourceList", 0);

            Screen<OrderLinesView>();
            // Waits for exactly two item codes, because the line list fills after the screen
            // appears.
            Assert.Equal(new[] { "A100", "B200" }, Until(() => ActivityThread.FindViews("itemCode").Select(v => ((Android.Widget.TextView)v).Text).ToArray() is { Length: 2 } c ? c : null));
            // For this historic order the subtotal and total are both € 83.58, and the attachments
            // button counts the order's two documents.
            Assert.Equal(("€ 83.58", "€ 83.58", "Attachments".Translate() + " (2)"), (Text("subTotal"), Text("total"), Text("attachmentsButton")));
        }

        [Fact]
        public void TheCustomersAreSearchedOnTheServerTheOrdersLocallyAndOfflineTheHistoryOnlySaysSo()
        {
            Start();
            Item("lstNavigation", 7);
            Customers();
            // Typing "one" narrows the customers to Shop One, so index 0 then opens its orders.
            Search("one");
            Assert.Equal(new[] { "Shop One" }, Rows(1));
            Item("sourceList", 0);
            ShopOneOrders();
            // Of Shop One's two orders, only SO-0902 matches "samples".
            Search("samples");
            Assert.Equal(new[] { "SO-0902" }, Rows(1));

            // Turns online mode off on the UI thread. Reopening the history then shows only the
            // offline message in "message" and no description rows.
            ActivityThread.Do(() => Mvx.IoCProvider.Resolve<ISettingsService>().ConnectionSettings.OnlineMode = false);
            Item("lstNavigation", 7);
            Assert.Equal("OfflineModeEnabled".Translate(), Until(() => ActivityThread.Top is FlexibleListView && Text("message") is { Length: > 0 } t ? t : null));
            Assert.Empty(ActivityThread.FindViews("description"));
        }

        [Fact]
        public void TheOrdersSentFromTheDeviceAreListedByCustomerAndThenEach()
        {
            Start();
            // The lookups block on .Result. C002 is the customer shown below as Beach Store.
            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C002").Result;
            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            // Builds an order of 3 × A100 with reference "Beach opening" and stores it as Sent.
            // The stored count is then polled, because these steps run inside the UI-thread
            // lambda.
            ActivityThread.Do(async () =>
            {
                await Orders.ChangeCustomer(customer);
                await Orders.AddOrderLine(tee, 3, null, null);
                Orders.Order.YourReference = "Beach opening";
                await Orders.StoreOrder(Orders.Order, customer, OrderStatus.Sent);
            });
            Assert.True(Eventually(() => Orders.GetStoredOrders(OrderStatus.Sent).Result.Count == 1));

            Item("lstNavigation", 7);
            Customers();
            // Index 0 is the "Sent from this device" group. It lists each customer with a sent
            // order, here only Beach Store with a count of 1.
            Item("sourceList", 0);
            Assert.Equal(new[] { "Beach Store" }, Rows(1));
            Assert.Equal("OrdersWithCount".Translate(1), Text("lowerDescription"));
            Item("sourceList", 0);
            // The second tap opens that customer's orders. The wait is for the single row that no
            // longer reads Beach Store, which is the order itself.
            Rows(rows => rows.Length == 1 && rows[0] != "Beach Store");
            // The order row shows its YourReference as the lower description, and the toolbar
            // title names the customer.
            Assert.Equal("Beach opening", Until(() => Text("lowerDescription") is { Length: > 0 } t ? t : null));
            Assert.Equal("HistoryFor".Translate() + " Beach Store", Text("toolbar_title"));
        }

        [Fact]
        public void AHistoricOrderIsCopiedOnlyIntoAnEmptyOrder()
        {
            OpenHistoricOrder();
            // A subtotal longer than one character means the totals have loaded, so the copy
            // button acts on a loaded order.
            Until(() => Text("subTotal") is { Length: > 1 } t ? t : null);
            Tap("copyOrderButton");
            Assert.Equal("CopyOrder".Translate(), Answer("confirm"));
            Screen<OrderView>();
            // Copying SO-0901 into the empty current order gives two lines totalling 10 items, for
            // Shop One.
            Assert.Equal("10", Until(() => Orders.Order.OrderLines.Count == 2 ? Orders.Order.OrderLines.Sum(l => l.Quantity).ToString("0") : null));
            Assert.Equal("Shop One", OnMainThread(() => Orders.Customer?.Name));

            // Repeats the copy from SO-0902 (orders index 1) while the current order still holds
            // the copied lines. This time only the AlreadyItemsOnOrder alert appears.
            Item("lstNavigation", 7);
            Customers();
            Item("sourceList", 1);
            ShopOneOrders();
            Item("sourceList", 1);
            Screen<OrderLinesView>();
            Until(() => Text("subTotal") is { Length: > 1 } t ? t : null);
            Tap("copyOrderButton");
            Assert.Equal("AlreadyItemsOnOrder".Translate(), Answer("alert"));
        }

        [Fact]
        public void DocumentsOpenInAnotherAppFromTheOrderAndTheCustomerCard()
        {
            OpenHistoricOrder();
            Until(() => Text("subTotal") is { Length: > 1 } t ? t : null);
            Tap("attachmentsButton");
            Screen<AttachmentListView>();
            // The order has two documents. Opening the second hands SO-0901-invoice.pdf with type
            // application/pdf to another app, recorded as the last intent.
            Assert.Equal(new[] { "Delivery note", "Invoice" }, Until(() => Texts("attachmentsList") is { Length: 2 } t ? t : null));
            Item("attachmentsList", 1);
            Assert.EndsWith("SO-0901-invoice.pdf application/pdf", Until(() => Intents().LastOrDefault()));

            // Goes back to the order lines, then menu index 3 opens Customers to reach Shop One's
            // card.
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<OrderLinesView>();
            Item("lstNavigation", 3);
            Screen<CustomersView>();
            Until(() => Texts("list").Contains("Shop One") ? "loaded" : null);
            Item("list", 0);
            Screen<CustomerDetailsView>();
            // Action(2) opens the customer's entity details.
            Action(2);
            Screen<EntityDetailsView>();
            // The fields alternate label and value, so eight entries are four pairs, ending with
            // Shop One's order count of 2.
            Assert.Equal(new[] { "Code", "C001", "VisitAddress", "Main st 1, Utrecht", "DeliveryAddress", "Dock 3, Utrecht", "Orders", "2" }, Until(() => Texts("fields") is { Length: 8 } t ? t : null));
            Tap("attachmentsButton");
            // The customer card's own attachment opens Dashboard.pdf. The intents are filtered by
            // name because the invoice intent is still in the list.
            Assert.EndsWith("Dashboard.pdf application/pdf", Until(() => Intents().LastOrDefault(i => i.Contains("Dashboard"))));
        }

        /// <summary>
        /// Posts the parameters as a JSON array of strings, so Push("ReadOrders", "5") sends ["5"]
        /// to /Rpc/rep/ReadOrders. It returns the success flag instead of throwing, so Eventually
        /// can retry until the channel accepts it.
        /// </summary>
        private bool Push(string command, params string[] parameters)
        {
            using var client = new HttpClient();
            var body = new StringContent("[" + string.Join(",", parameters.Select(p => $"\"{p}\"")) + "]", Encoding.UTF8, "application/json");
            return client.PostAsync($"{_server.Url}/Rpc/rep/{command}", body).Result.IsSuccessStatusCode;
        }

        /// <summary>
        /// Returns, as raw text, what the server has received from the device for the given kind.
        /// That endpoint requires Basic authorization as the rep user.
        /// </summary>
        private string Received(string kind)
        {
            using var client = new HttpClient();
            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("rep:secret")));
            return client.GetStringAsync($"{_server.Url}/Received/{kind}").Result;
        }

        [Fact]
        public void PushedCommandsUploadTheLogsAndOrdersAndRemoveTheStoredOrdersOfAStatus()
        {
            Start();
            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C002").Result;
            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            // Stores two Completed orders, the first numbered SO-7001 and the second with no
            // number. After each store the test waits for the stored count to reach 1 and then 2.
            foreach (var (number, stored) in new[] { ("SO-7001", 1), (null, 2) })
            {
                ActivityThread.Do(async () =>
                {
                    await Orders.ChangeCustomer(customer);
                    await Orders.AddOrderLine(tee, 1, null, null);
                    Orders.Order.OrderNumber = number;
                    await Orders.StoreOrder(Orders.Order, customer, OrderStatus.Completed);
                });
                Assert.True(Eventually(() => Orders.GetStoredOrders(OrderStatus.Completed).Result.Count == stored));
            }

            // The push channel answers 404 until the device has joined it.
            Assert.True(Eventually(() => Push("ReadOrders", ((int)OrderStatus.Completed).ToString())));
            // ReadOrders for the Completed status makes the device upload its stored orders, and
            // the numbered one shows up under UploadFiles.
            Assert.True(Eventually(() => Received("UploadFiles").Contains("SO-7001")));
            // The log request names today's date as yyyyMMdd. The uploaded log data is recognised
            // by its "DeviceId" field.
            Push("ReadLogFiles", DateTime.Now.ToString("yyyyMMdd"));
            Assert.True(Eventually(() => Received("LogFiles").Contains("\"DeviceId\"")));

            // Removes only the Completed orders that have an order number, so the unnumbered one
            // remains. RemoveSavedOrders then clears that status entirely.
            Push("RemoveSavedOrdersWithOrderNumber", ((int)OrderStatus.Completed).ToString());
            Assert.True(Eventually(() => Orders.GetStoredOrders(OrderStatus.Completed).Result.Count == 1));
            Assert.Null(Orders.GetStoredOrders(OrderStatus.Completed).Result.Single().Order.OrderNumber);
            Push("RemoveSavedOrders", ((int)OrderStatus.Completed).ToString());
            Assert.True(Eventually(() => Orders.GetStoredOrders(OrderStatus.Completed).Result.Count == 0));
        }
    }
}
