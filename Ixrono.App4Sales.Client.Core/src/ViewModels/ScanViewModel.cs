/*
 * Drives barcode scanning into the current order. Search looks the barcode up, loads the matching
 * order line or starts a new one, and steps its quantity up by the item's package size, or down
 * when return scanning is on. With continuous scanning, every Quantity change is written straight
 * to the order through AddCurrentLine, and moving to another line shows a short alert summarising
 * the previous one; otherwise the user confirms with Add. The scan mode switches live in the
 * shared order settings and are persisted on each change.
 */
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class ScanViewModel : ItemViewModelBase<object>
    {
        private OrderLine _orderLine;
        /// <summary>
        /// Last line a scan landed on, used to detect when scanning moves to a different line.
        /// </summary>
        private OrderLine _previousOrderLine;
        private string _barcode;
        private decimal _quantity;
        private Item _item;
        private string _barcodeNotFound;

        private static Logger Log = new Logger(typeof(ScanViewModel));

        /// <summary>
        /// The real-time data service for the base class is resolved from the IoC container here
        /// rather than passed in.
        /// </summary>
        public ScanViewModel() : base(MvvmCross.Mvx.IoCProvider.Resolve<IRealTimeDataService>())
        {
        }

        public virtual string Barcode
        {
            get => _barcode;
            set => SetProperty(ref _barcode, value);
        }

        public decimal Quantity
        {
            get => _quantity;
            set
            {
                if (_quantity == value)
                {
                    return;
                }

                _quantity = value;
                RaisePropertyChanged(() => Quantity);

                // In continuous mode every change is saved, not only on Add; the call is not
                // awaited, so the setter returns before the save finishes.
                if (ContinuousScanning && OrderLine != null)
                {
                    _ = AddCurrentLine();
                }
            }
        }

        public OrderLine OrderLine
        {
            get => _orderLine;
            set
            {
                // The field is set before Quantity so that, in continuous mode, the Quantity
                // setter saves against the new line; a null line resets Quantity to zero without
                // saving, because saving needs a line.
                _orderLine = value;
                if (OrderLine != null)
                {
                    Quantity = OrderLine.Quantity;
                }
                else
                {
                    Quantity = decimal.Zero;
                }
            }
        }

        public override Item Item
        {
            get => _item;
            set
            {
                SetProperty(ref _item, value);

                RaisePropertyChanged(() => ItemDescription);

                RaisePropertyChanged(() => ImageUrl);
            }
        }

        /// <summary>
        /// Stock is shown only for a found item, with stock display enabled and the app online.
        /// </summary>
        public override bool StockVisible => Item != null && SettingsService.CatalogSettings.ShowStock && SettingsService.ConnectionSettings.OnlineMode;

        public bool IsTablet => ClientService.IsTablet;

        public bool AddItemPerOrderType => SettingsService.CatalogSettings.AddItemPerOrderType;

        public bool ContinuousScanning
        {
            // Reads false whenever items are added per order type, even if the stored setting is
            // true, so that mode never saves on quantity changes.
            get => SettingsService.OrderSettings.ContinuousScanning && !AddItemPerOrderType;
            set
            {
                SettingsService.OrderSettings.ContinuousScanning = value;
                // Persisting is not awaited; the in-memory setting changes at once.
                _ = StorageService.StoreObjectAsync(SettingsService.OrderSettings);
                RaisePropertyChanged(() => ContinuousScanning);
            }
        }

        public bool RetourScanning
        {
            get => SettingsService.OrderSettings.RetourScanning;
            set
            {
                SettingsService.OrderSettings.RetourScanning = value;
                _ = StorageService.StoreObjectAsync(SettingsService.OrderSettings);
                RaisePropertyChanged(() => RetourScanning);
            }
        }

        public string BarcodeNotFound
        {
            get => _barcodeNotFound;
            set => SetProperty(ref _barcodeNotFound, value);
        }

        public override void Prepare(object parameter)
        {

        }

        public void ClearScreen()
        {
            Item = null;
            OrderLine = null;
            ClearBarcode();
        }

        public void ClearBarcode()
        {
            Barcode = null;
            BarcodeNotFound = "";
        }

        public void Add()
        {
            // AddCurrentLine reads Item, OrderLine and Quantity before its first await, so
            // clearing them right after this unawaited call does not change what it saves.
            AddCurrentLine();
            Item = null;
            OrderLine = null;
            ClearBarcode();
        }

        public async Task ShowItemDetails()
        {
            if (Item != null)
            {
                await ShowViewModel<ItemDetailsViewModel, Item>(Item);
            }
        }

        public async virtual void Search()
        {
            try
            {
                // Empty input does nothing and leaves any previous item on screen.
                if (string.IsNullOrEmpty(Barcode))
                {
                    return;
                }

                Item = await ItemService.FindItem(Barcode);

                LoadExtraInfo();

                if (Item != null)
                {
                    // Reuses the order's existing line for this item code, so rescanning adds to
                    // it; a new line is created only when none exists.
                    OrderLine = OrderService.GetOrderLine(Item.ItemCode);

                    if (OrderLine == null)
                    {
                        OrderLine = new OrderLine { Item = Item };
                    }

                    // When scanning moves to another line, continuous mode first shows the
                    // previous line's quantity and code, e.g. "2x A" after two scans of item A;
                    // the first scan has no previous line and shows nothing.
                    if (OrderLine != _previousOrderLine)
                    {
                        if (_previousOrderLine != null && ContinuousScanning)
                        {
                            ShowAlert(_previousOrderLine.DisplayQuantity + "x " + _previousOrderLine.ItemCode);
                        }

                        _previousOrderLine = _orderLine;
                    }

                    // Each scan changes the quantity by one purchase package, downward in return
                    // mode; in continuous mode this change is what saves the line.
                    if (RetourScanning)
                    {
                        Minus();
                    }
                    else
                    {
                        Plus();
                    }
                }
                
                // A null item with a non-blank barcode is the not-found case; the message goes on
                // screen and, in continuous mode, also appears as an alert.
                if (Item != null || string.IsNullOrWhiteSpace(Barcode))
                {
                    BarcodeNotFound = "";
                }
                else
                {
                    BarcodeNotFound = "BarcodeNotFound".Translate(Barcode);

                    if (ContinuousScanning)
                    {
                        ShowAlert(BarcodeNotFound);
                    }
                }
                // The barcode is cleared after every lookup so the next scan starts from empty
                // input.
                Barcode = null;
            }
            catch(System.Exception ex)
            {
                // Search is async void, so failures are only logged here and never reach the
                // caller.
                Log.Error($"Scanning failed for item {Barcode}", ex);
            }
        }

        public void Plus()
        {
            // Item must be set; the extension combines the current quantity, the settings and the
            // package size, and the result goes through the Quantity setter.
            Quantity = Quantity.Add(SettingsService, Item.PurchasePackageSize);
        }

        public void Minus()
        {
            Quantity = Quantity.Minus(SettingsService, Item.PurchasePackageSize);
        }

        private async Task AddCurrentLine()
        {
            // Reached only through Add, because ContinuousScanning is false in this mode; the item
            // goes to AddToMultipleOrderTypeViewModel instead of a line being saved here.
            if (AddItemPerOrderType)
            {
                await ShowViewModel<AddToMultipleOrderTypeViewModel, Item>(Item);
            }
            else
            {
                if (OrderLine == null)
                {
                    return;
                }

                // A quantity of zero removes the line from the order instead of storing an empty
                // line.
                if (Quantity == decimal.Zero)
                {
                    OrderService.DeleteOrderLine(OrderLine.Id, true);
                }
                else
                {
                    OrderLine.Quantity = Quantity;
                    // Keeps the line's existing custom price, discount and instruction, changing
                    // only its quantity.
                    await OrderService.AddOrUpdateOrderLine(OrderLine, OrderLine.Quantity, OrderLine.CustomPrice, OrderLine.CustomDiscount, OrderLine.Instruction);
                }
            }
        }
    }
}
