/*
 * Tests storing, sending and restoring orders through the app's screens and services. OpenOrder
 * seeds and launches the app, builds an order of A100 on the activity thread (for a customer, and
 * on a second order type when asked) and opens the order screen. Store taps store and either
 * returns the refusal alert or chooses complete or incomplete. Stored reads one status's stored
 * orders, blocking on the service. Sends through the app stop at the licence check, so two tests
 * post an order to the server directly and then record it as sent.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Ixrono.App4Sales.Client.Core.Dtos;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Requests;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>Storing and sending orders, which the licence check stops here, the send behind that check, and the stored orders.</summary>
    [Collection("Server")]
    public class StoredOrderTests
    {
        /// <summary>
        /// Shared server fixture, used only to seed the data folder.
        /// </summary>
        private readonly ServerFixture _server;

        public StoredOrderTests(ServerFixture server)
        {
            _server = server;
        }

        private static IOrderService Orders => Mvx.IoCProvider.Resolve<IOrderService>();

        private static ISettingsService Settings => Mvx.IoCProvider.Resolve<ISettingsService>();

        /// <summary>Starts on the seeded data with an order of A100 for a customer (none for null), on the order screen.</summary>
        private OrderView OpenOrder(string customerCode = "C002", string orderType = null)
        {
            Launch(Seeded(_server));
            Screen<MainView>();
            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            // A null customer code leaves the order without a customer, for the refusal test.
            var customer = customerCode == null ? null : Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode(customerCode).Result;
            ActivityThread.Do(async () =>
            {
                if (customer != null)
                {
                    await Orders.ChangeCustomer(customer);
                }

                // For a second type, multiple order types are allowed and a line of 1 goes on the
                // current order before switching. Two orders are then open, and the line of 2
                // below lands on the new type.
                if (orderType != null)
                {
                    Settings.OrderSettings.AllowMultipleOrderTypes = true;
                    await Orders.AddOrderLine(tee, 1, null, null);
                    await Orders.ChangeOrCreateOrderType(Settings.OrderSettings.OrderTypes.First(t => t.Name == orderType), customer);
                }

                // Every order gets a line of 2 of A100, on whichever order type is active.
                await Orders.AddOrderLine(tee, 2, null, null);
            });
            Item("lstNavigation", 1);
            // Entry 1 of the navigation opens the order screen.
            return Screen<OrderView>();
        }

        private static string Store(string button)
        {
            Tap("storeButton");
            // An open dialog while still on the order screen means the store was refused; its text
            // is returned.
            if (ActivityThread.Top is OrderView && Acr.UserDialogs.UserDialogs.Open.ToList().Any())
            {
                return Answer("alert");
            }

            Screen<StoreOrderView>();
            Tap(button);
            // After a choice the app returns to the order screen, and null tells the caller the
            // store went through.
            Until(() => ActivityThread.Top as OrderView);
            return null;
        }

        /// <summary>
        /// .Result blocks the test thread until the stored orders are read.
        /// </summary>
        private static List<StoredOrder> Stored(OrderStatus status) => Orders.GetStoredOrders(status).Result;

        [Fact]
        public void StoringMovesTheOrderToTheStoredOrdersAsCompleteOrIncomplete()
        {
            OpenOrder();
            Store("completeButton");
            Assert.True(Eventually(() => Stored(OrderStatus.Completed).Count == 1));
            // A completed store empties the current order.
            Assert.Empty(OnMainThread(() => Orders.Order.OrderLines));

            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C002").Result;
            // A new order for the same customer is built for the incomplete choice.
            ActivityThread.Do(async () =>
            {
                await Orders.ChangeCustomer(customer);
                await Orders.AddOrderLine(tee, 1, null, null);
            });
            Store("incompleteButton");
            // Incomplete is kept under the Stored status.
            Assert.True(Eventually(() => Stored(OrderStatus.Stored).Count == 1));
        }

        [Fact]
        public void AnOrderIsOnlyStoredWithLinesACustomerAndTheMandatoryFields()
        {
            OpenOrder(customerCode: null);
            // Without a customer, the store is refused first.
            Assert.Equal("NoCustomerSelected".Translate(), Store("completeButton"));

            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C002").Result;
            ActivityThread.Do(async () => await Orders.ChangeCustomer(customer));
            // Waits for the customer before checking the next rule.
            Until(() => Orders.Customer != null ? "chosen" : null);
            // Each mandatory field is switched on alone, its refusal read, then switched off again
            // before the next check.
            ActivityThread.Do(() => Settings.UserSettings.YourReferenceMandatory = true);
            Assert.Equal("YourReferenceMandatory".Translate(), Store("completeButton"));
            ActivityThread.Do(() => (Settings.UserSettings.YourReferenceMandatory, Settings.UserSettings.NotesMandatory) = (false, true));
            Assert.Equal("NotesMandatory".Translate(), Store("completeButton"));
            ActivityThread.Do(() => Settings.UserSettings.NotesMandatory = false);

            // A signature is saved, then the quantity changes, so a new signature is required.
            ActivityThread.Do(() => Orders.SaveSignature("c2lnbmVk", new[] { new System.Drawing.PointF(1, 1) }));
            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            ActivityThread.Do(async () => await Orders.UpdateQuantity(tee));
            Assert.Equal("NewSignatureRequired".Translate("Order"), Store("completeButton"));

            // With the lines removed, the store is refused for having no lines.
            ActivityThread.Do(() => Orders.DeleteOrderLines(Orders.Order.OrderLines.Select(l => l.Id).ToList()));
            Assert.Equal("NoOrderLines".Translate("Order"), Store("completeButton"));
        }

        [Fact]
        public void SendingTheOrderStopsAtTheLicenceCheckAndTheOrderStays()
        {
            OpenOrder();
            Tap("sendButton");
            // The send asks for confirmation first, naming the order type.
            Assert.Equal("ConfirmSendOrder".Translate("Order"), Answer("confirm"));

            // The confirmed send stops at the licence check.
            Assert.Equal("LicenseExpired".Translate(), Answer("alert"));
            // The order keeps its single line, and nothing is marked as sent to the back office.
            Assert.Single(OnMainThread(() => Orders.Order.OrderLines));
            Assert.Empty(Stored(OrderStatus.SendToBackoffice));
        }

        [Fact]
        public async Task AnOrderSentBehindTheLicenceCheckShowsOnTheSentTabAndInTheHistory()
        {
            OpenOrder("C003");
            // Order and customer are read on the main thread.
            var (order, customer) = OnMainThread(() => (Orders.Order, Orders.Customer));
            // A JSON round trip copies the customer, so clearing Code leaves the order's customer
            // as it was; without a code it is sent as a new customer.
            var newCustomer = Newtonsoft.Json.JsonConvert.DeserializeObject<Customer>(Newtonsoft.Json.JsonConvert.SerializeObject(customer));
            newCustomer.Code = null;
            await Mvx.IoCProvider.Resolve<IRealTimeDataService>().SendNewCustomer(newCustomer);
            var request = OrderDto.GetRequest(order, customer, "rep", customer.LanguageCode, Settings.OrderSettings);
            // The order is posted straight to the send route, skipping the app's licence check,
            // and takes the order number from the server's answer.
            order.OrderNumber = (await Mvx.IoCProvider.Resolve<IRestService>().Post<SendOrderResponse>(Routes.SendOrder, request)).OrderNumber;
            // Stored as SendToBackoffice, the order is then listed under Sent.
            ActivityThread.Do(async () => await Orders.StoreOrder(order, customer, OrderStatus.SendToBackoffice));
            Assert.True(Eventually(() => Stored(OrderStatus.Sent).Count == 1));

            Item("lstNavigation", 2);
            Screen<StoredOrdersView>();
            // Tab 2 of the stored orders is Sent.
            Item("savedOrdersTabs", 2);
            Assert.Equal("Corner Shop", Until(() => Text("customerName") is { Length: > 0 } t ? t : null));
            // The history list first shows the entry for orders sent from this device.
            Item("lstNavigation", 7);
            Until(() => ActivityThread.Top is FlexibleListView && Text("description") == "Sent from this device" ? "history" : null);
            Item("sourceList", 0);
            // Opening that entry lists the customer.
            Assert.Equal("Corner Shop", Until(() => Text("description") is { Length: > 0 } t && t != "Sent from this device" ? t : null));
            Item("sourceList", 0);
            // The amount is the order total formatted as N2 in the current culture.
            Assert.Equal(order.Total.ToString("N2"), Until(() => Text("amount") is { Length: > 0 } t ? t : null));
        }

        [Fact]
        public void AllOpenOrderTypesAreSentTogetherAndEachHasItsTab()
        {
            OpenOrder(orderType: "Quotation");
            // Each open order type has its own tab.
            Assert.Equal(new[] { "Order", "Quotation" }, Until(() => Texts("orderTypeTabs").Length == 2 ? Texts("orderTypeTabs") : null));

            // With the types not sent separately, a single send asks for all open orders together.
            ActivityThread.Do(() => Settings.OrderSettings.SendOrderTypesSeparate = false);
            Tap("sendButton");
            Assert.Equal("ConfirmSendAllOrders".Translate(), Answer("confirm"));
            Screen<SendOrdersProgressView>();
            // The progress list shows one licence error per order, so two.
            Assert.Equal(new[] { "LicenseExpired".Translate(), "LicenseExpired".Translate() }, Until(() => Texts("recyclerView").Count(t => t == "LicenseExpired".Translate()) == 2 ? Texts("recyclerView").Where(t => t == "LicenseExpired".Translate()).ToArray() : null));
        }

        [Fact]
        public void StoredOrdersListEachStatusAndSendAllShowsEachOrdersResult()
        {
            OpenOrder();
            Store("completeButton");
            Item("lstNavigation", 2);
            Screen<StoredOrdersView>();
            // Each tab shows its status and count; only the completed order exists.
            Assert.Equal(new[] { "Completed (1)", "Incomplete (0)", "Sent (0)", "Deleted (0)" }, Until(() => Texts("savedOrdersTabs") is { Length: 4 } t ? t : null));
            Assert.Equal("Beach Store", Until(() => Text("customerName") is { Length: > 0 } t ? t : null));

            Menu("menu_send");
            // Sending completed orders asks for confirmation and then shows each order's result.
            Assert.Equal("ConfirmSendCompletedOrders".Translate(), Answer("confirm"));
            Screen<SendOrdersProgressView>();
            Assert.Equal("Results".Translate(), Until(() => Text("progressTitle") == "Results".Translate() ? Text("progressTitle") : null));
            Assert.Equal("LicenseExpired".Translate(), Text("orderError"));
        }

        [Fact]
        public void AStoredOrderIsRestoredOnlyIntoAnEmptyOrderAndDeletedToTheDeletedOrders()
        {
            OpenOrder();
            Store("incompleteButton");
            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            // A new line makes the current order non-empty, so the restore is refused.
            ActivityThread.Do(async () => await Orders.AddOrderLine(tee, 5, null, null));
            Until(() => Orders.GetOrderLine("A100") != null ? "added" : null);
            Item("lstNavigation", 2);
            Screen<StoredOrdersView>();
            // Tab 1 holds the incomplete orders.
            Item("savedOrdersTabs", 1);
            Item("RecyclerView", 0);
            Screen<RestoreOrderView>();
            // The send button is hidden for this stored order.
            Assert.Equal(Android.Views.ViewStates.Gone, OnMainThread(() => ActivityThread.FindView("sendButton").Visibility));

            Tap("restoreButton");
            Assert.Equal("RestoreOrderNotAllowed".Translate(), Answer("alert"));
            Tap("deleteButton");
            // The delete is confirmed.
            Answer("confirm");
            Assert.True(Eventually(() => Stored(OrderStatus.Deleted).Count == 1));
            Assert.Single(Stored(OrderStatus.Deleted));
            // The order is moved to Deleted, not copied: one deleted and no stored order remain.
            Assert.Empty(Stored(OrderStatus.Stored));
        }

        [Fact]
        public async Task AnOrderThatAlreadyHasANumberIsMovedAndNotSentAgain()
        {
            OpenOrder();
            // The StoredOrder is built from the current order on the main thread and stored as
            // completed.
            var stored = OnMainThread(() => new StoredOrder(Orders.Order, Orders.Customer, OrderStatus.Completed));
            ActivityThread.Do(async () => await Orders.StoreOrder(stored.Order, stored.Customer, OrderStatus.Completed));
            Assert.True(Eventually(() => Stored(OrderStatus.Completed).Count == 1));
            // The number is set on that same object after storing, so the handler sees an order
            // that already has one.
            stored.Order.OrderNumber = "SO-1";

            // The handler is called directly, without the progress screen.
            var result = await SendOrderHandler.SendOrder(stored);

            Assert.Equal("SO-1", result.OrderNumber);
            Assert.False(result.HasError);
            // The order keeps SO-1, reports no error, and is moved to Sent without another send.
            Assert.Single(Stored(OrderStatus.Sent));
        }
    }
}
