/*
 * The order state shared by the app: a list of orders with a current Order, its Customer and
 * currency, and change notifications through events and a HasChanges callback. Quantities are read
 * and changed per item, matrix header or matrix child, and order lines are added, updated or
 * removed, per order type too. Orders are stored, moved between statuses, restored or deleted, and
 * VAT, shipping and customer prices are calculated. Many mutating members take a saveChanges flag
 * that defaults to true, and SaveChanges is also exposed as its own call.
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models.Enums;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    /// <summary>
    /// The caller sets this delegate to decide, per item, whether an outstanding item may be added.
    /// </summary>
    public delegate Task<bool> HasPermissionToAddOutstandingItemDelegate(ItemBase item);

    public interface IOrderService
    {
        /// <summary>
        /// Orders holds all orders, while Order is the one being worked on; ChangeSelectedIndex
        /// takes an index.
        /// </summary>
        OrderList Orders { get; set; }
        Order Order { get; set; }
        
        decimal Count { get; }
        Customer Customer { get; }
        string CurrencySymbol { get; }
        /// <summary>
        /// A settable callback, separate from the three events below.
        /// </summary>
        Action HasChanges { get; set; }

        /// <summary>
        /// The quantity and line events carry a string argument; CustomerChanged carries none.
        /// </summary>
        event EventHandler<string> ItemQuantityChanged;
        event EventHandler<string> OrderLineChanged;
        event EventHandler CustomerChanged;

        HasPermissionToAddOutstandingItemDelegate HasPermissionToAddOutstandingItem { get; set; }

        void ChangeSelectedIndex(int index);
        bool RestoreOrderAllowed(OrderType currentOrderType);
        decimal? GetQuantity(Item item);
        decimal? GetQuantityForMatrixHeader(int matrixId, int headerId);
        decimal? GetQuantityForMatrixChild(int matrixId, int childId);
        OrderLine GetOrderLine(string itemCode);
        List<OrderLine> GetOrderLines(IEnumerable<Guid> ids);
        /// <summary>
        /// When quantity is null, the service chooses the new amount itself; ItemViewModel calls it
        /// this way.
        /// </summary>
        Task<decimal?> UpdateQuantity(Item item, decimal? quantity = null, bool saveChanges = true);
        Task<decimal?> SubstractQuantity(Item item, bool saveChanges = true);
        /// <summary>
        /// shippingCosts is optional; CalculateShippingCosts computes that amount separately.
        /// </summary>
        decimal CalculateVat(Order order, Customer customer , decimal? shippingCosts = null);
        decimal CalculateShippingCosts(Order order);
        Task<List<string>> ChangeOrCreateOrderType(OrderType orderType, Customer customer = null);
        Task<List<string>> ChangeCustomer(Customer customer, bool saveChanges = true);
        Task RefreshItemsOnOrders(bool saveChanges = true);
        Task RefreshCustomerOnOrders(bool saveChanges = true);
        Task<bool> StoreOrder(Order order, Customer customer, OrderStatus status);
        Task<bool> Delete(Order order);
        Task<bool> Move(StoredOrder order, OrderStatus status, OrderStatus newStatus);
        Task<bool> RestoreOrder(StoredOrder order, OrderStatus status, bool keepOriginal);
        void DeleteOrderLine(Guid id, bool saveChanges = true);
        void DeleteOrderLines(IEnumerable<Guid> ids, bool saveChanges = true);
        void RemoveOrderLineForItem(Item item, bool saveChanges = true);
        /// <summary>
        /// Takes an existing OrderLineBase, while AddOrderLine below starts from an ItemBase; both
        /// accept optional price, discount, instruction and delivery date.
        /// </summary>
        Task<OrderLine> AddOrUpdateOrderLine(OrderLineBase orderLine, decimal quantity, decimal? price, decimal? discount, string instruction = null, DateTime? deliveryDate = null, bool saveChanges = true, bool disableOutstandingItems = false);
        Task<OrderLine> AddOrderLine(ItemBase item, decimal quantity, decimal? price, decimal? discount, string instruction = null, DateTime? deliveryDate = null, bool saveChanges = true, bool disableOutstandingItems = false);
        List<OrderHeader> GetOrderHeaders();
        Task<List<StoredOrder>> GetStoredOrders(OrderStatus status);

        /// <summary>
        /// withDiscount defaults to true, and customer is optional.
        /// </summary>
        decimal GetCustomerPrice(ItemBase item, bool withDiscount = true, Customer customer = null);
        Task<bool> LoadPricesFromBackoffice(Order order = null);
        /// <summary>
        /// resetSignature and updateAllOrders both default to false.
        /// </summary>
        Task SaveChanges(bool resetSignature = false, bool updateAllOrders = false);
        void SaveSignature(string signatureBase64, PointF[] drawingPoints);
        void UpdateOrderTypes(OrderType defaultOrderType);
        void UpdateOrderAttachments(List<Attachment> attachments);
        /// <summary>
        /// Fills the given collection with the selected item's quantity per order type and returns
        /// nothing.
        /// </summary>
        void GetQuantityPerOrderType(ObservableCollection<OrderTypeExtension> orderTypeExtensions, Item selectedItem);
        void AddOrUpdateOrderLinePerOrderType(OrderTypeExtension orderTypeExtension, Item selectedItem, OrderType orderType);
        void RemoveOrderLinePerOrderType(OrderTypeExtension orderTypeExtension, Item selectedItem);
    }
}
