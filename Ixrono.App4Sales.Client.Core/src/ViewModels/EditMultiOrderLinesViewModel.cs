/*
 * Edits several order lines at once through one shared form. Prepare works out each line's
 * effective price and discount. SetFieldValues then fills a shared field only when every selected
 * line has the same value, and clears the matching Different flag. Add saves each line in turn
 * through AddSingleOrderType. The protected Get overrides choose, per line, between the form value
 * and the line's own value: a non-zero quantity, a non-null discount or delivery date, a non-blank
 * instruction, or a price marked by _displayPrice wins. The VAT rate and package size are taken
 * from the items only when all lines agree.
 */
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Utils;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.MvvmcrossEx.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class EditMultiOrderLinesViewModel : AddToOrderViewModel
    {
        /// <summary>
        /// VAT rate used to convert between prices with and without VAT; it stays 0 unless every
        /// selected item has the same VAT percentage.
        /// </summary>
        private decimal _vatPercentage;
        private decimal _price;
        private decimal? _discount;
        private string _instruction;
        private DateTime? _deliveryDate;
        private List<OrderLine> _source;
        /// <summary>
        /// Marks Price as one value to apply to all lines; while false, DisplayPrice is null and
        /// GetPrice falls back to each line's own price.
        /// </summary>
        private bool _displayPrice = false;
        /// <summary>
        /// Step used by Plus and Minus; it stays 1 unless every selected item has the same purchase
        /// package size.
        /// </summary>
        private decimal _purchasePackageSize = 1;

        public override decimal Price
        {
            get => _price;
            set
            {
                SetProperty(ref _price, value);
                // DisplayPrice is derived from _price, so bound views must be told to refresh it.
                RaisePropertyChanged(() => DisplayPrice);
            }
        }

        public override decimal? Discount { get => _discount; set => SetProperty(ref _discount, value); }
        public override string Instruction
        {
            get => _instruction;
            set
            {
                // A real text change means the instruction no longer counts as cleared, so
                // GetInstruction uses the new text again.
                if (_instruction != value)
                {
                    InstructionsCleared = false;
                }
                SetProperty(ref _instruction, value);
            }
        }

        public override DateTime? DeliveryDate { get => _deliveryDate; set => SetProperty(ref _deliveryDate, value); }
        public List<OrderLine> Source { get => _source; set => SetProperty(ref _source, value); }
        /// <summary>
        /// With Source null the count interpolates as empty text, leaving only the translated word.
        /// </summary>
        public string NumberOfSelectedLines => $"{Source?.Count} {"Selected".Translate()}";

        public override decimal? DisplayPrice
        {
            get
            {
                // Null when the lines disagree on price, so the view shows no shared value.
                if (!_displayPrice)
                    return null;

                if (SettingsService.CatalogSettings.ShowPricesIncludingVat)
                {
                    // The including-VAT figure is computed from the customer and the shared rate;
                    // rounding here affects only what is shown.
                    return _price.GetPriceIncl(OrderService.Customer, _vatPercentage).Round(2);
                }
                else
                {
                    return _price.Round(2);
                }
            }
            set
            {
                // Clearing the field drops the shared price so each line keeps its own price on
                // save; _price itself is left as it was.
                if (!value.HasValue)
                {
                    _displayPrice = false;
                    return;
                }

                if (SettingsService.CatalogSettings.ShowPricesIncludingVat)
                {
                    // _price is held excluding VAT, so input shown including VAT is converted back
                    // before comparing.
                    value = value.Value.GetPriceExcl(OrderService.Customer, _vatPercentage);
                }

                // Comparing against the rounded stored price keeps the unrounded value when the
                // user re-enters what is shown, e.g. _price 9.994 shows 9.99, and entering 9.99
                // leaves 9.994 in place.
                if (value.HasValue && _price.Round(2) != value.Value)
                {
                    _displayPrice = true;
                    SetProperty(ref _price, value.Value);
                }
            }
        }
        public bool InstructionsCleared { get; set; }
        /// <summary>
        /// All five flags start true and only SetFieldValues clears them, so an empty selection
        /// reports differences.
        /// </summary>
        public bool HasDifferentValues => DifferentDeliveryDates || DifferentInstructions || DifferentQuantities || DifferentDiscounts || DifferentPrices;
        public bool DifferentPrices { get; set; } = true;
        public bool DifferentDiscounts { get; set; } = true;
        public bool DifferentQuantities { get; set; } = true;
        public bool DifferentInstructions { get; set; } = true;
        public bool DifferentDeliveryDates { get; set; } = true;
        public EditMultiOrderLinesViewModel(IItemService itemService) : base(itemService)
        {
        }

        /// <summary>
        /// A null or empty selection returns early, leaving every field at its default and every
        /// Different flag true.
        /// </summary>
        public override void Prepare(AddToOrderViewModelRequest parameter)
        {
            Source = parameter.OrderLines;
            if (Source == null || Source.Count == 0)
                return;

            var workingLine = Source.FirstOrDefault();

            List<decimal> prices = new List<decimal>();
            List<decimal> discounts = new List<decimal>();

            // Unless discounts apply to the backoffice price, lines flagged with the picking
            // allocation proposal use the customer price and the calculated discount (0 if none).
            // GetPrice and GetDiscount apply the same rule, so the saved values match the ones
            // compared here.
            if (!SettingsService.OrderSettings.DiscountOnBackofficePrice)
            {
                foreach (OrderLine ol in Source)
                {
                    if (ol.HasChangeFlag(ChangeStatus.ChangedItemInventoryPickingAllocationProposal))
                    {
                        prices.Add(OrderService.GetCustomerPrice(ol.Item));
                        discounts.Add(ol.CalculatedDiscount ?? 0);
                    }
                    else
                    {
                        prices.Add(ol.LinePrice);
                        discounts.Add(ol.LineDiscount);
                    }
                }
            }
            else
            {
                prices = Source.Select(x => x.LinePrice).ToList();
                discounts = Source.Select(x => x.LineDiscount).ToList();
            }

            SetFieldValues(workingLine, prices, discounts);
        }

        public override void Plus()
        {
            Quantity = Quantity.Add(SettingsService, _purchasePackageSize);
        }

        public override void Minus()
        {
            Quantity = Quantity.Minus(SettingsService, _purchasePackageSize);
        }

        public override async Task Add()
        {
            // Saving is blocked only when the quantity is negative and CheckInvalidQuantity
            // reports it; no line is touched in that case.
            if (Quantity < 0 && CheckInvalidQuantity(Quantity))
            {
                ShowError("NegativeOrderLinesNotAllowed".Translate());
                return;
            }

            // Lines are saved one after another, each awaited, and the view closes only after the
            // last one.
            foreach (var orderLine in Source)
            {
                await AddSingleOrderType(orderLine);
            }

            await NavigationService.Close(this);
        }

        public void ClearInstructions()
        {
            ShowConfirmDialog("ClearInstructions".Translate(), null, confirm =>
            {
                if (confirm)
                {
                    // Cleared after the setter, which resets the flag when the text changes.
                    Instruction = null;
                    InstructionsCleared = true;
                }
            });
        }

        protected override decimal GetQuantity(OrderLine orderLine)
        {
            // Zero means keep each line's own quantity, so a shared quantity of 0 cannot be
            // applied to all lines.
            return (Quantity != 0) ? Quantity : orderLine.Quantity;
        }

        protected override decimal GetPrice(OrderLine orderLine)
        {
            if (_displayPrice)
            {
                return Price;
            }

            if (!SettingsService.OrderSettings.DiscountOnBackofficePrice &&
                (orderLine.HasChangeFlag(ChangeStatus.ChangedItemInventoryPickingAllocationProposal)))
            {
                return OrderService.GetCustomerPrice(orderLine.Item);
            }

            return orderLine.LinePrice;
        }

        protected override decimal? GetDiscount(OrderLine orderLine)
        {
            if (Discount != null)
            {
                return Discount;
            }

            return !SettingsService.OrderSettings.DiscountOnBackofficePrice && orderLine.HasChangeFlag(ChangeStatus.ChangedItemInventoryPickingAllocationProposal) ? orderLine.CalculatedDiscount ?? 0 : orderLine.LineDiscount;
        }

        protected override string GetInstruction(OrderLine orderLine)
        {
            // A confirmed clear beats everything; blank or whitespace form text keeps each line's
            // own instruction.
            return InstructionsCleared ? null : (!String.IsNullOrWhiteSpace(Instruction) ? Instruction : orderLine.Instruction);
        }

        protected override DateTime? GetDeliveryDate(OrderLine orderLine)
        {
            return (DeliveryDate != null) ? DeliveryDate : orderLine.DeliveryDate;
        }

        private void SetFieldValues(OrderLine workingLine, List<decimal> prices, List<decimal> discounts)
        {
            // One distinct value means all lines agree, e.g. prices 5, 5, 5 fill Price with 5,
            // while 5, 6 leave Price at 0 and DifferentPrices true.
            if (prices.Distinct().Count() == 1)
            {
                // Set before Price so the DisplayPrice notification raised by the setter returns
                // the value rather than null.
                _displayPrice = true;
                Price = prices.FirstOrDefault();
                DifferentPrices = false;
            }

            if (discounts.Distinct().Count() == 1)
            {
                Discount = discounts.FirstOrDefault();
                DifferentDiscounts = false;
            }
            if (Source.Select(x => x.DeliveryDate).Distinct().Count() == 1)
            {
                DeliveryDate = workingLine.DeliveryDate;
                DifferentDeliveryDates = false;
            }

            if (Source.Select(x => x.Instruction).Distinct().Count() == 1)
            {
                // Going through the setter also resets InstructionsCleared when the text differs.
                Instruction = workingLine.Instruction;
                DifferentInstructions = false;
            }

            if (Source.Select(x => x.Quantity).Distinct().Count() == 1)
            {
                Quantity = workingLine.Quantity;
                DifferentQuantities = false;
            }

            if (Source.Select(x => x.Item.VatPercentage).Distinct().Count() == 1)
            {
                // A null VAT percentage shared by all items counts as one distinct value and
                // becomes 0.
                _vatPercentage = workingLine.Item.VatPercentage ?? 0;
            }

            if (Source.Select(x => x.Item.PurchasePackageSize).Distinct().Count() == 1)
            {
                _purchasePackageSize = workingLine.Item.PurchasePackageSize;
            }
        }
    }
}
