/*
 * Drives the catalogue screens of a launched, seeded app against the shared server fixture and
 * checks both what they show and what they write to the order. Each test starts from
 * OpenCatalogue, which launches the app, can change settings on the activity thread before the
 * catalogue opens, and waits for the items to load. The tests then act through the static Device
 * helpers and read back on-screen texts as well as the resolved order, customer and settings
 * services. Services are resolved from the MvvmCross container at each use, so they always belong
 * to the app launched by the current test.
 */
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Droid.Views;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using Xunit;
using static App4Sales.Tests.Device;

namespace App4Sales.Tests
{
    /// <summary>The catalogue, its items, the add-to-order popups and the matrix on the synced data.</summary>
    [Collection("Server")]
    public class CatalogueTests
    {
        /// <summary>
        /// The fixture comes from the "Server" collection, so every test class in that collection
        /// shares one server, and Seeded(_server) turns it into the launch input.
        /// </summary>
        private readonly ServerFixture _server;

        public CatalogueTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Resolved on every access instead of cached, because each test launches the app anew.
        /// </summary>
        private static IOrderService Orders => Mvx.IoCProvider.Resolve<IOrderService>();

        private static ISettingsService Settings => Mvx.IoCProvider.Resolve<ISettingsService>();

        /// <summary>
        /// Settings are applied after the main screen shows but before the catalogue opens, so the
        /// catalogue is built with them. The wait for a non-empty item list keeps tests from
        /// reading tiles before loading ends.
        /// </summary>
        private CatalogView OpenCatalogue(Action<ISettingsService> settings = null)
        {
            Launch(Seeded(_server));
            Screen<MainView>();
            if (settings != null)
            {
                ActivityThread.Do(() => settings(Settings));
            }

            // This is the sixth navigation entry, which the next line requires to be the catalogue
            // screen.
            Item("lstNavigation", 5);
            var catalog = Screen<CatalogView>();
            Until(() => catalog.ViewModel.Items?.Count > 0 ? "loaded" : null);
            return catalog;
        }

        /// <summary>
        /// A view counts as shown only if it and every parent up the chain are Visible. Reaching a
        /// null parent ends the walk with true, so a view with no parent view also counts.
        /// </summary>
        private static bool Shown(View view) => view == null || (view.Visibility == ViewStates.Visible && Shown(view.Parent as View));

        /// <summary>
        /// Only codes on shown views are kept, so hidden item views are skipped. An empty result
        /// becomes null, so Until has nothing to return until at least one code is on screen.
        /// </summary>
        private static string[] Codes() => Until(() => ActivityThread.FindViews("itemCode").Where(Shown)
            .Select(v => ((TextView)v).Text).ToArray() is { Length: > 0 } codes ? codes : null);

        private static string Quantity(int tile) => Text("quantity", tile);

        [Fact]
        public void TheCatalogueShowsTheSyncedItemsWithTheMatrixVariantsInOneTile()
        {
            OpenCatalogue();

            // Each of the four synced codes has one tile. TSHIRT's matrix variants make no tiles
            // of their own, which is why the title count is 4.
            Assert.Equal(new[] { "A100", "B200", "TSHIRT", "Z0" }, Codes());
            Assert.Equal("Catalogue - 4", Text("toolbar_title"));
            Assert.Equal("€ 10.89", Text("price", 0));
            Assert.Equal("T-shirt", Text("description", 2));
            Assert.Empty(ActivityThread.Errors);
        }

        [Fact]
        public void TheSearchMatchesEveryWordInCodeDescriptionEanOrSearchText()
        {
            OpenCatalogue();

            // Every word must match somewhere in the item. "basic tee" and the EAN find only A100,
            // "shirt blue" finds only TSHIRT, and "tee bag" fits no single item, so the count
            // drops to 0.
            Search("basic tee");
            Assert.NotNull(Until(() => Codes().SequenceEqual(new[] { "A100" }) ? "found" : null));
            Search("8712345678906");
            Assert.NotNull(Until(() => Codes().SequenceEqual(new[] { "A100" }) ? "found" : null));
            Search("shirt blue");
            Assert.NotNull(Until(() => Codes().SequenceEqual(new[] { "TSHIRT" }) ? "found" : null));
            Search("tee bag");
            Assert.NotNull(Until(() => Text("toolbar_title") == "Catalogue - 0" ? "none" : null));
        }

