/*
 * Lets the user set the quantity, price, discount, instruction and delivery date for one item
 * before it goes into the current order. Prepare loads the item by its code. It then fills the
 * editable fields from an existing order line, either the one passed in or the one found by item
 * code, or else from the customer price and default discount. Plus, Minus and DisplayPrice change
 * the fields, and Add checks the quantity, writes the line through the order service and closes
 * the view.
 */
using Acr.UserDialogs;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Plugins;
using System;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class AddToOrderViewModel : A4SViewModelBase<AddToOrderViewModelRequest>, IEditOrderLineViewModel
    {
        /// <summary>
        /// Used only in Prepare, to load the item by code.
        /// </summary>
        private IItemService _itemService;

        public AddToOrderViewModel(IItemService itemService)
        {
            _itemService = itemService;
        }

        /// <summary>
        /// The line being edited, or null when a new line will be added; set in Prepare and read by
        /// HasPriceFromBackoffice and the Add path.
        /// </summary>
        OrderLine _orderLine;
        bool _hideDetailsButton;
        public bool HideDetailsButton
        {
            get { return _hideDetailsButton; }
            set { SetProperty(ref _hideDetailsButton, value); }
        }

        Item _item;
        decimal _quantity;
        string _instruction;
        decimal? _discount;
        decimal _price;
        DateTime? _deliveryDate;

        /// <summary>
        /// Discount can be edited only when the user setting allows it and the general settings are
        /// not locked.
        /// </summary>
        public bool DiscountAllowed => SettingsService.UserSettings.DiscountAllowed && !Locked;

        public bool UseDeliveryDate => SettingsService.OrderSettings.UseDeliveryDate;

        public Item Item
        {
            get { return _item; }
            set { SetProperty(ref _item, value); }
        }

        public decimal Quantity
        {
            get { return _quantity; }
            set { SetProperty(ref _quantity, value); }
        }

        public virtual string Instruction
        {
            get { return _instruction; }
            set { SetProperty(ref _instruction, value); }
        }

        public virtual decimal? Discount
        {
            get { return _discount; }
            set { SetProperty(ref _discount, value); }
        }

        public virtual decimal Price
        {
            get { return _price; }
            set
            {
                SetProperty(ref _price, value);
                // DisplayPrice is derived from Price, so it is notified too.
                RaisePropertyChanged(() => DisplayPrice);
            }
        }

        /// <summary>
        /// Two-decimal price, including VAT when the catalog shows prices that way; Item may still
        /// be null here, which passes a null VAT percentage.
        /// </summary>
        public decimal PriceReadOnly
        {
            get
            {
                if (SettingsService.CatalogSettings.ShowPricesIncludingVat)
                {
                    return MathEx.Round(Price.GetPriceIncl(OrderService.Customer, Item?.VatPercentage), 2);
                }
                else
                {
                    return MathEx.Round(Price, 2);
                }
            }
        }

        public virtual DateTime? DeliveryDate
        {
            get { return _deliveryDate; }
            set { SetProperty(ref _deliveryDate, value); }
        }

        public bool Locked => SettingsService.GeneralSettings.Locked;

        /// <summary>
        /// True when the edited line carries the PriceFromOnline change flag.
        /// </summary>
        public bool HasPriceFromBackoffice => _orderLine.HasChangeFlag(ChangeStatus.PriceFromOnline);

        /// <summary>
        /// Same rounding as PriceReadOnly, but only when the line has a back-office price;
        /// otherwise null.
        /// </summary>
        public decimal? PriceFromBackoffice
        {
            get
            {
                if (HasPriceFromBackoffice)
                {
                    if (SettingsService.CatalogSettings.ShowPricesIncludingVat)
                    {
                        return MathEx.Round(Price.GetPriceIncl(OrderService.Customer, Item.VatPercentage), 2);
                    }
                    else
                    {
                        return MathEx.Round(Price, 2);
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The getter returns null while a back-office price applies, so the editable price shows
        /// empty and PriceFromBackoffice is used instead.
        /// </summary>
        public virtual decimal? DisplayPrice
        {
            get
            {
                if (HasPriceFromBackoffice)
                    return null;
                if (SettingsService.CatalogSettings.ShowPricesIncludingVat)
                {
                    return MathEx.Round(Price.GetPriceIncl(OrderService.Customer, Item?.VatPercentage), 2);
                }
                else
                {
                    return MathEx.Round(Price, 2);
                }
            }
            set
            {
                // With a back-office price, null falls back to the current Price and a non-null
                // value is kept without any VAT conversion.
                if (HasPriceFromBackoffice)
                {
                    value ??= Price;
                }
                else
                {
                    // Without a back-office price, null becomes 0, and an amount that includes VAT
                    // is converted back to the price excluding VAT.
                    value ??= 0;
                    if (SettingsService.CatalogSettings.ShowPricesIncludingVat)
                    {
                        value = value.Value.GetPriceExcl(OrderService.Customer, Item.VatPercentage);
                    }
                    else
                    {
                        value ??= 0;
                    }
                }
                // The write happens only when the rounded current price differs. For example, a
                // stored 10.004 and a typed 10.00 leave the unrounded 10.004 in place. SetProperty
                // here reports the change under the name DisplayPrice, not Price.
                if (MathEx.Round(Price, 2) != value)
                {
                    SetProperty(ref _price, value.Value);
                }
            }
        }

        /// <summary>
        /// If the item code is blank, it returns before any field is set. HideDetailsButton is set
        /// before the item load is awaited.
        /// </summary>
        public async override void Prepare(AddToOrderViewModelRequest parameter)
        {
            if (string.IsNullOrWhiteSpace(parameter.ItemCode))
            {
                return;
            }

            HideDetailsButton = parameter.HideDetailsButton;

            Item = await _itemService.GetItemByCode(parameter.ItemCode);
            if (string.IsNullOrEmpty(Item?.ItemCode))
            {
                // The error's callback closes this view once the message is dismissed.
                ShowError("ItemNotFound".Translate(parameter.ItemCode), null, () => NavigationService.Close(this));
                return;
            }

            // A line passed in takes precedence; otherwise the current order is searched by item
            // code, and null means a new line.
            _orderLine = parameter.OrderLine == null ? OrderService.GetOrderLine(Item.ItemCode) : parameter.OrderLine;
            if (_orderLine != null)
            {
                Quantity = _orderLine.Quantity;
                Instruction = _orderLine.Instruction;
                DeliveryDate = _orderLine.DeliveryDate;
                Discount = _orderLine.LineDiscount;
                Price = _orderLine.LinePrice;

                // When discounting a back-office price isn't allowed, the line's values are
                // replaced by its calculated discount and the plain customer price.
                if (HasPriceFromBackoffice && !SettingsService.OrderSettings.DiscountOnBackofficePrice)
                {
                    Discount = _orderLine.CalculatedDiscount;
                    Price = OrderService.GetCustomerPrice(Item, false);
                }
            }
            else
            {
                // Quantity starts at 0, so one Plus step gives the first quantity. This needs Item
                // to be loaded, because the step uses its package size.
                Plus();
                Price = OrderService.GetCustomerPrice(Item, false);
                if (Item.AcceptsDefaultDiscount)
                {
                    // A null customer leaves the discount null.
                    Discount = OrderService.Customer?.Discount;
                }
            }
        }

        public async Task Cancel()
        {
            await NavigationService.Close(this);
        }

        /// <summary>
        /// The step size and its rules come from the package size and the settings passed to the
        /// extension.
        /// </summary>
        public virtual void Plus()
        {
            Quantity = Quantity.Add(SettingsService, Item.PurchasePackageSize);
        }

        public virtual void Minus()

        {
            Quantity = Quantity.Minus(SettingsService, Item.PurchasePackageSize);
        }

        /// <summary>
        /// An invalid quantity shows an error and keeps the view open. Otherwise the line is
        /// written and the view is closed.
        /// </summary>
        public virtual async Task Add()
        {
            if (CheckInvalidQuantity(GetQuantity(_orderLine)))
            {
                ShowError("NegativeOrderLinesNotAllowed".Translate());
                return;
            }

            await AddSingleOrderType(_orderLine);
            await NavigationService.Close(this);
        }

        protected async Task AddSingleOrderType(OrderLine orderLine)
        {
            // Checked again here because this protected method can be called without going through
            // Add.
            if (CheckInvalidQuantity(GetQuantity(orderLine)))
            {
                ShowError("NegativeOrderLinesNotAllowed".Translate());
                return;
            }

            // Null counts as 0 in the calculated discount, so a calculated 5.004 and an edited 5
            // match. When the edited discount and price equal the line's calculated values, null
            // is passed for both. Otherwise the edited values are passed, and with no line a new
            // one is added for Item.
            if (orderLine != null && GetDiscount(orderLine) == MathEx.Round(orderLine.CalculatedDiscount ?? 0, 2) &&
                GetPrice(orderLine) == orderLine.CustomerPriceWithoutDiscount)
            {
                await OrderService.AddOrUpdateOrderLine(orderLine, GetQuantity(orderLine), null, null,
                    GetInstruction(orderLine), GetDeliveryDate(orderLine), true, false);
            }
            else if (orderLine != null)
            {
                await OrderService.AddOrUpdateOrderLine(orderLine, GetQuantity(orderLine),
                    GetPrice(orderLine), GetDiscount(orderLine), GetInstruction(orderLine),
                    GetDeliveryDate(orderLine), true, false);
            }
            else
            {
                await OrderService.AddOrderLine(Item, GetQuantity(orderLine),
                    GetPrice(orderLine), GetDiscount(orderLine), GetInstruction(orderLine),
                    GetDeliveryDate(orderLine), true, false);
            }
        }

        /// <summary>
        /// A positive quantity is always valid. Zero or a negative quantity is valid only when
        /// QuantityMinusIsAllowed permits it under the user settings.
        /// </summary>
        protected bool CheckInvalidQuantity(decimal quantity)
        {
            if (quantity <= 0 && !quantity.QuantityMinusIsAllowed(SettingsService.UserSettings))
            {
                return true;
            }

            return false;
        }

        public async Task ShowItemDetails()
        {
            // This view closes before the details of the same item are opened.
            await NavigationService.Close(this);
            await NavigationService.Navigate<ItemDetailsViewModel, Item>(Item);
        }

        /// <summary>
        /// Rounds away from zero to the next multiple of the package size when deviating is not
        /// allowed; with package size 6, quantity 8 gives 8 - 2 + 6 = 12 and -8 gives -12.
        /// </summary>
        protected virtual decimal GetQuantity(OrderLine orderLine)
        {
            if (SettingsService.CatalogSettings.DontDeviateFromPackageSize)
            {
                // The C# remainder keeps the sign of Quantity, so subtracting it moves toward zero
                // before one package is added in the same direction.
                decimal extra = Quantity % Item.PurchasePackageSize;
                if (extra != 0)
                {
                    return Quantity - extra + Math.Sign(Quantity) * Item.PurchasePackageSize;
                }
            }

            return Quantity;
        }

        /// <summary>
        /// This and the Get* methods below ignore orderLine and return the edited fields. They are
        /// virtual so a derived view model can supply values based on the line.
        /// </summary>
        protected virtual decimal GetPrice(OrderLine orderLine)
        {
            return Price;
        }

        protected virtual decimal? GetDiscount(OrderLine orderLine)
        {
            return Discount;
        }

        protected virtual string GetInstruction(OrderLine orderLine)
        {
            return Instruction;
        }

        protected virtual DateTime? GetDeliveryDate(OrderLine orderLine)
        {
            return DeliveryDate;
        }
    }
}
