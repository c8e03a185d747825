/*
 * Shows a stored order's lines, totals and attachments, and lets the user copy its lines into the
 * order being edited. Prepare loads the order from the memory cache by the request's source id and
 * resolves a currency symbol. It stamps that symbol onto every line and then assigns Source, whose
 * setter raises change notifications for the properties computed from it. CopyOrder works on the
 * shared OrderService: it refuses if the current order already has lines and asks for
 * confirmation. It then adds each line's item by code, switches the customer, and reports item
 * codes that were not kept before opening the order screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Utils;
using Ixrono.MvvmcrossEx.Plugins;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class OrderLinesViewModel : A4SViewModelBase<FlexibleDetailsViewModelRequest>
    {
        private static Logger Log = new Logger(typeof(OrderLinesViewModel));

        public OrderSettings OrderSettings { get; }

        private IItemService _itemService;
        private string _currencySymbol;
        public OrderLinesViewModel(ISettingsService settingService, IItemService itemService)
        {
            OrderSettings = settingService.OrderSettings;
            _itemService = itemService;
        }

        private OrderEntity _source;
        public OrderEntity Source
        {
            get => _source;
            set
            {
                // The attachment and total properties are computed from Source rather than stored,
                // so the bindings only refresh because they are re-raised here after every
                // assignment.
                SetProperty(ref _source, value);
                RaisePropertyChanged(() => Attachments);
                RaisePropertyChanged(() => AttachmentsLabel);
                RaisePropertyChanged(() => SubTotal);
                RaisePropertyChanged(() => Vat);
                RaisePropertyChanged(() => Total);
            }
        }

        public List<Attachment> Attachments => Source?.Documents;

        /// <summary>
        /// With exactly one attachment, this shows its description, or an empty string if that is
        /// null. Any other count gives the translated word plus the count, for example "(3)" for
        /// three attachments or "(0)" for none.
        /// </summary>
        public string AttachmentsLabel => Attachments.Count != 1 ? $"{"Attachments".Translate()} ({Attachments.Count})" : Attachments[0].Description ?? "";

        /// <summary>
        /// Joins the symbol, a space and the amount with two decimals, then trims. With the
        /// fallback symbol " " and 12.5, the untrimmed " " + " " + "12.50" trims to "12.50". With a
        /// symbol and a null amount, only the symbol remains.
        /// </summary>
        public string SubTotal => (_currencySymbol + " " + Source?.SubTotal?.ToString("N2")).Trim();
        public string Vat => (_currencySymbol + " " + Source?.Vat?.ToString("N2")).Trim();
        public string Total => (_currencySymbol + " " + Source?.Total?.ToString("N2")).Trim();

        /// <summary>
        /// Because this is async void, the caller gets control back at the first incomplete await,
        /// so Source and Title may be set after Prepare returns.
        /// </summary>
        public override async void Prepare(FlexibleDetailsViewModelRequest parameter)
        {
            var source = MemoryCache.Retrieve<OrderEntity>(parameter.SourceId, true);
            // The symbol is resolved before Source is assigned, so the totals re-read through the
            // setter's notifications already include it.
            _currencySymbol = await DetermineCurrencySymbol(source);

            if (source?.OrderLines != null)
            {
                foreach (var item in source.OrderLines)
                {
                    // Each line gets the same symbol so the line rows and the totals display
                    // alike.
                    item.CurrencySymbol = _currencySymbol;
                }
            }
            Source = source;

            // When no title is passed, the translated "Order" followed by the order number is
            // used.
            Title = string.IsNullOrWhiteSpace(parameter.Title)
                ? "Order".Translate() + " " + Source?.OrderNumber
                : parameter.Title;
        }

        /// <summary>
        /// Looks for a symbol in this order: the order's own symbol, then the first line's symbol,
        /// then the customer's symbol. If none is found, or an exception occurs, it returns " ",
        /// which the total properties trim away. The customer step may return null.
        /// </summary>
        private async Task<string> DetermineCurrencySymbol(OrderEntity source)
        {
            try
            {
                if (!String.IsNullOrEmpty(source?.CurrencySymbol))
                    return source.CurrencySymbol;
                var orderLine = source?.OrderLines?.FirstOrDefault();
                if (!String.IsNullOrEmpty(orderLine?.CurrencySymbol))
                    return orderLine.CurrencySymbol;
                if (source?.CustomerGuid != null)
                {
                    var customerService = Mvx.IoCProvider.Resolve<ICustomerService>();

                    var customer = await customerService.GetCustomerByGuid((Guid)source.CustomerGuid);
                    // The order type comes from the order currently in OrderService, not from the
                    // displayed source.
                    return customer?.GetCurrencySymbol(OrderService.Order.OrderType);
                }
                
            }
            catch (Exception ex)
            {
                // Failures are logged with the customer guid and order number and not rethrown, so
                // Prepare continues with the fallback.
                Log.Error($"Could not determine currency symbol for order {source.OrderNumber}", ex, new
                {
                    CustemorGuid = source?.CustomerGuid,
                    OrderNumber = source?.OrderNumber,
                });
            }

            return " ";
        }

        /// <summary>
        /// A single attachment is written to a temp file and opened by its extension. Zero or
        /// several attachments open the list screen instead.
        /// </summary>
        public async Task OpenAttachmentList()
        {
            if(Attachments.Count == 1)
            {
                var attachment = Attachments[0];
                var file = await attachment.CreateTempFile();
                if(string.IsNullOrWhiteSpace(file))
                {
                    this.ShowError("CouldNotOpenAttachment".Translate());
                    return;
                }
                var viewer = Mvx.IoCProvider.Resolve<IFileViewerPlugin>();
                viewer.Open(file, System.IO.Path.GetExtension(attachment.FileName));
            }
            else
            {
                await this.ShowViewModel<AttachmentListViewModel, List<Attachment>>(Attachments);
            }
        }

        public void CopyOrder()
        {
            // A null order or null line list counts as empty here, because the lifted comparison
            // null > 0 is false.
            if (OrderService.Order?.OrderLines?.Count > 0)
            {
                this.ShowError("AlreadyItemsOnOrder".Translate());
                return;
            }

            // Everything below runs only in the confirmation callback, after the dialog closes.
            ShowConfirmDialog("CopyOrder".Translate(), "CopyTitle".Translate(), async (ok) =>
            {
                if (!ok)
                {
                    return;
                }

                // Set customer when available
                Customer customer = OrderService.Customer; 
                // The customer is looked up only when OrderService has none and the source has a
                // guid. If the lookup fails, the user is alerted and the copy continues with a
                // null customer.
                if (customer == null && Source.CustomerGuid != Guid.Empty)
                {
                    var customerService = Mvx.IoCProvider.Resolve<ICustomerService>();
                    var foundCustomer = await customerService.GetCustomerByGuid(Source.CustomerGuid);
                    if (foundCustomer == null || foundCustomer.CustomerGuid == Guid.Empty)
                    {
                        ShowAlert("CouldNotSetCustomer".Translate());
                    }
                    else
                    {
                        customer = foundCustomer;
                    }
                }

                var removedItems = new List<string>();

                // add orderlines
                foreach (var line in Source.OrderLines)
                {
                    // Each line is matched by item code, and its quantity is applied to the
                    // current order. Codes with no matching item are collected.
                    var item = await _itemService.GetItemByCode(line.ItemCode);
                    if (item != null)
                    {
                        await OrderService.UpdateQuantity(item, line.Quantity, false);
                    }
                    else
                    {
                        // Item does not exists anymore, add to removed list
                        removedItems.Add(line.ItemCode);
                    }
                }

                // change customer
                removedItems.AddRange(await OrderService.ChangeCustomer(customer, true));

                // Show removed items info
                if (removedItems.Any())
                {
                    // The collected codes, together with those returned by ChangeCustomer, are
                    // shown one per line. Navigation then waits until the user dismisses this
                    // message.
                    ShowInfoConfirm(String.Join("\r\n", removedItems), "ItemsRemovedFromOrder".Translate(), async () =>
                    {
                        // Navigate to order
                        await this.ShowViewModel<OrderViewModel>();
                    });
                }
                else
                {
                    // Navigate to order
                    await this.ShowViewModel<OrderViewModel>();
                }
            });
        }
    }
}
