/*
 * Shows a list of CommandEntity rows whose content depends on the requested layout: sent offline
 * orders grouped by customer, one customer's sent offline orders, or history responses already
 * held in MemoryCache. The request arrives through one of the Prepare overloads or from a saved
 * bundle. Initialize reads the request, sets Layout and Message, runs the matching loader and then
 * keeps a snapshot of Source in _localList for searching. OnSearch either runs a server command
 * for the HistoryByCustomer layout or filters that snapshot locally. RowClicked either opens the
 * same view model for a customer's offline orders or runs the clicked row's command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using MvvmCross.ViewModels;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.ViewModels.Requests;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Core.Utils;

namespace Ixrono.App4Sales.Client.Core.ViewModels
{
    public class FlexibleListViewModel: A4SViewModelBase<FlexibleListViewModelRequest>
    {
        /// <summary>
        /// Set by either Prepare overload or by ReloadFromBundle; Initialize stops with an error
        /// when it is still null.
        /// </summary>
        private FlexibleListViewModelRequest _request;
        /// <summary>
        /// The last CommandResponse loaded or searched; ExecuteNextCommand reads its
        /// CommandParameters.
        /// </summary>
        private CommandResponse _currentResponse;
        /// <summary>
        /// Snapshot of the loaded rows that local searches filter, so each search starts from the
        /// full list rather than the previous result, and an empty search restores it.
        /// </summary>
        private ParallelQuery<CommandEntity> _localList;
        /// <summary>
        /// Belongs to the latest local search; a new search cancels and replaces it.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        private FlexibleLayout _layout;
        private string _title;
        private List<CommandEntity> _source;
        private string _message;

        public FlexibleListViewModel()
        {
            SearchButtonEnabled = true;
        }

        public FlexibleLayout Layout
        {
            get => _layout;
            set => SetProperty(ref _layout, value);
        }

        public override string Title
        {
            // Translate runs on every read, so the stored value can be a key rather than display
            // text.
            get => _title.Translate();
            set => SetProperty(ref _title, value);
        }

        public List<CommandEntity> Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        public override void Prepare(FlexibleListViewModelRequest parameter)
        {
            _request = parameter;
        }

        public override void Prepare()
        {
            // Used when navigation passes no parameter; the request is looked up under this
            // class's name.
            _request = MemoryCache.Retrieve<FlexibleListViewModelRequest>(nameof(FlexibleListViewModel), true);
        }

        protected override void SaveStateToBundle(IMvxBundle bundle)
        {
            base.SaveStateToBundle(bundle);

            // Stored so ReloadFromBundle can restore the request when the view model is rebuilt.
            bundle.SaveState<FlexibleListViewModel>(_request);
        }

        protected override void ReloadFromBundle(IMvxBundle state)
        {
            base.ReloadFromBundle(state);

            _request = state.ReloadState<FlexibleListViewModel, FlexibleListViewModelRequest>();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Without a request there is nothing to load, so Source stays null and only the error
            // is shown.
            if (_request == null)
            {
                ShowError($"{"UnknownError".Translate()}\r\no data retrieved, view cannot be loaded");
                return;
            }

            Layout = _request.Layout;
            Message = _request.Message;
            BottomText = "";
            
            switch (_request.Layout)
            {
                case FlexibleLayout.OfflineHistoryCustomers:
                    await LoadOfflineHistoryCustomers();
                    break;
                case FlexibleLayout.OfflineHistory:
                    // SourceId is a string; RowClicked passes the customer guid, or an empty
                    // string when the row has none.
                    await LoadOfflineHistory(_request.SourceId.TryParseStringToGuid());
                    break;
                case FlexibleLayout.HistoryByCustomer:
                    LoadHistoryCustomers(_request.SourceId, _request.Title);
                    break;
                case FlexibleLayout.History:
                    // Without a title, History uses the "InvoiceHistoryFor" text instead of
                    // LoadHistory's "HistoryFor" default; for example, TitleParameter "C100" gives
                    // the translated text followed by " C100".
                    LoadHistory(_request.SourceId, string.IsNullOrWhiteSpace(_request.Title) ? $"{"InvoiceHistoryFor".Translate()} {_request.TitleParameter}" : _request.Title, _request.TitleParameter);
                    break;
                default:
                    LoadHistory(_request.SourceId, _request.Title, _request.TitleParameter);
                    break;
            }

            // Taken after the loader so it holds the full list; AsOrdered keeps the original row
            // order in filtered results, and the snapshot is null when loading produced no Source.
            _localList = Source?.AsParallel().AsOrdered();
        }

        public async Task RowClicked(CommandEntity entity)
        {
            switch (Layout)
            {
                case FlexibleLayout.OfflineHistoryCustomers:
                    // A customer row opens this view model again in OfflineHistory layout for that
                    // customer, passing the current Message along.
                    await ShowViewModel<FlexibleListViewModel, FlexibleListViewModelRequest>(new FlexibleListViewModelRequest(
                        FlexibleLayout.OfflineHistory, 
                        entity.OfflineSourceId.HasValue ? entity.OfflineSourceId.Value.ToString() : string.Empty,
                        Message));
                    break;
                case FlexibleLayout.OfflineHistory:
                    // Offline order rows have no further action.
                    break;
                default:
                    await ExecuteNextCommand(entity);
                    break;
            }
        }

        public override async void OnSearch()
        {
            BottomText = "\"" + SearchText + "\"";

            // This layout searches on the server instead of filtering the local snapshot.
            if (Layout == FlexibleLayout.HistoryByCustomer)
            {
                var loadingDialog = ShowLoadingDialog();

                try
                {
                    _currentResponse = await RealTimeDataService.ExecuteCommand("OptA4SGetCustomerOrders", "1",
                        new Dictionary<string, string>
                        {
                            {"Search", SearchText}
                        });
                    // Rows with a blank Name are dropped, as in LoadHistoryCustomers.
                    Source = _currentResponse?.Source.Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToList();
                    // The server result becomes the new snapshot.
                    _localList = Source?.AsParallel().AsOrdered();
                    
                    // Raised even though Layout is unchanged, so bindings on it are re-evaluated
                    // after Source changes.
                    RaisePropertyChanged(() => Layout);
                }
                finally
                {
                    loadingDialog?.Dispose();
                }
            }
            else
            {
                var loadingDialog = ShowLoadingDialog();
                
                try
                {
                    // Cancels the previous local search before starting another.
                    if (_cancellationToken != null)
                    {
                        _cancellationToken.Cancel();
                        _cancellationToken = null;
                    }
                    // A blank search text restores the full snapshot and clears the bottom text.
                    if (string.IsNullOrWhiteSpace(SearchText))
                    {
                        BottomText = "";
                        Source = _localList?.ToList();
                        RaisePropertyChanged(() => Layout);
                        return;
                    }

                    BottomText = $"{"SearchText".Translate()} \"{SearchText}\"";
                    _cancellationToken = new CancellationTokenSource();
                    
                    // Runs on the thread pool; a row matches when any of its three description
                    // fields contains the text, ignoring case, so "abc" matches a Description of
                    // "ABCD".
                    var source = await Task.Run(() => _localList?
                        .Where(x => x.Description.ContainsIgnoreCase(SearchText) || 
                                    x.LowerDescription.ContainsIgnoreCase(SearchText) ||
                                    x.AlternativeDescription.ContainsIgnoreCase(SearchText)).ToList(), _cancellationToken.Token);
                    Source = source;
                    RaisePropertyChanged(() => Layout);
                }
                finally
                {
                    loadingDialog?.Dispose();
                }
            }
        }

        private async Task LoadOfflineHistoryCustomers()
        {
            // Orders are grouped by customer guid, and orders without a customer end up together
            // in one group with a null key.
            var storedOrders = await OrderService.GetStoredOrders(OrderStatus.Sent);

            var group = storedOrders?.GroupBy(grp => grp.Customer?.CustomerGuid)
                .Select(x => new CommandEntity
                {
                    LowerDescription = "OrdersWithCount".Translate(x.Count()),
                    Description = x.FirstOrDefault()?.Customer?.Name,
                    AlternativeDescription = x.FirstOrDefault()?.Customer?.Code,
                    OfflineSourceId = x.FirstOrDefault()?.Customer?.CustomerGuid
                });

            Title = "OrdersSentFromDevice".Translate();
            Source = group?.ToList();
        }

        private async Task LoadOfflineHistory(Guid sourceId)
        {
            // The customer is looked up first; its name is needed for the title, and when it is
            // missing the list is cleared and a message is shown instead.
            var customer = await Mvx.IoCProvider.Resolve<ICustomerService>().GetCustomerByGuid(sourceId);
            if (customer == null)
            {
                Message = "CouldNotLoadCustomerDetails".Translate();
                Source = null;
                return;
            }

            var storedOrders = await OrderService.GetStoredOrders(OrderStatus.Sent);
            
            // Keeps only the orders of this customer and maps each to a row with its reference,
            // total, currency and date.
            var orders = storedOrders?
                .Where(x => x.Customer?.CustomerGuid == sourceId)
                .Select(x => new CommandEntity
                {
                    LowerDescription = x.Order.YourReference,
                    Description = x.DisplayValue,
                    Amount = x.Order.Total,
                    Currency = x.Order.CurrencySymbol,
                    Date = x.Order.OrderDate,
                    OfflineSourceId = x.Order.OrderGuid
                });

            Title = ("HistoryFor".Translate() + " " + customer.Name);
            Source = orders?.ToList();
        }

        private void LoadHistoryCustomers(string sourceId, string title)
        {
            // The response was stored in MemoryCache under sourceId before navigation.
            _currentResponse = MemoryCache.Retrieve<CommandResponse>(sourceId, true);
            Title = string.IsNullOrWhiteSpace(title) ? "OrderHistory".Translate() : title;
            Source = _currentResponse?.Source.Where(x => !string.IsNullOrWhiteSpace(x.Name)).ToList();
        }

        private void LoadHistory(string sourceId, string title, string titleParameter)
        {
            _currentResponse = MemoryCache.Retrieve<CommandResponse>(sourceId, true);
            Title = string.IsNullOrWhiteSpace(title) ? "HistoryFor".Translate() + " " + titleParameter : title;
            // Unlike LoadHistoryCustomers, rows are not filtered by Name.
            Source = _currentResponse?.Source;
        }

        private async Task ExecuteNextCommand(CommandEntity entity)
        {
            // Rows without a command, or a null entity, are ignored.
            if (!string.IsNullOrWhiteSpace(entity?.Command))
            {
                var loadingDialog = ShowLoadingDialog();

                try
                {
                    var response = await RealTimeDataService.ExecuteCommand(entity.Command, entity
                        .CommandType, entity.CommandParameters);

                    // The row's Description and the first value of the current response's command
                    // parameters go to HandleFlexibleCommand along with the new response.
                    HandleFlexibleCommand(response, null, entity.Description, _currentResponse.CommandParameters?.Values?.FirstOrDefault());
                }
                finally
                {
                    // The dialog is disposed even when the command throws.
                    loadingDialog?.Dispose();
                }
            }
        }
    }
}
