/*
 * Base view model for an item's detail view. Once Item is set and LoadExtraInfo is called, it
 * fills the derived display state: image and thumbnails, formatted price and package size, stock
 * and delivery dates, free fields and attachments. LoadExtraInfo clears the previous item's state
 * first, then loads each part through ItemService and IRealTimeDataService. Where the server gives
 * nothing, it falls back to offline data. Stock and delivery dates are fetched on pool threads,
 * while free fields and attachments are awaited in turn. The panel expand flags are static, so
 * every instance shares one open/closed state per panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Controls;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Services;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public abstract class ItemViewModelBase<TViewModelRequest> : A4SViewModelBase<TViewModelRequest>, IThumbnailViewModel
    {
        private static Logger Log = new Logger(typeof(ItemViewModelBase<TViewModelRequest>));

        protected readonly IRealTimeDataService _realTimeDataService;
        protected readonly TextProviderBuilder _textProvider;

        private Item _item;

        private FreeFields _freeFields;
        private string _freeFieldsCaption;

        private List<StockValue> _stockInformation;

        private List<OptKvp<string, string>> _deliveryDates;

        private bool _loadingStock;
        private string _imageUrl;
        private List<string> _thumbnails;
        private string _price;
        private string _purchasePackageSize;
        /// <summary>
        /// Static, so a panel opened or closed on one item view stays that way for every later item
        /// view; only the item details panel starts expanded.
        /// </summary>
        private static bool _expandItemDetails = true;
        private static bool _expandAttachments;
        private static bool _expandFreeFields;
        private static bool _expandStockInformation;

        public ItemViewModelBase(IRealTimeDataService realTimeDataService)
        {
            _realTimeDataService = realTimeDataService;
            // Resolved with `as`, so it is null when the registered builder is not a
            // TextProviderBuilder; FreeFieldsCaption guards against that with ?.
            _textProvider = Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>() as TextProviderBuilder;
        }

        public virtual Item Item
        {
            get { return _item; }
            set
            {
                SetProperty(() => this.Item, ref _item, value);
            }
        }

        public string ItemDescription
        {
            get
            {
                if (Item == null)
                {
                    return "";
                }

                // Picks the description in the current customer's language from Item.Descriptions,
                // with Item.Description also passed in; the language code is null when no customer
                // is set.
                return ItemService.GetItemDescription(Item.Descriptions, Item.Description, OrderService.Customer?.LanguageCode);
            }
        }

        private ObservableCollection<ItemAttachmentViewModel> _itemAttachments = new ObservableCollection<ItemAttachmentViewModel>();
        public ObservableCollection<ItemAttachmentViewModel> ItemAttachments
        {
            get { return _itemAttachments; }
            set
            {
                SetProperty(() => this.ItemAttachments, ref _itemAttachments, value);
            }
        }

        /// <summary>
        /// Computed from the collection, so no change event fires for it automatically;
        /// LoadExtraInfo raises it after clearing ItemAttachments and again after filling it.
        /// </summary>
        public bool HasAttachments => ItemAttachments.Count > 0;

        public string AttachmentsCaption => "Attachments".Translate();

        public FreeFields FreeFields
        {
            get { return _freeFields; }
            set
            {
                SetProperty(() => this.FreeFields, ref _freeFields, value);
                // The caption of new free fields is worked out again.
                _freeFieldsCaption = null;
                RaisePropertyChanged(() => this.FreeFieldsCaption);
                RaisePropertyChanged(() => this.HasFreeFields);
            }
        }

        /// <summary>
        /// False when the setting hides free fields, when FreeFields or its Fields list is null, or
        /// when the list is empty (a null count compared with 0 is false).
        /// </summary>
        public bool HasFreeFields => !SettingsService.CatalogSettings.HideFreeFieldsOnItemView && FreeFields?.Fields?.Count > 0;

        public bool ShowStock => SettingsService.CatalogSettings.ShowStock;

        public bool HidePrice => SettingsService.CatalogSettings.HidePricesInCatalog;

        public string FreeFieldsCaption
        {
            get
            {
                // The caption is cached once it is non-blank until FreeFields changes. A caption
                // in the current UI language wins over DefaultCaption.
                if (string.IsNullOrWhiteSpace(_freeFieldsCaption))
                {
                    _freeFieldsCaption = FreeFields?.Captions?.FirstOrDefault(x => x.LanguageCode == _textProvider?.CurrentLanguage?.Id)?.Value;
                    if (string.IsNullOrWhiteSpace(_freeFieldsCaption))
                    {
                        _freeFieldsCaption = FreeFields?.DefaultCaption;
                    }
                }
                return _freeFieldsCaption.Translate();
            }
        }

        public List<StockValue> StockInformation
        {
            get { return _stockInformation; }
            set
            {
                SetProperty(() => this.StockInformation, ref _stockInformation, value);
                // Raised with every new stock list so views re-read StockVisible, which is virtual
                // and may be overridden.
                RaisePropertyChanged(() => StockVisible);
            }
        }


        public List<OptKvp<string, string>> DeliveryDates
        {
            get { return _deliveryDates; }
            set
            {
                SetProperty(() => this.DeliveryDates, ref _deliveryDates, value);
            }
        }

        /// <summary>
        /// Stock only shows online; the offline stock that LoadStockInfo puts in StockInformation
        /// is hidden by this base check.
        /// </summary>
        public virtual bool StockVisible => SettingsService.CatalogSettings.ShowStock && SettingsService.ConnectionSettings.OnlineMode && Item != null;

        public bool LoadingStock
        {
            get { return _loadingStock; }
            set
            {
                SetProperty(() => this.LoadingStock, ref _loadingStock, value);
            }
        }

        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                SetProperty(() => this.ImageUrl, ref _imageUrl, value);
            }
        }

        public List<string> Thumbnails
        {
            get { return _thumbnails; }
            set
            {
                SetProperty(() => this.Thumbnails, ref _thumbnails, value);
            }
        }

        public string Price
        {
            get { return _price; }
            set
            {
                SetProperty(() => this.Price, ref _price, value);
            }
        }

        public string PurchasePackageSize
        {
            get { return _purchasePackageSize; }
            set
            {
                SetProperty(() => this.PurchasePackageSize, ref _purchasePackageSize, value);
            }
        }

        public bool ExpandItemDetails
        {
            get { return _expandItemDetails; }
            set
            {
                SetProperty(() => this.ExpandItemDetails, ref _expandItemDetails, value);
            }
        }

        public bool ExpandAttachments
        {
            get { return _expandAttachments; }
            set
            {
                SetProperty(() => this.ExpandAttachments, ref _expandAttachments, value);
            }
        }

        public bool ExpandFreeFields
        {
            get { return _expandFreeFields; }
            set
            {
                SetProperty(() => this.ExpandFreeFields, ref _expandFreeFields, value);
            }
        }

        public bool ExpandStockInformation
        {
            get { return _expandStockInformation; }
            set
            {
                SetProperty(() => this.ExpandStockInformation, ref _expandStockInformation, value);
            }
        }

        /// <summary>
        /// A thumbnail counts as selected when it is the image currently shown; ThumbnailSelected
        /// changes that image.
        /// </summary>
        public bool IsSelected(string imageUrl)
        {
            return this.ImageUrl == imageUrl;
        }

        public void ThumbnailSelected(string url)
        {
            ImageUrl = url;
        }

        public async Task ShowImage()
        {
            // Passes the item code and every picture id in Sequence order, the same order used to
            // build Thumbnails.
            await NavigationService.Navigate<PictureViewModel, PictureViewModelRequest>(new PictureViewModelRequest(Item.ItemCode, Item.PictureLinks.OrderBy(x => x.Sequence).Select(x => x.ItemPictureId).ToList()));
        }

        /// <summary>
        /// async void, so callers cannot await it; every failure is caught and logged below rather
        /// than surfaced.
        /// </summary>
        protected async void LoadExtraInfo()
        {
            try
            {
                // The previous item's state is cleared first, so nothing stale shows while the new
                // item loads or when Item is null. Resetting StockInformation to null also lets
                // the StockInformation == null check in LoadStockInfo pass.
                ImageUrl = null;
                Thumbnails = null;
                FreeFields = null;
                StockInformation = null;
                LoadingStock = false;
                ItemAttachments.Clear();
                await RaisePropertyChanged(() => this.HasAttachments);
                if (Item == null)
                {
                    return;
                }

                
                ImageUrl = ItemService.GetImageUrl(Item.PictureId);
                // Example: the symbol "€" and a display price of 1234.5 give "€ 1,234.50"; N2 uses
                // the current culture's separators.
                Price = OrderService.CurrencySymbol + " " + ItemService.GetDisplayPrice(Item).ToString("N2");
                // The custom format drops trailing zeros and rounds to two decimals: 12 gives
                // "12", 1.234 gives "1.23", and 0 gives an empty string.
                PurchasePackageSize = Item.PurchasePackageSize.ToString("######.##");

                // Thumbnails appear only when there are at least two pictures; with one or none,
                // only the main image is shown.
                if (Item.PictureLinks?.Count > 1)
                {
                    Thumbnails = Item.PictureLinks.OrderBy(sort => sort.Sequence).Select(x => ItemService.GetImageUrl(x.ItemPictureId)).ToList();
                }
                else
                {
                    Thumbnails = null;
                }

                // Not awaited: stock and delivery dates load in the background while free fields
                // and attachments continue here.
                this.LoadStockInfo();
                if (!SettingsService.CatalogSettings.HideFreeFieldsOnItemView)
                {
                    // Assigned through the setter, which clears the cached caption; customer free
                    // fields are then appended to this same instance.
                    FreeFields = await ItemService.LoadFreeFields(Item.Index);

                    await LoadFreeFieldsForCustomer();
                }

                var attachments = await ItemService.LoadAttachments(Item.ItemCode);

                foreach (var itemAttachment in attachments)
                {
                    ItemAttachments.Add(new ItemAttachmentViewModel(itemAttachment));
                }
                await RaisePropertyChanged(() => this.HasAttachments);

                // Runs last so the popup action is attached to every field, including those added
                // for the customer.
                RefreshFreeFields();
            }
            catch (Exception ex)
            {
                Log.Error("Unknown error while loading the extra info " + Item?.ItemCode, ex);
            }
        }

        protected void LoadStockInfo()
        {
            // Stock is fetched only for an item that has a code, when no stock is loaded yet and
            // the setting shows stock.
            LoadingStock = !string.IsNullOrEmpty(Item?.ItemCode) && StockInformation == null && SettingsService.CatalogSettings.ShowStock;

            if (LoadingStock)
            {
                if (!SettingsService.ConnectionSettings.OnlineMode)
                {
                    LoadingStock = false;
                    // Offline, local stock is read synchronously and the loading flag is turned
                    // off at once.
                    StockInformation = ItemService.GetOfflineStock(Item, SettingsService.CatalogSettings.ShowStockAmount);
                }
                else
                {
                    // Runs on a pool thread and sets bound properties from there. If the server
                    // returns nothing or fails, offline stock is used instead. Item is read when
                    // the task runs, so a switch to another item in the meantime fetches the new
                    // item's stock.
                    Task.Run(async () =>
                  {
                      // ContinueWith turns a faulted or cancelled request into null, so the await
                      // does not throw and the ?? below falls back to offline stock. Only the
                      // first result is used, since a single code is requested.
                      var itemStock = (await _realTimeDataService.GetStockForItems(new List<string>() { Item?.ItemCode }, SettingsService.CatalogSettings.ShowStockAmount, OrderService.Order?.OrderType?.Id, SettingsService.UserSettings.DefaultWarehouse, OrderService.Order?.OrderDate).ContinueWith(t => t.Status == TaskStatus.RanToCompletion ? t.Result : null))?.FirstOrDefault();
                      StockInformation = itemStock?.StockValues ?? ItemService.GetOfflineStock(Item, SettingsService.CatalogSettings.ShowStockAmount);
                      LoadingStock = false;
                  });
                }
            }

            // Delivery dates follow their own setting, independent of whether stock was loaded
            // above.
            if (SettingsService.CatalogSettings.ShowNextDeliveryDates)
            {
                if (!SettingsService.ConnectionSettings.OnlineMode)
                {
                    DeliveryDates = ItemService.GetOfflineDeliveryDate(Item);
                }
                else
                {
                    // Same fallback as stock: offline delivery dates when the server gives none or
                    // fails.
                    Task.Run(async () =>
                    {
                        var deliveryDate = (await _realTimeDataService.GetDeliveryDates(new List<string>() { Item?.ItemCode }).ContinueWith(t => t.Status == TaskStatus.RanToCompletion ? t.Result : null))?.FirstOrDefault();
                        DeliveryDates = deliveryDate?.DeliveryDates ?? ItemService.GetOfflineDeliveryDate(Item);
                    });
                }
            }
        }

        public void ExpandCollapseItemDetails()
        {
            ExpandItemDetails = !ExpandItemDetails;
        }
        public void ExpandCollapseAttachments()
        {
            ExpandAttachments = !ExpandAttachments;
        }
        public void ExpandCollapseStockInformation()
        {
            ExpandStockInformation = !ExpandStockInformation;
        }
        public void ExpandCollapseFreeFields()
        {
            ExpandFreeFields = !ExpandFreeFields;
        }

        private async Task LoadFreeFieldsForCustomer()
        {
            // Without a customer code there is nothing customer-specific to fetch.
            if (string.IsNullOrEmpty(OrderService.Customer?.Code))
            {
                return;
            }

            // Gives the customer fields an instance to append to when no item free fields were
            // loaded; the setter also resets the cached caption.
            if (FreeFields?.Fields == null)
            {
                FreeFields = new FreeFields();
            }
            try
            {
                var result = await _realTimeDataService.GetFreeFieldsForCustomer(Item.ItemCode, OrderService.Customer.Code);

                // A missing or empty result leaves the item's own free fields unchanged.
                if (result == null || !result.Fields.Any())
                {
                    return;
                }

                // A non-blank customer caption replaces the item's default caption and is stored
                // already translated.
                if (!string.IsNullOrWhiteSpace(result.DefaultCaption))
                {
                    FreeFields.DefaultCaption = result.DefaultCaption.Translate();
                }

                // Appended after the item's own fields, so those keep their place at the front of
                // the list.
                FreeFields.Fields.AddRange(result.Fields);
                RaisePropertyChanged(() => FreeFields);
            }
            catch (Exception ex)
            {
                // Failures are only logged; the item free fields already loaded stay in place.
                Log.Error("Customer freefields not loaded", ex);
            }
        }

        private void RefreshFreeFields()
        {
            if (FreeFields == null || !FreeFields.Fields.Any())
            {
                return;
            }

            FreeFields.Fields.ForEach(x =>
                 {
                     // Each field gets an action that shows its Value in an info popup, titled
                     // with the translated prefix and the field's Name.
                     x.ShowDescription = () => { base.ShowInfoConfirm(x.Value, "ShowFreeFieldPopUpTitle".Translate() + " " + x.Name); };
                 });
            // Raised together so views re-read the fields, caption and visibility after the
            // customer fields were added and wired.
            RaisePropertyChanged(() => FreeFields);
            RaisePropertyChanged(() => FreeFieldsCaption);
            RaisePropertyChanged(() => HasFreeFields);
        }
    }
}