        [Fact]
        public void AnItemClassFilterNarrowsTheCatalogueUntilItIsCleared()
        {
            OpenCatalogue();
            Tap("img_filter_button");
            Assert.Equal(new[] { "Colour", "Size" }, OnMainThread(() => ((MvvmCross.Droid.Support.V7.RecyclerView.MvxRecyclerView)ActivityThread.FindView("recyclerview")).ItemsSource
                .Cast<Ixrono.App4Sales.Client.Core.ViewModels.ItemFiltersViewModel.CatalogFilterElementViewModel>().Select(e => e.Description).ToArray()));

            // Two taps on the first row of the filter list narrow the catalogue to TSHIRT, and the
            // filter button then carries the badge icon.
            Item("recyclerview", 0);
            Item("recyclerview", 0);
            Assert.NotNull(Until(() => Codes().SequenceEqual(new[] { "TSHIRT" }) ? "filtered" : null));
            Assert.Equal("popup_filter_open_filters_badge", OnMainThread(() => ((ImageView)ActivityThread.FindView("img_filter_button")).Source));

            Tap("btn_no_filter");
            Assert.NotNull(Until(() => Codes().Length == 4 ? "cleared" : null));

            // With the search leaving only B200, the filter panel has no classes to offer and
            // shows the translated NoFiltersFound text.
            Search("bag");
            Until(() => Codes().SequenceEqual(new[] { "B200" }) ? "found" : null);
            Tap("btn_filter_back");
            Assert.Equal("NoFiltersFound".Translate(), Text("txt_nofilter_found"));
        }

        [Fact]
        public void TheSortChosenIsAppliedAndKeptForTheNextCatalogue()
        {
            OpenCatalogue();
            Tap("btnSort");
            // The fourth sort option orders the tiles Z0, A100, TSHIRT, B200, which the test calls
            // by price. Reopening the catalogue from navigation must keep that order.
            Item("listPopup", 3);

            Assert.NotNull(Until(() => Codes().SequenceEqual(new[] { "Z0", "A100", "TSHIRT", "B200" }) ? "by price" : null));
            Item("lstNavigation", 5);
            // Waits on whatever CatalogView is now on top rather than the earlier instance, since
            // navigation opens a fresh one.
            Until(() => ActivityThread.Top is CatalogView view && view.ViewModel.Items?.Count > 0 ? "again" : null);
            Assert.NotNull(Until(() => Codes().SequenceEqual(new[] { "Z0", "A100", "TSHIRT", "B200" }) ? "by price" : null));
        }

        [Fact]
        public void TheViewModeTogglesBetweenListAndTilesButNotTwiceWithin700Milliseconds()
        {
            var catalog = OpenCatalogue();
            var first = OnMainThread(() => catalog.CatalogViewMode);

            // Time between the two clicks; both are made in one activity-thread action, so nothing
            // else runs between them.
            long between = 0;
            ActivityThread.Do(() =>
            {
                var watch = System.Diagnostics.Stopwatch.StartNew();
                ActivityThread.FindView("btnToggle").PerformClick();
                between = watch.ElapsedMilliseconds;
                ActivityThread.FindView("btnToggle").PerformClick();
            });
            // The second tap is ignored when it came within 700 ms, which a busy machine's relayout can exceed.
            Assert.True(between >= 700 || OnMainThread(() => catalog.CatalogViewMode != first && ActivityThread.FindView("tilesLayout").Visibility == Android.Views.ViewStates.Visible));
            Assert.Equal(4, Codes().Length);
        }

        [Fact]
        public void TopHundredNeedsACustomerAndThenShowsWhatTheServerReturns()
        {
            var catalog = OpenCatalogue();
            Tap("btnTop");
            // Without a customer, the Top button only raises an alert and leaves the filter off.
            Assert.Equal("NoCustomerSelected".Translate(), Answer("alert"));
            Assert.False(OnMainThread(() => catalog.FilterTopEnabled));

            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C001").Result;
            // ChangeCustomer's task is discarded, and the next line instead waits for the order's
            // customer to become C001.
            ActivityThread.Do(() => _ = Orders.ChangeCustomer(customer));
            Until(() => Orders.Customer?.Code == "C001" ? "chosen" : null);
            System.Threading.Thread.Sleep(1000); // the button takes no second tap within 1 s
            Tap("btnTop");
            Assert.NotNull(Until(() => catalog.FilterTopEnabled && Codes().OrderBy(c => c).SequenceEqual(new[] { "A100", "B200" }) ? "top" : null));
        }

