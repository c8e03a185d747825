/*
 * Keeps the salesperson's open orders in memory, loads them lazily from the storage service under
 * the "Orders" key and writes the whole list back after most changes. Line edits such as adds,
 * updates, quantity steps and deletes work on the currently selected order and then go through
 * SaveChanges. SaveChanges stamps a new OrderGuid, may clear a captured signature, raises
 * property-change notifications, persists the list and then invokes HasChanges. Customer, item and
 * price refreshes pull current data from the customer, item and real-time services and patch the
 * open orders. Stored orders live as StoredOrder files in per-status folders and can be restored
 * into the open list, moved between folders or deleted.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Requests;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.Services
{
    /// <summary>
    /// Bindings follow Order, Customer, CurrencySymbol and Count, which are all computed from the
    /// shared _orders list, so each property raises notifications for the others it affects.
    /// </summary>
    public class OrderService : NotifyPropertyChanged, IOrderService
    {
        private static readonly Logger Log = new Logger(typeof(OrderService));
        private readonly IStorageService _storageService;
        private readonly ICustomerService _customerService;
        private readonly ISettingsService _settingsService;
        private readonly IItemService _itemService;
        private readonly IRealTimeDataService _realTimeDataService;
        /// <summary>
        /// Stays null until Orders is first read; the getter then fills it from storage.
        /// </summary>
        private OrderList _orders;
        /// <summary>
        /// Caches the symbol derived from the customer and order type. It is reset to null whenever
        /// the list, the selected order or the customer changes, so the next read recomputes it.
        /// </summary>
        private string _currencySymbol;

        public OrderService()
        {
            // All five services are resolved from the MvvmCross IoC container here, so each must
            // be registered before this service is created.
            _storageService = MvvmCross.Mvx.IoCProvider.Resolve<IStorageService>();
            _customerService = MvvmCross.Mvx.IoCProvider.Resolve<ICustomerService>();
            _settingsService = MvvmCross.Mvx.IoCProvider.Resolve<ISettingsService>();
            _itemService = MvvmCross.Mvx.IoCProvider.Resolve<IItemService>();
            _realTimeDataService = MvvmCross.Mvx.IoCProvider.Resolve<IRealTimeDataService>();
        }

        /// <summary>
        /// Invoked after each persisted save and after unsaved line removals, so a consumer learns
        /// of every modification to the order list.
        /// </summary>
        public Action HasChanges { get; set; }

        public event EventHandler<string> ItemQuantityChanged;
        public event EventHandler<string> OrderLineChanged;
        public event EventHandler CustomerChanged;

        /// <summary>
        /// Consulted only when a new line is created for an item in the customer's outstanding
        /// list; the line is added only if the delegate yields true. It is invoked directly on that
        /// path, so it must be set before such an item is added.
        /// </summary>
        public HasPermissionToAddOutstandingItemDelegate HasPermissionToAddOutstandingItem { get; set; }

        public OrderList Orders
        {
            get
            {
                if (_orders == null)
                {
                    // GetObject must return a list here, possibly empty, because Count is read
                    // immediately afterwards.
                    _orders = _storageService.GetObject<OrderList>(Folder.Orders, "Orders", false);
                    if (_orders.Count == 0)
                    {
                        // An empty store still yields one order of the default type, so there is
                        // an order to work on from the first read.
                        _orders.Add(new Order(_settingsService.OrderSettings.DefaultOrderType));
                    }
                    // The cached symbol belonged to the previous state, so it is cleared and every
                    // dependent property is renotified.
                    _currencySymbol = null;
                    RaisePropertyChanged(() => Order);
                    RaisePropertyChanged(() => Customer);
                    RaisePropertyChanged(() => CurrencySymbol);
                }
                return _orders;
            }
            set
            {
                SetProperty(() => Orders, ref _orders, value);
                _currencySymbol = null;
                RaisePropertyChanged(() => Order);
                RaisePropertyChanged(() => Customer);
                RaisePropertyChanged(() => CurrencySymbol);
            }
        }

        public Order Order
        {
            get
            {
                // If nothing is selected, a fresh default-type order is built. It is added and
                // saved only when the list is empty; otherwise it is returned without being added
                // to the list.
                var order = Orders.SelectedElement();
                if (order == null)
                {
                    order = new Order(_settingsService.OrderSettings.DefaultOrderType);
                    if (Orders.Count == 0)
                    {
                        Orders.Add(order);
                        SaveChanges(true);
                    }
                }
                // Orders persisted without an order type are given the default type when read.
                if (order.OrderType == null)
                {
                    order.OrderType = _settingsService.OrderSettings.DefaultOrderType;
                }
                return order;
            }
            set
            {
                // Assigning an order discards all other open orders and leaves a single-element
                // list.
                Orders.Clear();
                Orders.Add(value);
                _currencySymbol = null;
                RaisePropertyChanged(() => Order);
                RaisePropertyChanged(() => Customer);
                RaisePropertyChanged(() => CurrencySymbol);
            }
        }
        public decimal Count
        {
            // Depending on ShowAmountOfItemsInstead, this is either the summed quantity of the
            // lines or the number of lines. For example, lines of 3 and 2 give 5 in the first case
            // and 2 in the second.
            get => _settingsService.OrderSettings.ShowAmountOfItemsInstead
                ? Order.OrderLines.Sum(x => x.Quantity)
                : Order.OrderLines.Count;
        }

        public Customer Customer
        {
            // The customer is held once on the order list, so it applies to every open order at
            // once.
            get => Orders.Customer;
            set
            {
                // The comparison uses only CustomerGuid. An object with the same guid but other
                // field values leaves the stored customer untouched and raises nothing, and null
                // to null also returns early.
                if (Orders.Customer?.CustomerGuid == value?.CustomerGuid)
                {
                    return;
                }
                Orders.Customer = value;
                _currencySymbol = null;
                RaisePropertyChanged(() => CurrencySymbol);
                CustomerChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string CurrencySymbol
        {
            get
            {
                // Computed from the customer, the selected order's type and the profile currency,
                // then cached until reset. A null result is retried on the next read and shown as
                // an empty string.
                _currencySymbol ??= Customer.GetCurrencySymbol(Order.OrderType, _storageService.UserProfile?.Currency);
                return _currencySymbol ?? "";
            }
        }

        public void ChangeSelectedIndex(int index)
        {
            Orders.SelectedIndex = index;
            // Count depends on the selected order's lines, so it is renotified after the selection
            // moves.
            RaisePropertyChanged(() => Count);
        }

        public bool RestoreOrderAllowed(OrderType currentOrderType)
        {
            // With multiple order types and a known type, restoring is refused only if an open
            // order of that type already has lines; otherwise every open order must be empty. For
            // example, with open orders A (2 lines) and B (0 lines), restoring type B is allowed
            // in multi-type mode but refused in single mode.
            return _settingsService.OrderSettings.AllowMultipleOrderTypes && currentOrderType != null
                ? !Orders.Any(x => x.OrderType != null && x.OrderType.Id == currentOrderType.Id &&
                                   x.OrderLines.Count > 0) : Orders.All(x => x.OrderLines.Count == 0);
        }

        public OrderLine GetOrderLine(string itemCode)
        {
            // Only the selected order is searched, and item codes are matched with exact string
            // equality; the first matching line is returned.
            return Order?.OrderLines.FirstOrDefault(x => x.Item?.ItemCode == itemCode);
        }

        public List<OrderLine> GetOrderLines(IEnumerable<Guid> ids)
        {
            // Keeps the selected order's lines whose Id occurs in ids; ids is scanned once for
            // each line.
            return Order?.OrderLines.Where(x => ids.Contains(x.Id)).ToList();
        }

        /// <summary>
        /// Matches an existing line by Id and otherwise appends a new one, unless the item is
        /// outstanding and permission is refused. It then overwrites quantity, item, instruction,
        /// delivery date and manual price/discount, optionally saves and fires the change events.
        /// Any exception is logged together with the inputs and yields null, the same result as a
        /// missing item or a refused outstanding item.
        /// </summary>
        public async Task<OrderLine> AddOrUpdateOrderLine(OrderLineBase orderLine, decimal quantity, decimal? price,
            decimal? discount, string instruction = null, DateTime? deliveryDate = null,
            bool saveChanges = true, bool disableOutstandingItems = false)
        {
            try
            {
                if (orderLine?.Item == null)
                {
                    return null;
                }

                var line = Order.OrderLines.FirstOrDefault(x => x.Id == orderLine.Id);

                if (line == null)
                {
                    // addItem first means "is outstanding" and then "permission refused", and only
                    // when both hold is the line rejected. For example, an outstanding item with
                    // permission granted goes true, then false, so the line is created.
                    var addItem = !disableOutstandingItems && IsOutstandingItem(orderLine.Item);
                    if (addItem)
                    {
                        addItem = !await HasPermissionToAddOutstandingItem(orderLine.Item);
                    }

                    if (addItem)
                    {
                        return null;
                    }

                    line = new OrderLine
                    {
                        Id = orderLine.Id,
                        LineNumber = Order.OrderLines?.Count > 0 ? Order.OrderLines.Max(x => x.LineNumber) + 1 : 1
                    };
                    Order.OrderLines.Add(line);
                }

                // The flag is set before Quantity is overwritten, because the check needs the old
                // value; a new line is compared against the Quantity a fresh OrderLine starts
                // with.
                if (line.Quantity != quantity)
                {
                    line.AddChangeFlag(ChangeStatus.ItemQuantity);
                }

                line.Item = orderLine.Item;
                line.Quantity = quantity;
                line.Instruction = instruction;
                line.DeliveryDate = deliveryDate;
                // Manual price and discount handling is left to the line's own
                // UpdateManualChanges.
                line.UpdateManualChanges(price, discount);

                // Callers that batch several edits pass false and save once afterwards; the events
                // below fire either way.
                if (saveChanges)
                {
                    SaveChanges(true);
                }

                // This reads the line's current flags, so a flag still set from an earlier change
                // also triggers ItemQuantityChanged.
                if (line.HasChangeFlag(ChangeStatus.ItemQuantity))
                {
                    ItemQuantityChanged?.Invoke(this, orderLine.Item?.ItemCode);
                }
                OrderLineChanged?.Invoke(this, orderLine.Item?.ItemCode);

                return line;
            }
            catch (Exception ex)
            {
                // The anonymous object attaches the whole call context to the log entry.
                Log.Error("Cannot add order line", ex, new
                {
                    Order,
                    orderLine,
                    quantity,
                    price,
                    discount,
                    instruction,
                    deliveryDate,
                    saveChanges
                });
                return null;
            }
        }

        public async Task<OrderLine> AddOrderLine(ItemBase item, decimal quantity, decimal? price, decimal? discount,
            string instruction = null, DateTime? deliveryDate = null, bool saveChanges = true,
            bool disableOutstandingItems = false)
        {
            // Wraps the item in a new OrderLineBase so the shared add-or-update path handles it,
            // including the outstanding-item check.
            return await AddOrUpdateOrderLine(new OrderLineBase
            {
                Item = item
            }, quantity, price, discount, instruction, deliveryDate, saveChanges, disableOutstandingItems);
        }

        /// <summary>
        /// Reprices only the given order, or every open order when order is null. The list is saved
        /// in either case, with the signature reset only when a custom price actually changed, and
        /// that flag is also the return value.
        /// </summary>
        public async Task<bool> LoadPricesFromBackoffice(Order order)
        {
            var priceChanged = false;

            async Task Func(Order orderToCheck)
            {
                // Decides which item codes may be repriced. Lines already repriced from the back
                // office (ManualPricesUpdated) are never eligible, and with the skip setting,
                // lines holding a user price (ManualPrice) are excluded as well.
                var allowedItemCodes = _settingsService.OrderSettings.SkipManualPricesWhileLoadingBackofficePrices
                    ? orderToCheck.OrderLines.Where(x => !x.HasChangeFlag(ChangeStatus.ManualPrice) && !x.HasChangeFlag(ChangeStatus.ManualPricesUpdated)).Select(x => x.ItemCode).Distinct()
                    : orderToCheck.OrderLines.Where(x => !x.HasChangeFlag(ChangeStatus.ManualPricesUpdated)).Select(x => x.ItemCode).Distinct();

                // Builds one request per item code with the summed quantity; for example, two
                // lines of the same item with 4 and 6 ask for a single price at quantity 10. A
                // group is kept only if its code is eligible.
                var itemPriceRequests = orderToCheck.OrderLines
                    .Where(x => !x.HasChangeFlag(ChangeStatus.ManualPricesUpdated))
                    .GroupBy(grp => grp.ItemCode)
                    .Select(x => new ItemPriceRequest
                    {
                        ItemCode = x.Key,
                        Quantity = x.Sum(y => y.Quantity)
                    }).Where(x => allowedItemCodes.Contains(x.ItemCode)).ToList();

                // With nothing to ask for, the real-time service is not called for this order.
                if (itemPriceRequests.Count == 0)
                {
                    return;
                }

                // Prices depend on customer code, order date and order type, so they are requested
                // separately for each order.
                var results = await _realTimeDataService.GetItemPrices(itemPriceRequests, Customer?.Code,
                    orderToCheck.OrderDate, orderToCheck.OrderType?.Id);

                if (results != null)
                {
                    foreach (var result in results)
                    {
                        // Items for which the reply has no price keep their current line prices.
                        if (result.Price == null)
                        {
                            continue;
                        }

                        if (UpdatePriceFromBackoffice(orderToCheck, result.ItemCode, result.Price.Value))
                        {
                            priceChanged = true;
                        }
                    }
                }
            }

            if (order != null)
            {
                await Func(order);
            }
            else
            {
                foreach (var orderToCheck in Orders.List)
                {
                    await Func(orderToCheck);
                }
            }

            SaveChanges(priceChanged);
            return priceChanged;
        }

        public decimal? GetQuantity(Item item)
        {
            // Adds up every line of the selected order that has this item code; for example, lines
            // of 2 and 3 give 5.
            return Order?.OrderLines.Where(x => x.ItemCode == item.ItemCode)?.Sum(x => x.Quantity);
        }

        public decimal? GetQuantityForMatrixHeader(int matrixId, int headerId)
        {
            // Totals the quantity over all matrix variants that share this parent and header
            // value; lines without an item fail the null-conditional comparison and are skipped.
            return Order?.OrderLines.Where(x => x.Item?.MatrixParentId == matrixId &&
                                                x.Item?.MatrixHeaderId == headerId).Sum(x => x.Quantity);
        }

        public decimal? GetQuantityForMatrixChild(int matrixId, int childId)
        {
            // Same as the header total, but keyed on the matrix child value instead.
            return Order?.OrderLines.Where(x => x.Item?.MatrixParentId == matrixId &&
                                                x.Item?.MatrixChildId == childId).Sum(x => x.Quantity);
        }

        /// <summary>
        /// Without a quantity, each call steps the line up by one package size (when either
        /// package-size setting is on) or by 1. With a quantity, the line is set to that value. A
        /// result of 0 deletes the line and returns 0, which is also what a refused new line
        /// returns.
        /// </summary>
        public async Task<decimal?> UpdateQuantity(Item item, decimal? quantity = null, bool saveChanges = true)
        {
            if (item == null)
            {
                return null;
            }

            var orderLine = await GetOrderLineForQuantityChange(item);

            if (orderLine == null)
            {
                // For example, with package size 6 and UsePurchasePackageSize on, a new line
                // starts at 6; with both settings off it starts at 1.
                var quantityChange = quantity ??
                                     (_settingsService.CatalogSettings.UsePurchasePackageSize ||
                                      _settingsService.CatalogSettings.DontDeviateFromPackageSize
                                             ? item.PurchasePackageSize
                                             : 1);
                // Saving is deferred so that the single save below, or the caller's own save,
                // covers both the creation and the flag.
                orderLine = await AddOrderLine(item, quantityChange, null, null, saveChanges: false);
                if (orderLine == null)
                {
                    return 0;
                }
            }
            else if (quantity != null)
            {
                // For an existing line, an explicit quantity replaces the value instead of adding
                // to it.
                orderLine.Quantity = quantity.Value;
            }
            else
            {
                orderLine.Quantity += _settingsService.CatalogSettings.UsePurchasePackageSize ||
                                      _settingsService.CatalogSettings.DontDeviateFromPackageSize
                                          ? item.PurchasePackageSize
                                          : 1;
            }

            // A quantity of 0 acts as removal; the delete then saves or signals HasChanges
            // according to saveChanges.
            if (orderLine.Quantity == 0)
            {
                DeleteOrderLine(orderLine.Id, saveChanges);
                return 0;
            }

            // Unlike AddOrUpdateOrderLine, the flag is set here without comparing old and new
            // quantities.
            orderLine.AddChangeFlag(ChangeStatus.ItemQuantity);
            if (saveChanges)
            {
                SaveChanges(true);
            }

            return orderLine.Quantity;
        }

        /// <summary>
        /// Counterpart of UpdateQuantity in the downward direction. A missing line is created with
        /// a negative quantity and is kept only if QuantityMinusIsAllowed accepts it under the user
        /// settings.
        /// </summary>
        public async Task<decimal?> SubstractQuantity(Item item, bool saveChanges = true)
        {
            if (item == null)
            {
                return null;
            }

            var orderLine = await GetOrderLineForQuantityChange(item, true);

            if (orderLine == null)
            {
                // Unlike the increment path, a package size of 0 or less falls back to 1 here; for
                // example, package size 6 gives -6 and package size 0 gives -1.
                var quantityChange = _settingsService.CatalogSettings.UsePurchasePackageSize ||
                                     _settingsService.CatalogSettings.DontDeviateFromPackageSize ?
                                     item.PurchasePackageSize > 0 ?
                                     -item.PurchasePackageSize : -1 : -1;

                orderLine = await AddOrderLine(item, quantityChange, null, null, saveChanges: false);
                if (orderLine == null)
                {
                    return 0;
                }
            }
            else
            {
                // For example, with package size 6 and the setting on, 12 becomes 6 and a further
                // call brings it to 0.
                orderLine.Quantity -= _settingsService.CatalogSettings.UsePurchasePackageSize ||
                                      _settingsService.CatalogSettings.DontDeviateFromPackageSize
                    ? item.PurchasePackageSize > 0
                        ? item.PurchasePackageSize
                        : 1
                    : 1;
            }

            // A line whose new quantity fails the user-settings check is removed and reported as
            // 0.
            if (!orderLine.Quantity.QuantityMinusIsAllowed(_settingsService.UserSettings))
            {
                DeleteOrderLine(orderLine.Id, saveChanges);
                return 0;
            }

            if (saveChanges)
            {
                SaveChanges(true);
            }

            return orderLine.Quantity;
        }

        public void DeleteOrderLine(Guid id, bool saveChanges = true)
        {
            // Only the selected order is searched. Without saving, HasChanges still fires, so
            // listeners know the in-memory list differs from storage.
            Order.OrderLines?.RemoveAll(x => x.Id == id);

            if (saveChanges)
            {
                SaveChanges(true);
            }
            else
            {
                HasChanges?.Invoke();
            }
        }

        public void DeleteOrderLines(IEnumerable<Guid> ids, bool saveChanges = true)
        {
            // Batch form of DeleteOrderLine: one save or one HasChanges call covers the whole set.
            Order.OrderLines?.RemoveAll(x => ids.Contains(x.Id));

            if (saveChanges)
            {
                SaveChanges(true);
            }
            else
            {
                HasChanges?.Invoke();
            }
        }

        public decimal CalculateVat(Order order, Customer customer, decimal? shippingCosts = null)
        {
            // A customer that is not VAT liable pays no VAT, while a null customer is treated as
            // liable.
            if (customer != null && !customer.VatLiable)
            {
                return 0M;
            }

            // When no shipping cost is passed in, it is computed for the order so that its VAT
            // share can be added.
            shippingCosts ??= CalculateShippingCosts(order);

            // Shipping VAT uses the lowest VAT percentage among lines that have an item; with no
            // such lines the rate becomes 0 and no shipping VAT is added.
            var vatPercentage = order.OrderLines?.Where(x => x.Item != null).OrderBy(x => x.Item.VatPercentage)
                .FirstOrDefault()?.Item.VatPercentage;
            // For example, shipping 10 at 21% gives 10 * 121 / 100 - 10 = 2.1, which is added to
            // order.Vat.
            var vatPercentageShipmentValue = (shippingCosts.GetValueOrDefault() *
                                              (100 + vatPercentage.GetValueOrDefault()) / 100) -
                                             shippingCosts.GetValueOrDefault();
            return order.Vat + vatPercentageShipmentValue;
        }

        public decimal CalculateShippingCosts(Order order)
        {
            // With shipping costs disabled in the order settings, every order ships free.
            if (!_settingsService.OrderSettings.ShippingCostsEnabled)
            {
                return 0M;
            }

            // The delivery address country wins and the customer's country is the fallback; rules
            // without a country apply only when no rule matches that country.
            var countryCode = order.DeliveryAddress == null ? Customer?.CountryCode : order.DeliveryAddress.CountryCode;
            var shippingCostsList = _storageService.GetList<ShippingCosts>() ?? new List<ShippingCosts>();

            var filteredByCountryList = shippingCostsList.Where(x => x.CountryCode.IsEquals(countryCode)).ToList();
            if (filteredByCountryList.Count == 0)
            {
                filteredByCountryList = shippingCostsList.Where(x => string.IsNullOrEmpty(x.CountryCode)).ToList();
            }

            // The highest-cost rule whose free-shipping threshold the subtotal is still below
            // wins. For example, with rules (500, 15) and (200, 10), a subtotal of 300 costs 15,
            // while a subtotal of 600 matches neither and falls through.
            var first = filteredByCountryList.Where(e => order.SubTotal < e.MinimumFranco)
                .OrderByDescending(e => e.Cost).ToList().FirstOrDefault();
            if (first != null)
            {
                return first.Cost;
            }

            // Next come rules with threshold 0, which apply regardless of the subtotal, and again
            // the highest cost is taken.
            first = filteredByCountryList?.Where(x => x.MinimumFranco == 0M).OrderByDescending(e => e.Cost)
                .FirstOrDefault();
            if (first != null)
            {
                return first.Cost;
            }

            // Last come the user-level settings. For example, with threshold 250 and cost 8, a
            // subtotal of 100 pays 8 and 300 pays nothing, while a threshold of 0 charges 8
            // regardless.
            if (order.SubTotal < _settingsService.UserSettings.MinimumFrancoValue ||
                _settingsService.UserSettings.MinimumFrancoValue == 0M)
            {
                return _settingsService.UserSettings.ShippingCosts;
            }

            return 0M;
        }

        public async Task<List<string>> ChangeOrCreateOrderType(OrderType orderType,
            Customer customer = null)
        {
            // A null type means the default order type from settings.
            orderType ??= _settingsService.OrderSettings.DefaultOrderType;
            Log.Info("Change order type to " + orderType?.Name + " for customer " + customer?.Name);

            if (_settingsService.OrderSettings.AllowMultipleOrderTypes)
            {
                // In multi-type mode, an order of this type is added and selected only if no open
                // order matches it by Id or Name; an existing match is not selected here.
                if (!Orders.Any(x => x.OrderType?.Id == orderType.Id || x.OrderType?.Name == orderType.Name))
                {
                    Orders.Add(new Order(orderType));
                    Orders.SelectedIndex = Orders.Count - 1;
                }
            }
            else
            {
                if (Order == null)
                {
                    Order = new Order(orderType);
                    Orders.Add(Order);
                }
                else
                {
                    // In single-type mode the selected order is retyped in place and its lines
                    // stay.
                    Order.OrderType = orderType;
                }
            }

            // A customer with a different guid is applied through ChangeCustomer, and the item
            // codes it removed are returned.
            if (customer?.CustomerGuid != Customer?.CustomerGuid)
            {
                return await ChangeCustomer(customer);
            }

            // A change of type alone saves without clearing a captured signature.
            SaveChanges(false);
            return new List<string>();
        }

        /// <summary>
        /// Switching to a different customer clears the delivery address and contact person of the
        /// selected order. Lines whose items are not in the item set filtered for the new customer
        /// are removed from every open order, and back-office prices are dropped from the lines
        /// that remain. Returns each removed item code once.
        /// </summary>
        public async Task<List<string>> ChangeCustomer(Customer customer, bool saveChanges = true)
        {
            Log.Info("Try to change the customer to: " + customer?.Name);

            if (Customer?.CustomerGuid != customer?.CustomerGuid)
            {
                Order.DeliveryAddress = null;
                Order.ContactPerson = null;
            }

            Customer = customer;

            var allItems = await _itemService.LoadItems();

            allItems = allItems.PreFilterItems(customer?.ItemFilters);

            var removedItems = new List<string>();
            foreach (var order in Orders.List)
            {
                // Iterating backwards keeps the remaining indices valid while RemoveAt shifts
                // later elements.
                for (var i = order.OrderLines.Count - 1; i >= 0; i--)
                {
                    var orderLine = order.OrderLines[i];
                    // allItems is scanned once per line, so the cost grows with lines times items.
                    if (allItems.All(x => x.ItemCode != orderLine.ItemCode))
                    {
                        removedItems.Add(orderLine.ItemCode);
                        order.OrderLines.RemoveAt(i);
                    } 
                    else if (orderLine.HasChangeFlag(ChangeStatus.ManualPricesUpdated))
                    {
                        // Back-office prices were fetched for the previous customer, so the custom
                        // price is cleared.
                        orderLine.CustomPrice = null;
                        orderLine.AddChangeFlag(ChangeStatus.None);
                    }
                }
            }

            if (saveChanges)
            {
                await SaveChanges(true);
            }
            // Codes removed from several orders or lines collapse into a single entry.
            return removedItems.Distinct().ToList();
        }

        /// <summary>
        /// Looks the held customer up by code first and by guid second. If neither finds it, the
        /// customer is marked deleted rather than removed, so the orders keep its data.
        /// </summary>
        public async Task RefreshCustomerOnOrders(bool saveChanges = true)
        {
            Client.Models.Customer newCustomer = null;
            if (Customer == null)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(Customer.Code))
            {
                newCustomer = await _customerService.GetCustomerByCode(Customer.Code);
            }

            if (newCustomer == null)
            {
                newCustomer = await _customerService.GetCustomerByGuid(Customer.CustomerGuid);
            }

            if (newCustomer == null)
            {
                Customer.IsDeleted = true;
            }
            else
            {
                Customer = newCustomer;
            }

            if (saveChanges)
            {
                // The signature is kept because only the customer data was refreshed.
                await SaveChanges(false);
            }
        }

        /// <summary>
        /// Looks up the current item for each line by code, one awaited lookup per line. Items that
        /// are no longer found are marked deleted in place, and the list is saved without a
        /// signature reset.
        /// </summary>
        public async Task RefreshItemsOnOrders(bool saveChanges = true)
        {
            foreach (var order in Orders.List)
            {
                foreach (var line in order.OrderLines)
                {
                    var item = await _itemService.GetItemByCode(line.ItemCode);
                    if (item == null)
                    {
                        line.Item.IsDeleted = true;
                    }
                    else
                    {
                        line.Item = item;
                    }
                }
            }

            if (saveChanges)
            {
                SaveChanges(false);
            }
        }

        /// <summary>
        /// Stamps the save time and writes a StoredOrder into the status folder, named by the
        /// order's StorageId. On success, the order with the same OrderGuid leaves the open list,
        /// and the customer is cleared when no open order remains.
        /// </summary>
        public async Task<bool> StoreOrder(Order order, Customer customer, OrderStatus status)
        {
            order.LastTimeSaved = DateTime.Now;

            var storedOrder = new StoredOrder(order, customer, status);

            var folderName = Path.Combine(Folder.Orders, status.ToString());
            var result = await _storageService.StoreObjectAsync(storedOrder, folderName,
                storedOrder.Order.StorageId.ToString(), false);
            if (result)
            {
                Orders.RemoveAll(x => x.OrderGuid == storedOrder.Order.OrderGuid);
                if (Orders.Count == 0)
                {
                    Customer = null;
                }

                // SaveChanges reads Order, so when the list is now empty a new default order is
                // created and saved there.
                SaveChanges(false);
            }

            return result;
        }

        /// <summary>
        /// Refused when RestoreOrderAllowed finds open orders that would be overwritten. In
        /// multi-type mode only open orders of the same type are replaced; otherwise all of them
        /// are.
        /// </summary>
        public async Task<bool> RestoreOrder(StoredOrder storedOrder, OrderStatus status, bool keepOriginal)
        {
            var folderName = Path.Combine(Folder.Orders, status.ToString());

            if (!RestoreOrderAllowed(storedOrder.Order.OrderType))
            {
                return false;
            }

            if (_settingsService.OrderSettings.AllowMultipleOrderTypes && storedOrder.Order.OrderType != null)
            {
                Orders.RemoveAll(x => x.OrderType.Id == storedOrder.Order.OrderType.Id);
            }
            else
            {
                Orders.Clear();
            }

            if (keepOriginal)
            {
                // A new StorageId keeps the stored file intact, so later stores write a separate
                // file; without keepOriginal, the file under the original id is deleted below.
                storedOrder.Order.StorageId = Guid.NewGuid();
            }

            Orders.Add(storedOrder.Order);

            if (storedOrder.Customer != null)
            {
                // The stored customer snapshot is replaced by the current record when that guid
                // still exists.
                var newCustomer = await _customerService.GetCustomerByGuid(storedOrder.Customer.CustomerGuid);
                Customer = newCustomer == null ? storedOrder.Customer : newCustomer;
            }

            if (!keepOriginal)
            {
                await _storageService.DeleteFileAsync(folderName, storedOrder.Order.StorageId.ToString(), ".json");
            }

            // Re-syncs the restored order's customer and items with current data and saves.
            RefreshOrderInfo();
            return true;
        }

        public async Task<bool> Delete(Order order)
        {
            // Deleting parks the order with the current customer in the Deleted status folder,
            // through the same path as storing.
            return await StoreOrder(order, Customer, OrderStatus.Deleted);
        }

        /// <summary>
        /// Moves the StoredOrder file between status folders. If the move reports failure but
        /// GetFilePath yields a path at the destination, the source file is deleted and that
        /// deletion's result is returned.
        /// </summary>
        public async Task<bool> Move(StoredOrder storedOrder, OrderStatus status, OrderStatus newStatus)
        {
            var uniqueKey = storedOrder.Order.StorageId.ToString();
            var source = Path.Combine(Folder.Orders, status.ToString());
            var destination = Path.Combine(Folder.Orders, newStatus.ToString());
            
            var result = await _storageService.MoveFileAsync(uniqueKey, ".json", source, destination);
            try
            {
                if (!result && !string.IsNullOrWhiteSpace(_storageService.GetFilePath(destination, uniqueKey, ".json")))
                {
                    return await _storageService.DeleteFileAsync(source, uniqueKey, ".json");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Delete file from disk failed for {uniqueKey}", ex);
            }
            
            return result;
        }

        public async Task<List<StoredOrder>> GetStoredOrders(OrderStatus status)
        {
            var folderName = Path.Combine(Folder.Orders, status.ToString());
            // Every order file in the status folder is loaded, and each order's customer is then
            // copied onto its lines.
            var result = await _storageService.GetFilesFromDirectoryAsync<StoredOrder>(folderName);
            foreach (var storedOrder in result ?? new List<StoredOrder>())
            {
                foreach (var orderLine in storedOrder.Order?.OrderLines)
                {
                    orderLine.Customer = storedOrder.Customer;
                }
            }
            return result;
        }

        public List<OrderHeader> GetOrderHeaders()
        {
            // Headers defined on the order type win and are returned as stored. Otherwise the
            // stored headers are returned sorted by Position, or the built-in defaults when none
            // are stored.
            if (Order?.OrderType?.OrderHeaders?.Count > 0)
            {
                return Order.OrderType.OrderHeaders;
            }

            var headers = _storageService.GetList<OrderHeader>();
            if (headers.Count == 0)
            {
                headers = Constants.DefaultOrderHeaders;
            }

            return headers.OrderBy(x => x.Position).ToList();
        }

        public void RemoveOrderLineForItem(Item item, bool saveChanges = true)
        {
            // Removes every line of the selected order whose item code exactly equals the given
            // item's code.
            Order.OrderLines.RemoveAll(x => x.Item.ItemCode == item.ItemCode);
            if (saveChanges)
            {
                SaveChanges(true);
            }
        }

        /// <summary>
        /// Persists the list directly rather than through SaveChanges, so OrderGuid stays the same
        /// and the new signature is not cleared.
        /// </summary>
        public void SaveSignature(string signatureBase64, PointF[] drawingPoints)
        {
            Order.SignatureBase64 = signatureBase64;
            Order.SignatureTime = DateTime.Now;
            Order.SignatureDrawingPoints = drawingPoints;
            _storageService.StoreObjectAsync(Orders, Folder.Orders, "Orders", false);
            HasChanges?.Invoke();
        }

        /// <summary>
        /// updateAllOrders renews every open order's OrderGuid; otherwise only the selected order
        /// gets a new one. With resetSignature, an existing signature is removed and
        /// NewSignatureRequired is set, so an order edited after signing has to be signed again.
        /// </summary>
        public async Task SaveChanges(bool resetSignature, bool updateAllOrders = false)
        {
            if (updateAllOrders)
            {
                foreach (var order in Orders.List)
                {
                    order.OrderGuid = Guid.NewGuid();
                }
            }
            else
            {
                Order.OrderGuid = Guid.NewGuid();
            }

            if (resetSignature)
            {
                if (Order.SignatureBase64 != null)
                {
                    Order.SignatureBase64 = null;
                    Order.SignatureDrawingPoints = null;
                    Order.SignatureTime = DateTime.Now;
                    Order.NewSignatureRequired = true;
                }
            }

            // Notifications go out before the write, so bindings update while storage is still
            // pending.
            RaisePropertyChanged(() => Order);
            RaisePropertyChanged(() => Customer);
            RaisePropertyChanged(() => CurrencySymbol);
            RaisePropertyChanged(() => Count);

            // The whole list, customer included, is written under the single "Orders" key that the
            // Orders getter reads.
            await _storageService.StoreObjectAsync(Orders, Folder.Orders, "Orders", false);
            HasChanges?.Invoke();
        }

        /// <summary>
        /// Chooses the price list in this order: the order type's, then the customer's, then the
        /// user's default. The item's first price on that list is used, otherwise SalesPriceExcl.
        /// Default discount applies only when the item accepts it, a customer is known and its
        /// discount is above zero; for example, 80 at 25% gives 80 / 100 * 75 = 60.
        /// </summary>
        public decimal GetCustomerPrice(ItemBase item, bool withDiscount = true, Customer customer = null)
        {
            customer = customer ?? Customer;

            var price =
                item.Prices
                    ?.FirstOrDefault(x => x.PriceList ==
                                          (Order.OrderType?.PriceList ??
                                           customer?.PriceList?.Id ??
                                           _settingsService.UserSettings.DefaultPriceList))?.PriceExcl ??
                item.SalesPriceExcl;

            if (item.AcceptsDefaultDiscount && withDiscount && customer != null)
            {
                var discountPct = customer.Discount;
                if (discountPct > 0)
                {
                    price = price / 100M * (100M - customer.Discount);
                }
            }
            return price;
        }

        public async Task RefreshOrderInfo()
        {
            // The customer refresh is skipped when there is no customer, items are refreshed
            // either way and one save without a signature reset follows.
            if (Customer != null)
            {
                await RefreshCustomerOnOrders(false);
            }
            await RefreshItemsOnOrders(false);
            SaveChanges(false);
        }

        /// <summary>
        /// Re-links each open order's type to the stored type with the same Id or a Name matching
        /// through IsEquals. Missing or unknown types become defaultOrderType, and the save renews
        /// every order's guid.
        /// </summary>
        public void UpdateOrderTypes(OrderType defaultOrderType)
        {
            var orderTypes = _storageService.GetList<OrderType>();
            foreach (var order in Orders.List)
            {
                if (order.OrderType == null)
                {
                    order.OrderType = defaultOrderType;
                }
                else
                {
                    var foundOrderType =
                        orderTypes.FirstOrDefault(x =>
                            x.Id == order.OrderType.Id || x.Name.IsEquals(order.OrderType.Name));
                    order.OrderType = foundOrderType ?? defaultOrderType;
                }
            }

            SaveChanges(false, true);
        }

        public void UpdateOrderAttachments(List<Attachment> attachments)
        {
            Order.Attachments = attachments;
            SaveChanges(true);
        }

        /// <summary>
        /// For each open order, copies the selected item's line quantity into the extension named
        /// like that order's type. Extensions without a matching order or line keep their quantity.
        /// </summary>
        public void GetQuantityPerOrderType(ObservableCollection<OrderTypeExtension> orderTypeExtensions, Item selectedItem)
        {
            if (orderTypeExtensions == null)
            {
                return;
            }

            foreach (var order in Orders.List)
            {
                var orderTypeExtension = orderTypeExtensions.FirstOrDefault(x => x.Name.Equals(order.OrderType.Name));
                var orderLine = order.OrderLines.FirstOrDefault(x => x.ItemCode.IsEquals(selectedItem.ItemCode));
                if (orderTypeExtension != null && orderLine != null)
                {
                    orderTypeExtension.Quantity = orderLine.Quantity;
                }
            }
        }

        /// <summary>
        /// Targets the open order whose type name matches the extension. If there is none, a new
        /// order of orderType holding one line is created. New lines here are numbered count + 1,
        /// unlike AddOrUpdateOrderLine, which continues after the highest number.
        /// </summary>
        public void AddOrUpdateOrderLinePerOrderType(OrderTypeExtension orderTypeExtension, Item selectedItem, OrderType orderType)
        {
            var order = Orders.List.FirstOrDefault(x => x.OrderType.Name.IsEquals(orderTypeExtension.Name));
            if (order == null)
            {
                var newOrder = new Order
                {
                    OrderType = orderType
                };
                newOrder.OrderLines.Add(new OrderLine
                {
                    Quantity = orderTypeExtension.Quantity,
                    Item = selectedItem,
                    LineNumber = newOrder.OrderLines.Count + 1
                });
                Orders.List.Add(newOrder);
                SaveChanges(true);
                return;
            }

            var orderLine = order.OrderLines.FirstOrDefault(x => x.ItemCode.IsEquals(selectedItem.ItemCode));
            if (orderLine == null)
            {
                order.OrderLines.Add(new OrderLine
                {
                    Quantity = orderTypeExtension.Quantity,
                    Item = selectedItem,
                    LineNumber = order.OrderLines.Count + 1
                });
            }
            else
            {
                // For an existing line, the extension's quantity replaces the old value and the
                // item is refreshed.
                orderLine.Quantity = orderTypeExtension.Quantity;
                orderLine.Item = selectedItem;
            }

            SaveChanges(true);
        }

        /// <summary>
        /// Removes the item's line from the order of the extension's type; missing orders or lines
        /// leave everything unchanged.
        /// </summary>
        public void RemoveOrderLinePerOrderType(OrderTypeExtension orderTypeExtension, Item selectedItem)
        {
            var order = Orders.List.FirstOrDefault(x => x.OrderType.Name.IsEquals(orderTypeExtension.Name));
            if (order == null)
            {
                return;
            }

            var orderLine = order.OrderLines.FirstOrDefault(x => x.ItemCode.IsEquals(selectedItem.ItemCode));
            if (orderLine == null)
            {
                return;
            }

            order.OrderLines.Remove(orderLine);
            if (!order.OrderLines.Any())
            {
                // An order left with no lines is dropped from the open list entirely.
                Orders.List.Remove(order);
            }

            SaveChanges(true);
        }

        /// <summary>
        /// Converts the back-office price to an excluding-VAT price using the line's item VAT
        /// settings and stores it as the custom price with zero discount. It then marks the line
        /// ManualPricesUpdated, which keeps it out of later loads and lets ChangeCustomer clear it.
        /// Returns true if any custom price differed.
        /// </summary>
        private bool UpdatePriceFromBackoffice(Order order, string itemCode, decimal price)
        {
            var priceChanged = false;
            var orderLines = order.OrderLines.Where(x => x.ItemCode.IsEquals(itemCode));
            if (orderLines == null)
            {
                return priceChanged;
            }

            foreach (var orderLine in orderLines)
            {
                // With the skip setting on, user-entered prices are left as they are.
                if (orderLine.HasChangeFlag(ChangeStatus.ManualPrice) && _settingsService.OrderSettings.SkipManualPricesWhileLoadingBackofficePrices)
                {
                    continue;
                }
                var priceToUse = price.GetPriceExcl(orderLine.Item.IsVatIncluded, orderLine.Item.VatPercentage);
                if (orderLine.CustomPrice != priceToUse)
                {
                    priceChanged = true;
                    OrderLineChanged?.Invoke(this, orderLine.Item?.ItemCode);
                }

                orderLine.CustomPrice = priceToUse;
                // Any custom discount is reset so the back-office price is used unchanged.
                orderLine.CustomDiscount = 0;
                orderLine.AddChangeFlag(ChangeStatus.ManualPricesUpdated);
            }

            return priceChanged;
        }

        /// <summary>
        /// Makes sure an order exists, then returns the selected order's first line for the item
        /// code, or null.
        /// </summary>
        private async Task<OrderLine> GetOrderLineForQuantityChange(Item item, bool disableOutstandingItems = false)
        {
            if (Order == null)
            {
                Order = new Order(_settingsService.OrderSettings.DefaultOrderType);
                Orders.Add(Order);
            }

            return Order.OrderLines?.FirstOrDefault(x => x.Item?.ItemCode == item.ItemCode);
        }

        private bool IsOutstandingItem(ItemBase item)
        {
            // Outstanding items are matched by the lower-case item code against the customer's
            // list; with no customer, nothing counts as outstanding.
            return Customer?.OutstandingItems != null && Customer.OutstandingItems.Contains(item.ItemCodeToLower);
        }
    }
}
