/*
 * Item catalog access: lookup by code or search text, images, translated descriptions,
 * attachments, free fields and matrices. It also loads and stores items, reads item classes and
 * their language-specific descriptions, and gives offline stock and delivery dates, display
 * prices, picture sync info and price lists.
 */
using Ixrono.App4Sales.Client.Core.ChildViewModels;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface IItemService
    {
        bool StockIndicatorVisible { get; }

        Task<Item> GetItemByCode(string itemCode);
        Task<Item> FindItem(string searchText);

        string GetImageUrl(string id);
        /// <summary>
        /// ItemViewModel calls this with the item's translations, its plain description as fallback
        /// and a customer language code that may be null.
        /// </summary>
        string GetItemDescription(List<Translation> translations, string defaultDescription, string customerLanguageCode);
        Task<List<ItemAttachment>> LoadAttachments(string itemCode);
        Task<byte[]> DownloadItemAttachment(ItemAttachment itemAttachment);
        Task<FreeFields> LoadFreeFields(int index);
        Task<List<FreeFields>> LoadFreeFieldsFull();
        Task<Dictionary<int, MatrixBase>> GetMatrixDictionary();
        Task<Matrix> FindMatrixById(int matrixId);
        Task<List<Item>> FindItemsByMatrixId(int matrixId);
        Task<bool> StoreMatrixes(List<Matrix> matrixes);

        Task<List<Item>> LoadItems();
        /// <summary>
        /// Returns items already wrapped as ItemViewModel, the type that ISortingService sorts.
        /// </summary>
        Task<List<ItemViewModel>> LoadItemsViewModels();
        Task<bool> StoreFreeFields(List<FreeFields> freeFields);
        Task<bool> StoreItems(List<Item> items);
        Task<List<ItemClass>> GetItemClasses();
        string GetItemClassDescription(ItemClass itemClass, string language);
        string GetItemClassValueDescription(ItemClassValue itemClassValue, string language);
        List<StockValue> GetOfflineStock(Item item, bool showStockAmount);
        List<OptKvp<string, string>> GetOfflineDeliveryDate(Item item);
        /// <summary>
        /// withDiscount defaults to false here, while IOrderService.GetCustomerPrice defaults it to
        /// true; ItemViewModel passes true explicitly.
        /// </summary>
        decimal GetDisplayPrice(ItemBase item, bool withDiscount = false);

        List<MultiMediaFileInfo> GetItemPictureSyncInfo();
        Task<bool> SaveItemPictureSyncInfo(List<MultiMediaFileInfo> list);
        Task<List<PriceList>> GetPriceLists();
    }
}
