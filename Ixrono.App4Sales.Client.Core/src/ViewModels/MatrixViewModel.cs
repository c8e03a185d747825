/*
 * Shows the items of one matrix as a grid of headers by children and edits their order quantities.
 * On resume it loads the items sharing the catalog item's matrix parent, then the matrix, keeping
 * only the headers and children those items use. The view selects one item, or a whole header row
 * or child column, and the quantity commands apply to every selected item through OrderService,
 * saving only with the last one. Digits typed on a keypad build a working number that sets the
 * quantity; the working number is reset whenever the selection changes. QuantityChanged and
 * SelectionChanged report the affected items to the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using MvvmCross;
using MvvmCross.ViewModels;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class MatrixViewModel : A4SViewModelBase<Item>
    {
        /// <summary>
        /// Last header and child chosen through SetSelectedItems; choosing the same one again
        /// clears the selection.
        /// </summary>
        private int? _previousHeaderId;

        private int? _previousChildId;

        private Item _catalogItem;

        private Matrix _matrix;

        private List<Item> _items;

        private List<Item> _selectedItems = new List<Item>();

        /// <summary>
        /// Keypad digits typed since the selection last changed.
        /// </summary>
        private string _workingNumber = "";

        public MatrixViewModel()
        {
            CatalogSettings = Mvx.IoCProvider.Resolve<ISettingsService>().CatalogSettings;
        }

        public CatalogSettings CatalogSettings { get; }

        public event MatrixChangedEventHandler QuantityChanged;

        public event MatrixChangedEventHandler SelectionChanged;

        public Item CatalogItem
        {
            get { return _catalogItem; }
            set
            {
                SetProperty(ref _catalogItem, value);
                // ImageUrl is derived from CatalogItem, so the view is told it changed as well.
                RaisePropertyChanged(() => ImageUrl);
            }
        }

        public Matrix Matrix
        {
            get { return _matrix; }
            set { SetProperty(ref _matrix, value); }
        }

        public List<MatrixEntry> Headers { get; private set; }

        public List<MatrixEntry> Children { get; private set; }

        public List<Item> Items
        {
            get { return _items; }
            set { SetProperty(ref _items, value); }
        }

        public bool ShowPopupWhenAddingItemToOrder => CatalogSettings.AddItemPerOrderType || CatalogSettings.ShowPopupWhenAddingItemToOrder;

        public string ImageUrl => ItemService.GetImageUrl(CatalogItem.PictureId);

        public override void Prepare(Item parameter)
        {
            CatalogItem = parameter;
        }

        public override async Task OnResume()
        {
            await base.OnResume();

            // Nothing loads unless the item belongs to a matrix; items must be set before
            // LoadMatrix, which filters headers and children by them.
            if (CatalogItem != null)
            {
                if (CatalogItem.MatrixParentId.HasValue)
                {
                    using (ShowLoadingDialog())
                    {
                        var items = await ItemService.FindItemsByMatrixId(CatalogItem.MatrixParentId.Value);

                        Items = items;

                        await LoadMatrix();
                    }
                }
            }
        }

        /// <summary>
        /// With an item, only that item is reported; otherwise the whole current selection is.
        /// </summary>
        public void RaiseQuantityChanged(Item item = null, decimal? quantity = null)
        {
            if (item != null)
            {
                QuantityChanged?.Invoke(new List<Item> { item }, quantity);
            }
            else
            {
                QuantityChanged?.Invoke(_selectedItems, quantity);
            }
        }

        public void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(_selectedItems, null);
        }

        public async Task ShowImages()
        {
            // Picture ids of all items, each item's links in Sequence order, duplicates removed
            // and the first occurrence kept.
            var pictureViewModelRequest = new PictureViewModelRequest(Matrix.Code,
                Items.SelectMany(x => x.PictureLinks.OrderBy(l => l.Sequence).Select(y => y.ItemPictureId)).Distinct()
                .ToList()
            );

            await this.ShowViewModel<PictureViewModel, PictureViewModelRequest>(pictureViewModelRequest);
        }

        public string GetImageUrl(int childId)
        {
            // The first item in that child column supplies the picture; if none matches, a null
            // picture id is passed on.
            var itemReference = Items?.FirstOrDefault(x => x.MatrixChildId == childId);

            var picture = itemReference?.PictureId;

            return ItemService.GetImageUrl(picture);
        }

        public bool IsSelected(Item item)
        {
            return _selectedItems.Contains(item);
        }

        /// <summary>
        /// Replaces the selection with one item and starts a new keypad number.
        /// </summary>
        public void SetSelectedItem(Item item)
        {
            _workingNumber = "";
            _selectedItems.Clear();
            _selectedItems.Add(item);
            RaiseSelectionChanged();
        }

        /// <summary>
        /// Toggles a header row or child column; a header takes precedence when both ids are given,
        /// and with neither the selection simply becomes empty.
        /// </summary>
        public void SetSelectedItems(int? headerId = null, int? childId = null)
        {
            _workingNumber = "";
            _selectedItems.Clear();

            if (headerId.HasValue)
            {
                // we didn't have a header or it isn't the same as the one we already have
                if (!_previousHeaderId.HasValue || _previousHeaderId.Value != headerId.Value)
                {
                    // Every item in the header row is selected, e.g. all sizes of one colour.
                    _selectedItems.AddRange(Items.Where(x => x.MatrixHeaderId == headerId.Value));
                    _previousHeaderId = headerId;
                }
                else
                {
                    _previousHeaderId = null;
                }
            }
            else if (childId.HasValue)
            {
                // we didn't have a child or it isn't the same as the one we already have
                if (!_previousChildId.HasValue || _previousChildId.Value != childId.Value)
                {
                    _selectedItems.AddRange(Items.Where(x => x.MatrixChildId == childId.Value));
                    _previousChildId = childId;
                }
                else
                {
                    _previousChildId = null;
                }
            }
            RaiseSelectionChanged();
        }

        public decimal? GetQuantityForMatrixHeader(int headerId)
        {
            return OrderService.GetQuantityForMatrixHeader(Matrix.Id, headerId);
        }

        public decimal? GetQuantityForMatrixChild(int childId)
        {
            return OrderService.GetQuantityForMatrixChild(Matrix.Id, childId);
        }

        public async Task OpenItemDetails(Item item)
        {
            await this.ShowViewModel<ItemDetailsViewModel, Item>(item);
        }

        /// <summary>
        /// Digits accumulate, e.g. pressing 1 then 2 gives "12" and sets quantity 12; if the text
        /// no longer parses as an int, nothing happens.
        /// </summary>
        public async Task InsertNumber(long number)
        {
            _workingNumber += number.ToString();

            if (int.TryParse(_workingNumber, out var amount))
            {
                await Plus(amount);
            }
        }

        public async Task Minus()
        {
            // The flag passed on is true only for the last selected item, so changes are saved
            // once per batch.
            var index = 1;
            foreach (Item item in _selectedItems)
            {
                await OrderService.SubstractQuantity(item, index == _selectedItems.Count);
                index++;
            }

            RaiseQuantityChanged();
        }

        /// <summary>
        /// Applies the same quantity to each selected item, saving only with the last one.
        /// </summary>
        public async Task Plus(decimal? quantity = null)
        {
            var index = 1;
            foreach (Item item in _selectedItems)
            {
                await UpdateQuantity(item, quantity, index == _selectedItems.Count);
                index++;
            }

            RaiseQuantityChanged(null, quantity);
        }

        /// <summary>
        /// Works as backspace: "12" becomes "1" and sets quantity 1, while removing the last digit,
        /// or pressing with no digits at all, removes the order lines of the selected items.
        /// </summary>
        public async Task Clear()
        {
            if (!string.IsNullOrEmpty(_workingNumber))
            {
                _workingNumber = _workingNumber.Substring(0, _workingNumber.Length - 1);
            }

            if (!string.IsNullOrEmpty(_workingNumber) && int.TryParse(_workingNumber, out var amount))
            {
                await Plus(amount);
            }
            else
            {
                var index = 1;
                foreach (Item item in _selectedItems)
                {
                    RemoveOrderLineForItem(item, index == _selectedItems.Count);
                    index++;
                }
                RaiseQuantityChanged();
            }
        }

        public Task<decimal?> UpdateQuantity(Item item, decimal? quantity = null, bool saveChanges = true)
        {
            return OrderService.UpdateQuantity(item, quantity, saveChanges);
        }

        public void RemoveOrderLineForItem(Item item, bool saveChanges = true)
        {
            OrderService.RemoveOrderLineForItem(item, saveChanges);
        }

        /// <summary>
        /// Chooses between the per-order-type screen and the single add-to-order screen by the
        /// catalog setting.
        /// </summary>
        public async Task ShowAddToOrderPopup(Item item)
        {
            if (item == null)
            {
                return;
            }

            if (SettingsService.CatalogSettings.AddItemPerOrderType)
            {
                await this.ShowViewModel<AddToMultipleOrderTypeViewModel, Item>(item);
            }
            else
            {
                await this.ShowViewModel<AddToOrderViewModel, AddToOrderViewModelRequest>(new AddToOrderViewModelRequest(item.ItemCode, -1, true));
            }
        }

        /// <summary>
        /// Requires CatalogItem.MatrixParentId and Items to be set, as OnResume does.
        /// </summary>
        private async Task LoadMatrix()
        {
            var matrix = await ItemService.FindMatrixById(CatalogItem.MatrixParentId.Value);

            // Find the headers that are actually used for this item
            Headers = matrix.Headers.Where(x => Items.Any(i => i.MatrixHeaderId == x.Id)).OrderBy(x => x.Sequence).ToList();

            // Find the children that are actually used for this item
            Children = matrix.Children.Where(x => Items.Any(i => i.MatrixChildId == x.Id)).OrderBy(x => x.Sequence).ToList();

            Title = matrix?.Code;
            SubTitle = matrix?.Description;
            // Matrix is set last, after Headers and Children are ready for the view.
            Matrix = matrix;
        }
    }
}