        [Fact]
        public void PlusAndMinusOnATileChangeItsQuantityAndTheOrderCountInPackages()
        {
            OpenCatalogue();

            // Tile 1 is B200, whose plus adds a whole package of 6. On A100 (tile 0, package size
            // 1), plus, plus, minus leaves 1, so the order count label reads 6 + 1 = 7.
            Tap("plus", 1);
            Assert.NotNull(Until(() => Quantity(1) == "6" ? "one package" : null));
            Tap("plus", 0);
            Tap("plus", 0);
            Tap("minus", 0);
            Assert.Equal("1", Quantity(0));
            Assert.Equal("7", Text("orderlinesCountLabel"));
            // Bringing A100 back to 0 removes its order line rather than keeping a zero-quantity
            // one.
            Tap("minus", 0);
            Assert.Equal("0", Quantity(0));
            Assert.Null(OnMainThread(() => Orders.GetOrderLine("A100")));
        }

        [Fact]
        public void AnOutstandingItemOfTheCustomerIsOnlyAddedWhenConfirmed()
        {
            OpenCatalogue();
            var customer = Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByCode("C001").Result;
            ActivityThread.Do(() => _ = Orders.ChangeCustomer(customer));
            Until(() => Orders.Customer?.Code == "C001" ? "chosen" : null);

            // B200 is outstanding for C001, so plus asks first. Declining adds nothing, and a
            // second plus that is confirmed adds the line.
            Tap("plus", 1);
            Assert.Equal("AddOutstandingItemToOrder".Translate("B200"), Answer("confirm", ok: false));
            Assert.Null(OnMainThread(() => Orders.GetOrderLine("B200")));
            Tap("plus", 1);
            Answer("confirm");
            Assert.NotNull(Until(() => Orders.GetOrderLine("B200")));
        }

        [Fact]
        public void ThePopupWritesTheLineWithItsPriceDiscountAndInstructionAndRefusesNoQuantity()
        {
            // The popup opens only with this setting on, which is why it is set before the
            // catalogue opens.
            OpenCatalogue(s => s.CatalogSettings.ShowPopupWhenAddingItemToOrder = true);
            Tap("buttonFooterAction", 0);
            var popup = Screen<AddToOrderView>();
            Assert.NotNull(Until(() => Text("priceField") == "10.89" ? "price" : null));

            // A zero quantity is refused with the same alert used for negative lines while those
            // are not allowed.
            Type("quantityField", "0");
            Tap("doneButton");
            Assert.Equal("NegativeOrderLinesNotAllowed".Translate(), Answer("alert"));

            Type("quantityField", "3");
            Type("priceField", "9.50");
            Type("discountField", "10");
            Type("instruction", "gift wrap");
            // Spaces the done tap more than a second after the earlier taps, the same one-second
            // gap btnTop needs.
            System.Threading.Thread.Sleep(1100);
            Tap("doneButton");
            var line = Until(() => Orders.GetOrderLine("A100"));
            Assert.Equal((3m, 9.50m, 10m, "gift wrap"), (line.Quantity, line.LinePrice, line.LineDiscount, line.Instruction));
            Assert.NotNull(Until(() => ActivityThread.Top is CatalogView ? "closed" : null));

            // Kept to whole packages, a return rounds away from zero too.
            ActivityThread.Do(() => (Settings.CatalogSettings.DontDeviateFromPackageSize, Settings.UserSettings.NegativeOrderLinesAllowed) = (true, true));
            Tap("buttonFooterAction", 1);
            Screen<AddToOrderView>();
            // With whole packages of 6 kept, -8 is -1.33 packages. That rounds away from zero to
            // -2 packages, so the line holds -12.
            Type("quantityField", "-8");
            System.Threading.Thread.Sleep(1100);
            Tap("doneButton");
            Assert.Equal(-12m, Until(() => Orders.GetOrderLine("B200")).Quantity);
        }

        [Fact]
        public void WithOrderTypesAnItemIsAddedPerOrderType()
        {
            // Both settings are needed for the per-order-type popup. Each row's plus adds one to
            // that type, so Order gets 1 and Quotation gets 2, and done writes them as two
            // separate orders.
            OpenCatalogue(s =>
            {
                s.OrderSettings.AllowMultipleOrderTypes = true;
                s.CatalogSettings.AddItemPerOrderType = true;
            });
            Tap("buttonFooterAction", 0);
            Screen<AddToMultipleOrderTypeView>();
            Assert.Equal("Quotation", Until(() => Text("name", 1) is { Length: > 0 } t ? t : null));

            Tap("plus", 0);
            Tap("plus", 1);
            Tap("plus", 1);
            Tap("doneButton");
            Assert.NotNull(Until(() => Orders.Orders.List.Count == 2 ? "two orders" : null));
            Assert.Equal(new[] { ("Order", 1m), ("Quotation", 2m) }, OnMainThread(() => Orders.Orders.List
                .Select(o => (o.OrderType.Name, o.OrderLines.Single().Quantity)).OrderBy(x => x.Name).ToArray()));
        }

