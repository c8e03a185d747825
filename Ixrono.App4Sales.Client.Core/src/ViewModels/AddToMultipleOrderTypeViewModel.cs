/*
 * Lets the user set a quantity of one item for each order type shown on the relation card, then
 * writes those quantities into the order lines. Prepare sets Item, and the OrderTypes getter
 * builds the list on first read and hands it to OrderService for the current quantities. Add walks
 * that list, removing the line for an invalid quantity and adding or updating it otherwise.
 */
using Ixrono.App4Sales.Client.Core.Comparers;
using System.Collections.ObjectModel;
using System.Linq;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class AddToMultipleOrderTypeViewModel : A4SViewModelBase<Item>
    {
        private Item _item;

        public Item Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }

        private ObservableCollection<OrderTypeExtension> _orderTypes;

        public ObservableCollection<OrderTypeExtension> OrderTypes
        {
            get
            {
                // Built once, on first read, and reads Item, so Prepare must have run before.
                if (_orderTypes == null)
                {
                    var orderTypes = new ObservableCollection<OrderTypeExtension>();
                    foreach (var ordertype in SettingsService.OrderSettings.OrderTypes.Where(x => x.OnRelationCard))
                    {
                        // An order type without item filters accepts every item; one with filters
                        // is shown only when any filter matches one of the item's class values
                        // under ItemClassLiteContainsComparer.
                        if (ordertype.ItemFilters == null)
                        {
                            orderTypes.Add(new OrderTypeExtension(SettingsService, Item) {Name = ordertype.Name, Quantity = 0});
                        }
                        else if (ordertype.ItemFilters.Any(x => Item.ItemClassValues.Contains(x, ItemClassLiteContainsComparer.Instance)))
                        {
                            orderTypes.Add(new OrderTypeExtension(SettingsService, Item) {Name = ordertype.Name, Quantity = 0});
                        }
                        
                    }

                    _orderTypes = orderTypes;
                    // Every entry starts at quantity 0, and the list is then passed with the item
                    // to OrderService.GetQuantityPerOrderType.
                    OrderService.GetQuantityPerOrderType(_orderTypes, Item);
                }

                return _orderTypes;
            }
            set { SetProperty(ref _orderTypes, value); }
        }

        public override void Prepare(Item parameter)
        {
            Item = parameter;
            if (string.IsNullOrEmpty(Item?.ItemCode))
            {
                // The view closes when the error is dismissed, not right away.
                ShowError("ItemNotFound".Translate(parameter), null, () => { NavigationService.Close(this); });
                return;
            }
        }

        public void Add()
        {
            AddItemPerOrderType();
        }

        /// <summary>
        ///     Adds the item per order type.
        /// </summary>
        private void AddItemPerOrderType()
        {
            foreach (var ordertype in OrderTypes)
            {
                // With negative quantities not allowed, quantity 0 removes the item's line for
                // that order type, while 3 adds or updates it.
                if (CheckInvalidQuantity(ordertype.Quantity))
                {
                    OrderService.RemoveOrderLinePerOrderType(ordertype, Item);
                    continue;
                }
                // OrderTypes was built from these same settings, so the lookup by name finds the
                // matching entry.
                var orderTypeToBeChanged = SettingsService.OrderSettings.OrderTypes.First(x => x.Name.IsEquals(ordertype.Name));
                OrderService.AddOrUpdateOrderLinePerOrderType(ordertype, Item, orderTypeToBeChanged);
            }
        }

        /// <summary>
        ///     Checks if quantity is invalid to add to the order lines
        /// </summary>
        /// <param name="quantity">Quantity to add to the order</param>
        /// <returns>True if is invalid, otherwise false</returns>
        private bool CheckInvalidQuantity(decimal quantity)
        {
            // Zero and negative quantities count as invalid unless QuantityMinusIsAllowed reports
            // true for that quantity and the user settings.
            if (quantity <= 0 && !(quantity.QuantityMinusIsAllowed(SettingsService.UserSettings)))
            {
                return true;
            }
            return false;
        }
    }
}
