/*
 * Offline catalog access for items: it reads and writes items, free fields, matrices, picture sync
 * info and viewmodel lists through StorageService, and fetches item attachments through
 * RestService. It also works out display prices, descriptions in a chosen language and stock or
 * delivery rows. Most lookups reload the whole item batch through LoadItems and filter it in
 * memory. Settings and the current UI language are resolved once in the constructor and read on
 * each call.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.JsonLocalization;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Services.Storage;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Requests;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Services;
using Ixrono.MvvmcrossEx.Models;

namespace Ixrono.App4Sales.Client.Core.Services
{
    public class ItemService : StorageBase, IItemService
    {
        private readonly ISettingsService _settingsService;
        private readonly TextProviderBuilder _languageService;

        /// <summary>
        /// Both dependencies come from the MvvmCross IoC container, so it must be set up before the
        /// service is built.
        /// </summary>
        public ItemService()
        {
            _settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
            // The cast to TextProviderBuilder is needed because CurrentLanguage is read from that
            // concrete type in GetItemDescription.
            _languageService = Mvx.IoCProvider.Resolve<IMvxTextProviderBuilder>() as TextProviderBuilder;
        }


        public bool StockIndicatorVisible => _settingsService.CatalogSettings.StockIndicatorVisibleInCatalog;

        /// <summary>
        /// Starts from the customer price, with or without discount, and adds VAT only when the
        /// catalog setting asks for prices including VAT.
        /// </summary>
        public decimal GetDisplayPrice(ItemBase item, bool withDiscount)
        {
            var price = OrderService.GetCustomerPrice(item, withDiscount);
            if (_settingsService.CatalogSettings.ShowPricesIncludingVat)
            {
                price = price.GetPriceIncl(OrderService.Customer, item.VatPercentage);
            }

            return price;
        }

        public async Task<Item> GetItemByCode(string itemCode)
        {
            return (await LoadItems()).FirstOrDefault(x => x.ItemCode.IsEquals(itemCode));
        }

        /// <summary>
        /// The search text is lowercased once and then matched exactly against the lowercased item
        /// code, the lowercased EAN code or any entry of SearchValues. The first item that matches
        /// is returned.
        /// </summary>
        public async Task<Item> FindItem(string searchText)
        {
            searchText = searchText?.ToLowerInvariant();

            return (await LoadItems())?.FirstOrDefault(x =>
                x.ItemCodeToLower == searchText ||
                (x.SearchValues?.Contains(searchText) ?? false) ||
                x.EanCode?.ToLower() == searchText);
        }

        public string GetImageUrl(string id)
        {
            var url = StorageService.GetImageUrl(Folder.ImagesItems, id);
            return !string.IsNullOrEmpty(url) ? url : StorageService.NoImageAvailableUrl;
        }

        public List<MultiMediaFileInfo> GetItemPictureSyncInfo()
        {
            return StorageService.GetList<MultiMediaFileInfo>(Folder.ImagesItems, "PictureInfoSync");
        }

        public async Task<bool> SaveItemPictureSyncInfo(List<MultiMediaFileInfo> list)
        {
            return await StorageService.StoreListAsync(list, Folder.ImagesItems, "PictureInfoSync");
        }

        /// <summary>
        /// Picks the description from the translations in a fixed order. It tries the customer
        /// language first, but only when that setting is on and a code is given. Next it tries the
        /// current UI language, or "en" when none is set. Last it uses defaultDescription. For
        /// example, with customer code "de", translations for "nl" and "en", and no UI language,
        /// the "en" value is returned.
        /// </summary>
        public string GetItemDescription(List<Translation> translations, string defaultDescription, string customerLanguageCode)
        {
            string description = "";
            if (_settingsService.CatalogSettings.ItemDescriptionInCustomerLanguage && !string.IsNullOrWhiteSpace(customerLanguageCode))
            {
                description = translations?.FirstOrDefault(x => x.LanguageCode.IsEquals(customerLanguageCode))?.Value;
            }

            if (string.IsNullOrWhiteSpace(description))
            {
                var languageCode = _languageService.CurrentLanguage?.Code ?? "en";
                description = translations?.FirstOrDefault(x => x.LanguageCode.IsEquals(languageCode))?.Value;
            }

            // An empty translation value counts as missing here, so the caller's default is used
            // instead.
            return !string.IsNullOrEmpty(description) ? description : defaultDescription;
        }

        public string GetItemClassDescription(ItemClass itemClass, string language)
        {
            if (itemClass == null)
                return "";
            // The class's own Description is used when no translation matches the language or the
            // matching value is null.
            return itemClass.Descriptions.FirstOrDefault(e => e.LanguageCode.IsEquals(language))?.Value ??
                   itemClass.Description;
        }

        public string GetItemClassValueDescription(ItemClassValue itemClassValue, string language)
        {
            if (itemClassValue == null)
                return "";
            return itemClassValue.Descriptions.FirstOrDefault(e => e.LanguageCode.IsEquals(language))?.Value ??
                   itemClassValue.Value;
        }

        public async Task<List<ItemAttachment>> LoadAttachments(string itemCode)
        {
            return await RestService.Get<List<ItemAttachment>>(Routes.ItemAttachments, new List<RestParam>() {new RestParam("itemcode", itemCode)});
        }

        public async Task<byte[]> DownloadItemAttachment(ItemAttachment itemAttachment)
        {
            // The attachment's single Parameters/Values pair becomes the only entry of the
            // request's parameter dictionary.
            var commandRequest = new CommandRequest()
            {
                Command = itemAttachment.Command,
                CommandType = "1",
                Parameters = new Dictionary<string, string>() {{itemAttachment.Parameters, itemAttachment.Values}}
            };
            return await RestService.DownloadData(Routes.ItemAttachment, commandRequest);
        }

        public async Task<FreeFields> LoadFreeFields(int index)
        {
            return await Load<FreeFields>(index, 100, Folder.ItemsFreeFields);
        }

        public async Task<List<FreeFields>> LoadFreeFieldsFull()
        {
            return await StorageService.GetBatchAsync<FreeFields>(Folder.ItemsFreeFields);
        }

        /// <summary>
        /// Builds the list once from the stored items and then serves it from the "ItemsViewModels"
        /// cache entry. An empty cached list counts as a miss and the list is rebuilt.
        /// </summary>
        public async Task<List<ChildViewModels.ItemViewModel>> LoadItemsViewModels()
        {
            var cachedList = StorageService.GetFromCache<List<ChildViewModels.ItemViewModel>>("ItemsViewModels");
            if (cachedList?.Count > 0)
                return cachedList;
            {
                var itemsViewModels = (await LoadItems()).Select((x) => { return new ChildViewModels.ItemViewModel(x); }).ToList();
                StorageService.UpdateCache("ItemsViewModels", itemsViewModels);
                return itemsViewModels;
            }
        }

        public async Task<List<Item>> LoadItems()
        {
            return await StorageService.GetBatchAsync<Item>(Folder.Items);
        }

        public async Task<bool> StoreFreeFields(List<FreeFields> freeFields)
        {
            return await StorageService.StoreBatchAsync(freeFields, Folder.ItemsFreeFields, BatchSize);
        }

        public async Task<Dictionary<int, MatrixBase>> GetMatrixDictionary()
        {
            return await StorageService.GetObjectAsync<Dictionary<int, MatrixBase>>(null, "MatrixDictionary", true);
        }

        public async Task<bool> StoreMatrixes(List<Matrix> matrixes)
        {
            // Grouping by Id and keeping the first matrix prevents ToDictionary from throwing on
            // duplicate ids. With two matrices of Id 5, only the first one's fields go into the
            // dictionary, while the full list is still stored below.
            var dict =  matrixes.GroupBy(x => x.Id).Select(x => x.First()).ToDictionary(x => x.Id, m => new MatrixBase() { Code = m.Code, Description = m.Description, Id = m.Id, Index = m.Index, PictureId = m.PictureId});
            var result = await StorageService.StoreObjectAsync(dict, null, "MatrixDictionary", true);
            var res = await StorageService.StoreListAsync(matrixes);
            // Both stores run before this check, and the call reports success only if both
            // succeeded.
            return result && res;
        }

        public async Task<Matrix> FindMatrixById(int matrixId)
        {
            return (await StorageService.GetListAsync<Matrix>())?.FirstOrDefault(x => x.Id == matrixId);
        }

        public async Task<List<Item>> FindItemsByMatrixId(int matrixId)
        {
            return (await LoadItems()).Where(x => x.MatrixParentId == matrixId).ToList();
        }

        public async Task<bool> StoreItems(List<Item> items)
        {
            // The cache is updated before the batch write, so readers of the "Item" cache see the
            // new list even if storing fails.
            StorageService.UpdateCache(nameof(Item), items);
            return await StorageService.StoreBatchAsync(items, Folder.Items, LargeBatchSize);
        }

        public async Task<List<ItemClass>> GetItemClasses()
        {
            return await StorageService.GetListAsync<ItemClass>();
        }

        public async Task<List<PriceList>> GetPriceLists()
        {
            return await StorageService.GetListAsync<PriceList>();
        }
        
        /// <summary>
        /// Returns null for a null item. Exact amounts use the item's StockValues when any exist;
        /// otherwise one "Available Stock" row is built. When amounts are hidden, a single yes/no
        /// row is returned. For example, a null LastAvailableStock gives "0" or "No", and 3 gives
        /// "3" or "Yes".
        /// </summary>
        public List<StockValue> GetOfflineStock(Item item, bool showStockAmount)
        {
            if (item == null)
                return null;
            if (showStockAmount)
            {
                if (item.StockValues?.Count > 0)
                    return item.StockValues;
                
                return new List<StockValue>() {new StockValue()
                {
                    Key = "Available Stock",
                    Value = (item.LastAvailableStock ?? 0m).ToString(CultureInfo.InvariantCulture)
                }};
            }
            else
            {
                return new List<StockValue>() {new StockValue()
                {
                    Key = "In stock", Value = ((item.LastAvailableStock ?? 0m) > 0) ? "Yes" : "No"
                }};
            }
        }
        
        /// <summary>
        /// Returns null when no next delivery is set. Otherwise it returns one row whose key is the
        /// date in the current culture's short date pattern and whose value is empty.
        /// </summary>
        public List<OptKvp<string, string>> GetOfflineDeliveryDate(Item item)
        {
            if (!item.NextDelivery.HasValue)
                return null;
                
                
            return new List<OptKvp<string, string>>()
            {
                new OptKvp<string, string>() {Key = item.NextDelivery.Value.ToString("d"), Value = ""}
            };   
        }
    }
}