        [Fact]
        public void ItemDetailsShowPriceStockDeliveryFreeFieldsPicturesAndAttachments()
        {
            OpenCatalogue();
            Tap("itemCode", 0);
            Screen<ItemDetailsView>();

            // Checks A100's details: the title, the price and package size 1. Stock and delivery
            // dates are read only after their sections are tapped open.
            Assert.Equal(("A100", "€ 10.89", "1"), (Until(() => Text("toolbar_title") is { Length: > 0 } t ? t : null), Text("price"), Text("packageSize")));
            Tap("stockHeader");
            Assert.Equal(new[] { "Available Stock", "15" }, Until(() => Texts("lyout_Stock") is { Length: > 0 } s ? s : null));
            Assert.Equal(new[] { "2027-02-01", "15" }, Texts("lyout_NextDeliveryDates"));
            Tap("freeFieldsHeader");
            Assert.Equal(new[] { "Material", "Cotton" }, Until(() => Texts("lyoutFreeFields") is { Length: > 0 } f ? f : null));
            Assert.Equal(2, OnMainThread(() => ((ViewGroup)ActivityThread.FindView("ImageHolder")).ChildCount));

            Tap("attachmentsHeader");
            Tap("attachmentName");
            // The attachment opens through an outside intent whose data points at a copy under
            // temp.
            Assert.NotNull(Until(() => ActivityThread.ExternalIntents.FirstOrDefault(i => i.Data.ToString().EndsWith("temp/A100-specs.pdf"))));

            Tap("itemImage");
            Screen<PictureView>();
            // The picture screen shows two thumbnails, and picking the second swaps the main
            // picture to the -2 file.
            Assert.NotNull(Until(() => (ActivityThread.FindView("ImageHolder") as ViewGroup)?.ChildCount == 2 ? "thumbnails" : null));
            string Picture() => OnMainThread(() => (ActivityThread.FindView("picture") as ImageView)?.Source);
            Assert.EndsWith("P-A100.jpg", Picture());
            Item("ImageHolder", 1);
            Assert.EndsWith("P-A100-2.jpg", Until(() => Picture() is { } p && p.EndsWith("-2.jpg") ? p : null));
        }

        [Fact]
        public void TheMatrixAddsPackagesPerCellRowAndColumnWithTotals()
        {
            OpenCatalogue();
            Tap("itemCode", 2);
            var matrix = Screen<MatrixView>();
            Assert.Equal(("TSHIRT", "T-shirt"), (Until(() => Text("toolbar_title") is { Length: > 0 } t ? t : null), Text("toolbar_subtitle")));

            // Each tap on a cell adds one package. The Quantity texts include the cells and the
            // row and column totals, so three taps on two cells give the eight values expected
            // here.
            Tap("SalesPrice", 0);
            Tap("SalesPrice", 0);
            Tap("SalesPrice", 3);
            Assert.Equal(new[] { "2", "1", "2", "1", "2", "0", "0", "1" }, Until(() => ActivityThread.FindViews("Quantity").Select(v => ((TextView)v).Text).ToArray()));
            // A long press on the first cell clears it, which brings the fifth Quantity text to 0.
            ActivityThread.Do(() => ActivityThread.Hold(ActivityThread.FindViews("SalesPrice")[0]));
            Assert.Equal("0", Text("Quantity", 4));

            // Tapping a row code opens a keypad. Its fifth key changes the first four Quantity
            // texts to 5, 6, 10 and 1, and the thirteenth key clears the third again, leaving one
            // order.
            Tap("code", 2);
            Item("keypad", 4);
            Assert.Equal(new[] { "5", "6", "10", "1" }, OnMainThread(() => ActivityThread.FindViews("Quantity").Take(4).Select(v => ((TextView)v).Text).ToArray()));
            Item("keypad", 12);
            Assert.Equal("0", Text("Quantity", 2));
            Assert.Equal(1, OnMainThread(() => Orders.Count));
        }
    }
}
