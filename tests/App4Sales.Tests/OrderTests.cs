/*
 * Exercises the current order end to end on data seeded from the shared server: its screen, lines,
 * customer, options, notes, contacts, addresses, attachments and signature. OpenOrder launches the
 * app, adds two lines through the resolved IOrderService on the UI thread, optionally after
 * choosing a customer, then opens menu entry 1 and waits for the line list. MoreOptions opens the
 * options screen, and most option actions return to OrderView when done. Assertions read the
 * service's order state or the views on the main thread. Because saves and screen changes are
 * asynchronous, each step first waits for its screen or value.
 */
using System;
using System.IO;
using System.Linq;
using Android.App;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>The current order: its screen, its lines, customer, options, notes, contacts, addresses, attachments and signature.</summary>
    [Collection("Server")]
    public class OrderTests
    {
        private readonly ServerFixture _server;

        public OrderTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Resolved anew on each access from the MvvmCross container instead of being kept in a
        /// field.
        /// </summary>
        private static IOrderService Orders => Mvx.IoCProvider.Resolve<IOrderService>();

        /// <summary>Starts on the seeded data with lines for B200 (6) then A100 (2), optionally for a customer, and opens the order.</summary>
        private OrderView OpenOrder(string customerCode = null)
        {
            Launch(Seeded(_server));
            Screen<MainView>();
            var items = Mvx.IoCProvider.Resolve<IItemService>();
            // B200 is added first with 6 and A100 second with 2, so the list shows B200 then A100
            // until it is re-sorted.
            var (bag, tee) = (items.GetItemByCode("B200").Result, items.GetItemByCode("A100").Result);
            var customer = customerCode == null ? null : Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode(customerCode).Result;
            ActivityThread.Do(async () =>
            {
                // The customer is changed before the lines are added, so the lines are priced for
                // that customer from the start.
                if (customer != null)
                {
                    await Orders.ChangeCustomer(customer);
                }

                await Orders.AddOrderLine(bag, 6, null, null, disableOutstandingItems: true);
                await Orders.AddOrderLine(tee, 2, null, null);
            });
            // Menu index 1 is Order, and the wait for rows ensures the lines are rendered before
            // any test reads them.
            Item("lstNavigation", 1);
            var order = Screen<OrderView>();
            Until(() => Texts("OrderLinesRecyclerView").Length > 0 ? "lines" : null);
            return order;
        }

        /// <summary>Taps "More" and waits for the options screen, which opens after the order is saved.</summary>
        private static void MoreOptions()
        {
            Tap("moreOptionsButton");
            Screen<OrderOptionsView>();
        }

        /// <summary>
        /// Reads the codes once on the main thread without waiting, so callers that expect a change
        /// wrap it in Until.
        /// </summary>
        private static string[] LineCodes() => OnMainThread(() => ActivityThread.FindViews("itemCode").Select(v => ((Android.Widget.TextView)v).Text).ToArray());

        [Fact]
        public void TheOrderShowsItsLinesCustomerAndTotalsWithVatAndShipping()
        {
            // C001 is Shop One, whose delivery address and contact appear on the order.
            OpenOrder("C001");

            Assert.Equal(new[] { "B200", "A100" }, LineCodes());
            Assert.Contains("Total", Texts("propertiesTable"));
            Assert.Equal(("Shop One", "Dock 3, Utrecht", "Ann Smit"), (Text("customerName"), Text("deliveryAddress"), Text("contactPerson")));
            Assert.Equal(new[] { "Order" }, Texts("orderTypeTabs"));
            // 6 x 21.60 / 1.21 and 2 x 10.89 on price list 1, less the customer's 5%; above the NL franco value of 100 but below
            // the user's 250, so 12.50 shipping; VAT 21% of the lines and of the shipping.
            Assert.NotNull(Until(() => Text("subTotal") == "€ 122.44" ? "discounted" : null));
            // The total is 122.44 + 12.50 + 28.34 = 163.28, where 28.34 is 21% of 134.94 (the
            // lines plus shipping).
            Assert.Equal(("€ 12.50", "€ 28.34", "€ 163.28"), (Text("shippingCosts"), Text("vat"), Text("total")));
        }

        [Fact]
        public void TheOrderDateIsPickedAndTheLinesSortedByTheOptionChosen()
        {
            OpenOrder();
            Tap("orderDateText");
            // The date dialog opens on today's date in yyyy-MM-dd. Answering with "2027-03-01"
            // sets OrderDate to that day.
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), OnMainThread(() => ActivityThread.Dialogs.Last().Title));
            ActivityThread.Do(() => ActivityThread.Dialogs.Last().Answer("2027-03-01"));
            Assert.Equal(new DateTime(2027, 3, 1), OnMainThread(() => Orders.Order.OrderDate));

            Menu("menu_filter");
            // Sort option 1 orders the lines by code, turning B200, A100 into A100, B200.
            Item("sortOptions", 1);
            Assert.NotNull(Until(() => LineCodes().SequenceEqual(new[] { "A100", "B200" }) ? "by code" : null));
        }

        [Fact]
        public void ALineOpensInThePopupAndALongPressSelectsLinesToDelete()
        {
            OpenOrder();
            // Tapping the second line (A100 with 2 items) opens AddToOrderView with that quantity.
            // Back returns to the order.
            Tap("itemCode", 1);
            Assert.Equal("2", Until(() => ActivityThread.Top is AddToOrderView && Text("quantityField") == "2" ? "2" : null));
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Screen<OrderView>();

            // Holding the first line starts the selection. After the pause, tapping the second
            // adds it, so the action mode title reads "2 Selected".
            ActivityThread.Do(() => ActivityThread.Hold(ActivityThread.FindViews("itemCode")[0]));
            System.Threading.Thread.Sleep(1100);
            Tap("itemCode", 1);
            var mode = OnMainThread(() => ActivityThread.Top.CurrentActionMode);
            Assert.Equal("2 " + "Selected".Translate(), mode.Title);

            // Editing both, their shared instruction is cleared.
            ActivityThread.Do(() => Orders.Order.OrderLines.ForEach(l => l.Instruction = "gift wrap"));
            // Edit opens both selected lines together, showing the instruction they share.
            // Clearing it, confirming and tapping Done sets every line's instruction to null.
            ActivityThread.Do(() => mode.Click(mode.Menu.FindItem(ActivityThread.ResourceId("@id/edit"))));
            Screen<EditMultiOrderLinesView>();
            Until(() => Text("instruction") == "gift wrap" ? "shown" : null);
            Tap("clearInstructions");
            Answer("confirm");
            System.Threading.Thread.Sleep(1100);
            Tap("doneButton");
            Assert.NotNull(Until(() => Orders.Order.OrderLines.All(l => l.Instruction == null) ? "cleared" : null));

            // The list's refresh after the edit ends the first selection; the next one starts after it.
            Until(() => ActivityThread.Top is OrderView { CurrentActionMode: null } view ? view : null);
            // A fresh selection of both lines, then Delete and confirming RemoveOrderLines, leaves
            // the order with no lines.
            ActivityThread.Do(() => ActivityThread.Hold(ActivityThread.FindViews("itemCode")[0]));
            System.Threading.Thread.Sleep(1100);
            Tap("itemCode", 1);
            mode = OnMainThread(() => ActivityThread.Top.CurrentActionMode);
            ActivityThread.Do(() => mode.Click(mode.Menu.FindItem(ActivityThread.ResourceId("@id/delete"))));
            Assert.Equal("RemoveOrderLines".Translate(), Answer("confirm"));
            Assert.NotNull(Until(() => Orders.Order.OrderLines.Count == 0 ? "deleted" : null));
        }

        [Fact]
        public void ACustomerChosenForTheOrderReplacesTheOtherAfterConfirmingAndDropsWhatItMayNotBuy()
        {
            OpenOrder("C002");
            // Tapping the customer name opens the customer's details, and back returns to the same
            // order.
            Tap("customerName");
            Screen<CustomerDetailsView>();
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Until(() => ActivityThread.Top as OrderView);

            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C003").Result;
            // Switching to C003 is done through the service. After it, no B200 line remains on the
            // order.
            ActivityThread.Do(() => _ = Orders.ChangeCustomer(customer));
            Assert.NotNull(Until(() => Orders.Customer?.Code == "C003" ? "changed" : null));
            Assert.Empty(OnMainThread(() => Orders.Order.OrderLines.Select(l => l.ItemCode).Where(c => c == "B200")));
        }

        [Fact]
        public void PicksAContactAndADeliveryAddressOrEntersNewOnes()
        {
            OpenOrder("C002");
            MoreOptions();
            Tap("changeContact");
            Screen<OrderChangeContactView>();
            Until(() => Texts("contactPersons").Contains("Els Maes") ? "listed" : null);
            // Index 1 is Els Maes, and choosing a contact returns straight to the order showing
            // that name.
            Item("contactPersons", 1);
            Assert.Equal("Els Maes", Until(() => ActivityThread.Top is OrderView && Text("contactPerson") == "Els Maes" ? "Els Maes" : null));

            MoreOptions();
            Tap("changeContact");
            Screen<OrderChangeContactView>();
            Tap("newContactPerson");
            Screen<OrderCreateContactView>();
            // A first name alone is rejected with the ContactPersonMandatory alert. Adding a last
            // name lets the save go through, and the new contact becomes the order's contact.
            Type("FirstName", "Piet");
            Tap("saveButton");
            Assert.Equal("ContactPersonMandatory".Translate(), Answer("alert"));
            Type("LastName", "Jansen");
            Tap("saveButton");
            Assert.Equal("Piet Jansen", Until(() => ActivityThread.Top is OrderView && Text("contactPerson") == "Piet Jansen" ? "Piet Jansen" : null));

            MoreOptions();
            Tap("changeDeliveryAddress");
            Screen<OrderChangeDeliveryAddressView>();
            // C002's two existing delivery addresses are listed before a new one is entered.
            Assert.Equal(new[] { "Havenlaan 2, 8400 Oostende, Belgium", "Kaai 9, 8400 Oostende, Belgium" }, Until(() => Texts("deliveryAddresses") is { Length: > 0 } a ? a : null));
            Tap("newDeliveryAddress");
            Screen<OrderCreateDeliveryAddressView>();
            Type("AddressLine1", "Dorpstraat 1");
            Type("City", "Brugge");
            // The spinner position is found by looking up the BE entry in its items source, so the
            // test doesn't depend on the list's order.
            Item("CountryValue", OnMainThread(() => ((MvvmCross.Platforms.Android.Binding.Views.MvxSpinner)ActivityThread.FindView("CountryValue")).ItemsSource
                .Cast<Ixrono.App4Sales.Client.Models.Country>().ToList().FindIndex(c => c.IsoCode == "BE")));
            Tap("saveButton");
            Assert.Equal("Dorpstraat 1, Brugge, Belgium", Until(() => ActivityThread.Top is OrderView && Text("deliveryAddress") == "Dorpstraat 1, Brugge, Belgium" ? "Dorpstraat 1, Brugge, Belgium" : null));
        }

        [Fact]
        public void TheOrderDiscountNotesAndPricesOfTheBackOfficeApplyToTheOrder()
        {
            OpenOrder();
            MoreOptions();
            // Loading prices without a customer only shows the NoCustomerSelected alert.
            Tap("loadPrices");
            Assert.Equal("NoCustomerSelected".Translate(), Answer("alert"));

            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C002").Result;
            ActivityThread.Do(async () => await Orders.ChangeCustomer(customer));
            Until(() => ActivityThread.Top is OrderView && Orders.Customer != null ? "chosen" : null);
            MoreOptions();
            Tap("loadPrices");
            // With C002 chosen, loading prices changes A100's line price to 12.1.
            Assert.Equal(12.1m, Until(() => Orders.GetOrderLine("A100").LinePrice == 12.1m ? Orders.GetOrderLine("A100") : null).LinePrice);

            Until(() => ActivityThread.Top as OrderView);
            MoreOptions();
            Type("orderDiscount", "10");
            // The subtotal is captured before the discount so the later check can wait for a
            // different value.
            var before = Text("subTotal");
            Tap("updateDiscountButton");
            Assert.Equal(10m, Until(() => Orders.Order.OrderDiscount == 10 ? Orders.Order : null).OrderDiscount);
            // The totals show the discount from the next time the order is shown (the first commit raises them before the lines take it).
            Until(() => ActivityThread.Top as OrderView);
            // Leaving to Home and reopening Order shows the order again, so the totals include the
            // 10% discount.
            Item("lstNavigation", 0);
            Screen<MainView>();
            Item("lstNavigation", 1);
            Screen<OrderView>();
            var after = Until(() => Text("subTotal") is { Length: > 0 } t && t != before ? t : null);
            // The expected subtotal is rebuilt from the lines, each as quantity × price × (100 −
            // line discount) / 100, then × 0.9 for the order discount. For example, 2 × 12.10 with
            // no line discount gives 21.78.
            Assert.Equal(OnMainThread(() => Orders.Order.OrderLines.Sum(l => l.Quantity * l.LinePrice * (100 - l.LineDiscount) / 100 * 0.9m)).ToMoney(Orders.CurrencySymbol), after);

            Until(() => ActivityThread.Top as OrderView);
            Tap("notesButton");
            Screen<OrderNotesView>();
            // The notes are typed into their fields and only reach the order after Save.
            Type("YourReference", "PO-77");
            Type("Remark2", "back door");
            Tap("saveButton");
            Assert.NotNull(Until(() => Orders.Order.YourReference == "PO-77" ? "saved" : null));
            Assert.Equal("back door", Orders.Order.Remark2);
        }

        [Fact]
        public void DiscardingTheOrderMovesItToTheDeletedOrders()
        {
            OpenOrder();
            MoreOptions();
            // Deleting and confirming leaves the order either null or without lines, and files
            // exactly one order under the Deleted status.
            Tap("deleteOrder");
            Answer("confirm");

            Assert.NotNull(Until(() => Orders.Order == null || Orders.Order.OrderLines.Count == 0 ? "discarded" : null));
            Assert.Single(Orders.GetStoredOrders(OrderStatus.Deleted).Result);
        }

        [Fact]
        public void PicturesFromThePickerAndTheCameraAreKeptOnlyWithDone()
        {
            OpenOrder();
            MoreOptions();
            Tap("addAttachments");
            Screen<OrderAttachmentsView>();
            Tap("addButton");
            // Hands blank.jpg from the test's output folder back as the picker's result. The
            // camera then adds a second picture, giving two thumbnails.
            ActivityThread.Do(() => ActivityThread.ReturnResult(Path.Combine(AppContext.BaseDirectory, "blank.jpg")));
            Tap("cameraButton");
            Screen<TakePictureView>();
            Tap("takePictureButton");
            Screen<OrderAttachmentsView>();
            Assert.Equal(2, OnMainThread(() => ((Android.Views.ViewGroup)ActivityThread.FindView("flexboxLayout")).ChildCount));

            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            // Back asks for CancelAttachments confirmation. Answering no stays on the screen, and
            // Done then stores both pictures on the order.
            Assert.Equal("CancelAttachments".Translate(), Answer("confirm", ok: false));
            Tap("doneButton");
            Assert.Equal(2, Until(() => Orders.Order.Attachments?.Count == 2 ? Orders.Order.Attachments : null).Count);

            // A cancel leaves the order's own list as it was.
            Screen<OrderView>();
            MoreOptions();
            Tap("addAttachments");
            Screen<OrderAttachmentsView>();
            Tap("addButton");
            ActivityThread.Do(() => ActivityThread.ReturnResult(Path.Combine(AppContext.BaseDirectory, "blank.jpg")));
            // A third picture is added, but back with a confirmed cancel discards it, so the order
            // keeps its two.
            Until(() => OnMainThread(() => ((Android.Views.ViewGroup)ActivityThread.FindView("flexboxLayout")).ChildCount) == 3 ? "added" : null);
            ActivityThread.Do(() => ActivityThread.Top.OnBackPressed());
            Answer("confirm");
            Screen<OrderView>();
            Assert.Equal(2, Orders.Order.Attachments.Count);
        }

        [Fact]
        public void ADrawnSignatureIsStoredUntilTheOrderChanges()
        {
            OpenOrder();
            Tap("signatureButton");
            Screen<SignatureView>();
            var pad = OnMainThread(() => (Xamarin.Controls.SignaturePadView)ActivityThread.FindView("signatureView"));
            // Draws two points on the pad. Saving stores them as the order's drawing points
            // together with an encoded signature, and the order shows the signature indicator.
            ActivityThread.Do(() => pad.Draw(new[] { new System.Drawing.PointF(1, 1), new System.Drawing.PointF(5, 5) }));
            Tap("btnSaveSignature");

            Assert.NotNull(Until(() => Orders.Order.SignatureBase64));
            Assert.Equal(2, Orders.Order.SignatureDrawingPoints.Length);
            Assert.NotNull(Until(() => ActivityThread.Top is OrderView && ActivityThread.FindView("signatureIndicator").Visibility == Android.Views.ViewStates.Visible ? "shown" : null));

            var tee = Mvx.IoCProvider.Resolve<IItemService>().GetItemByCode("A100").Result;
            // Changing a line's quantity marks the order as needing a new signature and clears the
            // stored one.
            ActivityThread.Do(async () => await Orders.UpdateQuantity(tee));
            Assert.Null(Until(() => Orders.Order.NewSignatureRequired ? Orders.Order : null).SignatureBase64);
        }
    }
}
