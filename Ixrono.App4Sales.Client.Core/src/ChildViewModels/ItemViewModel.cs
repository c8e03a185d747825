/*
 * Wraps one catalog Item for display and forwards most properties straight to it. Descriptions,
 * image URLs and prices come from item and order services that are looked up in the MvvmCross IoC
 * container on every read. Quantity changes go to the order service. Opening the add-to-order
 * popup and the item details goes through ParentViewModel. For matrix items, ParentViewModel must
 * be set before the two button-visibility properties are read.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels;
using Ixrono.App4Sales.Client.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.ChildViewModels
{
    public class ItemViewModel : MvxViewModel, IItemObject
    {
        /// <summary>
        /// These are expression-bodied static properties, so each read calls Resolve again and
        /// nothing is cached; the services must already be registered when a binding first reads a
        /// dependent property.
        /// </summary>
        private static ISettingsService _settingsService => Mvx.IoCProvider.Resolve<ISettingsService>();
        private static IItemService _itemService => Mvx.IoCProvider.Resolve<IItemService>();
        private static IOrderService _orderService => Mvx.IoCProvider.Resolve<IOrderService>();

        public ItemViewModel(Item item)
        {
            Item = item;
        }

        public Item Item { get; }

        /// <summary>
        /// This check and SearchDescription and ItemClassValues use a null-conditional on Item; the
        /// other forwarding members dereference Item directly.
        /// </summary>
        public bool HasItem => !string.IsNullOrWhiteSpace(Item?.ItemCode);
        public string ItemCode => Item.ItemCode;
        public string EanCode => Item.EanCode;
        public int? MatrixParentId => Item.MatrixParentId;
        /// <summary>
        /// The item service picks a text from the Descriptions translations, with Item.Description
        /// as the default. When the order service has no Customer, the language code passed is
        /// null.
        /// </summary>
        public string CatalogDescription => _itemService.GetItemDescription(Descriptions, Item.Description, _orderService.Customer?.LanguageCode);
        public string SearchDescription => Item?.SearchDescription;
        public List<ItemClassLite> ItemClassValues => Item?.ItemClassValues;

        [JsonIgnore]
        public CatalogViewModelBase ParentViewModel { get; set; }

        [JsonIgnore]
        public decimal SalesPrice
        {
            get => Item.SalesPrice;
            set => Item.SalesPrice = value;
        }

        [JsonIgnore]
        public decimal SalesPriceExcl
        {
            get => Item.SalesPriceExcl;
            set => Item.SalesPriceExcl = value;
        }

        [JsonIgnore]
        public string PictureId
        {
            get => Item.PictureId;
            set => Item.PictureId = value;
        }

        [JsonIgnore]
        public int? StockIndicator
        {
            get => Item.StockIndicator;
            set => Item.StockIndicator = value;
        }

        public string ImageUrl => _itemService.GetImageUrl(PictureId);
        public decimal CustomerPrice => _itemService.GetDisplayPrice(Item, true);
        public DateTime? Created => Item.Created;
        public int? FreeSortField => Item.FreeSortField;
        public List<Translation> Descriptions => Item.Descriptions;
        public string Description => CatalogDescription;

        /// <summary>
        /// This property and MultiOrderTypesButtonVisible split on the same two catalog settings:
        /// plus/minus needs both settings off, the multi-type button needs either one on. A matrix
        /// item (MatrixParentId set) shows either button only when ParentViewModel.FilterTopEnabled
        /// is true, so ParentViewModel must not be null then.
        /// </summary>
        public bool PlusMinusButtonsVisible =>
            !_settingsService.CatalogSettings.AddItemPerOrderType
            && !_settingsService.CatalogSettings.ShowPopupWhenAddingItemToOrder
            && (!Item.MatrixParentId.HasValue || ParentViewModel.FilterTopEnabled);

        public bool MultiOrderTypesButtonVisible =>
            (_settingsService.CatalogSettings.AddItemPerOrderType || _settingsService.CatalogSettings.ShowPopupWhenAddingItemToOrder)
            && (!Item.MatrixParentId.HasValue || ParentViewModel.FilterTopEnabled);

        public string DisplayPrice
        {
            get
            {
                // Example: CustomerPrice 12.5 with currency symbol "€" gives "€ 12.50" (N2 follows
                // the current culture). A price of 0 with a non-empty FreeItemText gives that text
                // instead; with empty text it gives "€ 0.00". CustomerPrice calls the item service
                // again on each read.
                if (CustomerPrice != 0 || string.IsNullOrEmpty(_settingsService.UserSettings.FreeItemText))
                    return _orderService.CurrencySymbol + " " + CustomerPrice.ToString("N2");
                return _settingsService.UserSettings.FreeItemText;
            }
        }

        public async Task<decimal?> UpdateQuantity()
        {
            if (Item == null)
                return null;
            // A null quantity and saveChanges true are passed; the order service's result is
            // returned as is, and a missing Item yields null without a call.
            return await _orderService.UpdateQuantity(Item, null, true);
        }

        public async Task<decimal?> SubstractQuantity()
        {
            if (Item == null)
                return null;
            return await _orderService.SubstractQuantity(Item, true);
        }

        public async Task ShowAddToOrderPopup()
        {
            // Unlike ShowItemDetails, this does not check ParentViewModel or Item for null first.
            await ParentViewModel.ShowAddToOrderPopup(Item);
        }

        public decimal? GetQuantity()
        {
            return _orderService.GetQuantity(Item);
        }

        public async Task ShowItemDetails()
        {
            if (Item != null && ParentViewModel != null)
                await ParentViewModel.ItemSelected(Item);
        }
    }
}
