/*
 * Sends the app's live requests to the back office through the REST service and shapes the replies
 * for callers. Most public methods build a request, pass it to the private Post or Get helper, and
 * then either turn a failure into a fallback value (null, false or an error response) or log it
 * and rethrow. Post stamps each request with device, OS, app version, platform and app id. Get
 * adds the app id as a query parameter. Both helpers refuse to run in offline mode unless the
 * caller overrules it, and both can raise the shared RequestTimeout for one call. SendOrder chains
 * a license check, creation of a new customer, an optional price reload and finally the order
 * post, in that order.
 */
using MvvmCross;
using Ixrono.App4Sales.Client.Core.Dtos;
using Ixrono.App4Sales.Client.Core.Exceptions;
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Interfaces;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Requests;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core;
using Ixrono.MvvmcrossEx.Core.Exceptions;
using Ixrono.MvvmcrossEx.Core.Interfaces;
using Ixrono.MvvmcrossEx.Core.Extensions;
using Ixrono.MvvmcrossEx.Models;
using Ixrono.MvvmcrossEx.Plugins;
using Ixrono.Plugin.Ocr.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Services
{
    public class RealTimeDataService : IRealTimeDataService
    {
        private static readonly Logger Log = new Logger(typeof(RealTimeDataService));

        private readonly IDeviceInfoPlugin _deviceInfo;
        private readonly IAppInfoPlugin _appInfo;

        private readonly IRestService _restService;
        private readonly IStorageService _storageService;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// The lock guards the two fields below. _tempRequestTimeoutCalls counts the Post/Get calls
        /// now running with a raised timeout, and _oldRequestTimeout holds the REST service timeout
        /// from before the first of them.
        /// </summary>
        private readonly object _requestTimeoutLock = new object();
        private int _tempRequestTimeoutCalls;
        private int _oldRequestTimeout;

        /// <summary>
        /// All dependencies are resolved from the MvvmCross IoC container here, so they must be
        /// registered before this service is constructed.
        /// </summary>
        public RealTimeDataService()
        {
            _deviceInfo = Mvx.IoCProvider.Resolve<IDeviceInfoPlugin>();
            _appInfo = Mvx.IoCProvider.Resolve<IAppInfoPlugin>();
            _restService = Mvx.IoCProvider.Resolve<IRestService>();
            _storageService = Mvx.IoCProvider.Resolve<IStorageService>();
            _settingsService = Mvx.IoCProvider.Resolve<ISettingsService>();
        }

        /// <summary>
        /// Returns true when a GET to the authenticate route completes and false on RestException;
        /// other exceptions propagate. It calls the REST service directly, so offline mode is not
        /// checked and no AppId parameter is added.
        /// </summary>
        public async Task<bool> Hello()
        {
            try
            {
                Log.Info($"Execute hello to check the authentication");

                List<RestParam> noParameters = null;
                await _restService.Get(Routes.Authenticate, noParameters);
                return true;
            }
            catch (RestException re)
            {
                Log.Error("Error in Hello", re);

                return false;
            }
        }

        /// <summary>
        /// Posts with offline mode overruled, so the check also runs when the app is offline. Any
        /// failure yields Expired = false, so only an explicit expired reply from the server
        /// reports the license as expired.
        /// </summary>
        public async Task<LicenseCheckResponse> LicenseCheck()
        {
            try
            {
                Log.Info($"Execute LicenseCheck");

                var response = await Post<BaseRequest, LicenseCheckResponse>(Routes.LicenseCheck, new BaseRequest(), true);

                return response;
            }
            catch (RestException re)
            {
                Log.Error("Error in LicenseCheck", re);

                return new LicenseCheckResponse { Expired = false };
            }
            catch (Exception)
            {
                return new LicenseCheckResponse { Expired = false };
            }
        }

        /// <summary>
        /// Returns null on RestException. When showStockAmount is false, each item's stock values
        /// are replaced by a single "In stock" entry. It reads "?" when there is no "Available
        /// Stock" line, "Yes" when that line parses above 0, and "No" otherwise; for example, "12"
        /// gives "Yes" and "0" gives "No".
        /// </summary>
        public async Task<List<ItemStock>> GetStockForItems(List<string> itemCodes, bool showStockAmount, int? orderType, string warehouse, DateTime? deliveryDate)
        {
            Log.Info($"Execute GetStockForItems", new { itemCodes, showStockAmount, orderType, deliveryDate });
            try
            {
                var request = new GetStockForItemsRequest
                {
                    ItemCodes = itemCodes,
                    DeliveryDate = deliveryDate,
                    OrderTypeId = orderType,
                    Warehouse = warehouse
                };
                var retVal = await Post<GetStockForItemsRequest, List<ItemStock>>(Routes.GetStockForItems, request);

                // With amounts allowed, the server list is returned untouched. Otherwise the same
                // ItemStock objects are altered in place and collected into a new list.
                if (showStockAmount)
                    return retVal;

                //Remove amount from response
                var itemStocks = new List<ItemStock>();
                foreach (var itemStock in retVal)
                {
                    var newStockValue = new StockValue { Key = "In stock", Value = "?" };
                    var availableStockLine = itemStock.StockValues.FirstOrDefault(x => x.Key.IsEquals("Available Stock"));
                    if (availableStockLine != null)
                    {
                        var available = availableStockLine.Value.TryParseStringToInt();
                        newStockValue.Value = available > 0 ? "Yes" : "No";
                    }

                    itemStock.StockValues = new List<StockValue> { newStockValue };
                    itemStocks.Add(itemStock);
                }

                return itemStocks;
            }
            catch (RestException re)
            {
                Log.Error($"Error while retrieving stock for items {string.Join(";", itemCodes)}", re);
                return null;
            }
        }

        /// <summary>
        /// Unlike stock and delivery dates, a RestException here is logged with the request context
        /// and rethrown, so callers must handle price failures. The deliveryDate argument is sent
        /// as the request's OrderDate.
        /// </summary>
        public async Task<List<RealTimeItemPrice>> GetItemPrices(List<ItemPriceRequest> orderedItems, string customerCode, DateTime? deliveryDate, int? orderType)
        {
            Log.Info($"Execute GetItemPrices", new { orderedItems, customerCode, deliveryDate, orderType });

            try
            {
                var priceForItemsRequest = new GetPriceForItemsRequest
                {
                    CustomerCode = customerCode,
                    PriceRequests = orderedItems,
                    OrderDate = deliveryDate,
                    OrderTypeId = orderType
                };

                return await Post<GetPriceForItemsRequest, List<RealTimeItemPrice>>(Routes.GetPriceForItems, priceForItemsRequest);
            }
            catch (RestException re)
            {
                Log.Error($"Error in GetItemPrices", re, new { orderedItems, customerCode, deliveryDate, orderType });
                throw;
            }
        }

        /// <summary>
        /// Returns null on RestException, the same way GetStockForItems does.
        /// </summary>
        public async Task<List<ItemDeliveryDate>> GetDeliveryDates(List<string> itemCodes)
        {
            Log.Info($"Execute GetDeliveryDates", new { itemCodes = itemCodes });

            try
            {
                var request = new GetDeliveryDatesRequest
                {
                    ItemCodes = itemCodes
                };
                return await Post<GetDeliveryDatesRequest, List<ItemDeliveryDate>>(Routes.GetDeliveryDates, request);
            }
            catch (RestException re)
            {
                Log.Error($"Could not load the delivery dates for items: {string.Join(";", itemCodes)}", re);
                return null;
            }
        }

        /// <summary>
        /// Throws LicenseExpiredException only when the check returns Expired = true. Because
        /// LicenseCheck swallows errors, an unreachable server does not stop the send at this step.
        /// </summary>
        public async Task<string> SendOrder(Order order, Customer customer)
        {
            Log.Info($"Execute SendOrder", new { order, customer });
            var result = await LicenseCheck();
            if (result?.Expired ?? false)
            {
                throw new LicenseExpiredException();
            }

            // A customer without a code is created on the server first. A blank returned code
            // aborts the send with CouldNotCreateCustomerException.
            if (string.IsNullOrWhiteSpace(customer.Code))
            {
                var customerCode = await SendNewCustomer(customer);
                if (string.IsNullOrWhiteSpace(customerCode))
                {
                    throw new CouldNotCreateCustomerException();
                }
                // The new customer is added to the local list together with the code the server
                // assigned.
                await Mvx.IoCProvider.Resolve<ICustomerService>().AddNewCustomerToList(customer, customerCode);
            }

            if (Mvx.IoCProvider.Resolve<ISettingsService>().OrderSettings.LoadPricesFromBackofficeOnOrderView &&
                customer != null && order.OrderLines.Count > 0)
            {
                var pricesChanged = await Mvx.IoCProvider.Resolve<IOrderService>().LoadPricesFromBackoffice(order);

                // When the back-office prices differ and the order already carries a signature,
                // the send stops with PriceHasBeenChangedException.
                if (pricesChanged && !string.IsNullOrEmpty(order.SignatureBase64))
                {
                    throw new PriceHasBeenChangedException();
                }
            }

            order.CurrencySymbol = customer.GetCurrencySymbol(order.OrderType, _storageService.UserProfile?.Currency);
            // Created is always overwritten, while an OrderDate that is already set is kept.
            order.Created = DateTime.Now;
            order.OrderDate = order.OrderDate ?? DateTime.Now;

            var customerLanguageCode = customer.LanguageCode;
            var request = OrderDto.GetRequest(order, customer, _storageService.Current.Username, customerLanguageCode, _settingsService.OrderSettings);

            // The timeout is new TimeSpan(0, 15, 0) = 900000 ms, which is above the 1000 ms
            // threshold, so it applies. Offline mode is overruled for this call.
            var response = await Post<SendOrderRequest, SendOrderResponse>(Routes.SendOrder, request, true, (int)new TimeSpan(0, 15, 0).TotalMilliseconds);

            // On success the order number is written back to the order and any earlier error
            // message is cleared. A null response or a blank number ends in
            // NoOrderNumberReceivedException.
            if (!string.IsNullOrWhiteSpace(response?.OrderNumber))
            {
                order.OrderNumber = response.OrderNumber;
                order.ErrorMessage = null;
                return order.OrderNumber;
            }

            Log.Error($"No order number retrieved for order {order.OrderGuid}", null, null);
            throw new NoOrderNumberReceivedException(order.OrderGuid);
        }

        /// <summary>
        /// Returns the server-assigned id, or null when the response is null. RestException is not
        /// caught here, and offline mode throws OfflineModeException.
        /// </summary>
        public async Task<int?> SendCustomerNote(CustomerNote note)
        {
            Log.Info($"Execute SendCustomerNote", new { note });

            var request = new AddCustomerNoteRequest
            {
                CustomerNote = note
            };
            var result = await Post<AddCustomerNoteRequest, CustomerNoteResponse>(Routes.CustomerNote, request);
            return result?.Id;
        }

        /// <summary>
        /// Returns the new customer code, or null when the response is null; SendOrder treats a
        /// blank result as failure.
        /// </summary>
        public async Task<string> SendNewCustomer(Customer customer)
        {
            Log.Info($"Execute SendNewCustomer", new { customer });

            var request = new NewCustomerRequest
            {
                Customer = customer
            };

            var result = await Post<NewCustomerRequest, NewCustomerResponse>(Routes.NewCustomer, request);
            return result?.CustomerCode;
        }

        /// <summary>
        /// All arguments are optional and are passed through as they are. Any exception is logged
        /// with the command context and rethrown.
        /// </summary>
        public async Task<CommandResponse> ExecuteCommand(string command = null, string cmdType = null, Dictionary<string, string> parameters = null)
        {
            Log.Info("Execute ExecuteCommand", new { command, cmdType, parameters });
            try
            {
                var request = new CommandRequest
                {
                    Command = command,
                    CommandType = cmdType,
                    Parameters = parameters
                };
                return await Post<CommandRequest, CommandResponse>(Routes.Command, request);
            }
            catch (Exception ex)
            {
                Log.Error($"Error in ExecuteCommand", ex, new { command, cmdType, parameters });
                throw;
            }
        }

        /// <summary>
        /// Runs the fixed relation command with type "1" and the customer GUID as the "id"
        /// parameter. A failure is logged both in ExecuteCommand and here before it is rethrown.
        /// </summary>
        public async Task<CommandResponse> GetRelation(Guid customerGuid)
        {
            Log.Info($"Execute GetRelation", new { customerGuid });

            try
            {
                return await ExecuteCommand("OptA4SGetRelation", "1", new Dictionary<string, string> { { "id", customerGuid.ToString() } });
            }
            catch (Exception ex)
            {
                Log.Error($"Error in GetRelation", ex, new { customerGuid });
                throw;
            }
        }

        /// <summary>
        /// Checks offline mode itself because it calls the REST service directly, bypassing Post
        /// and its request stamping. Every exception, including OfflineModeException, is wrapped in
        /// OcrAnalyzeException, which keeps only the message.
        /// </summary>
        public async Task<OcrAnalysisResult> AnalyzeFile(byte[] file)
        {
            try
            {
                if (!_settingsService.ConnectionSettings.OnlineMode)
                {
                    throw new OfflineModeException();
                }

                var request = new OcrRequest { File = file };
                return await _restService.Post<OcrAnalysisResult>(Routes.OcrAnalyze, request);
            }
            catch (Exception ex)
            {
                throw new OcrAnalyzeException { Reason = ex.Message };
            }
        }

        /// <summary>
        /// Any exception, including OfflineModeException from Post, is wrapped in
        /// CreditCardException, which carries only the original message.
        /// </summary>
        public async Task<CreditCardResponse> SendCreditCard(CreditCard creditCard)
        {
            try
            {
                var request = new CreditCardRequest
                {
                    CreditCard = creditCard
                };
                return await Post<CreditCardRequest, CreditCardResponse>(Routes.SendCreditCard, request);
            }
            catch (Exception ex)
            {
                throw new CreditCardException(ex.Message);
            }
        }

        /// <summary>
        /// Returns an empty FreeFields without a request when either code is null or empty.
        /// Otherwise offline mode and REST errors propagate to the caller.
        /// </summary>
        public async Task<FreeFields> GetFreeFieldsForCustomer(string itemCode, string customerCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(customerCode))
            {
                return new FreeFields();
            }

            List<RestParam> parameters = new List<RestParam>
            {
                new RestParam("ItemCode", itemCode),
                new RestParam("CustomerCode", customerCode),
            };

            return await Get<FreeFields>(Routes.FreeFieldsForCustomer, parameters);
        }

        /// <summary>
        /// Never throws: any exception becomes a LocationResponse whose ErrorMessage carries the
        /// exception message after a fixed prefix.
        /// </summary>
        public async Task<LocationResponse> GetCustomerAddressLocation(string customerCode, Address address)
        {
            try
            {
                var requestData = CustomerAddressRequestDto.ConvertToRequest(customerCode, address);
                var location = await Post<CustomerAddressRequest, LocationResponse>(Routes.GetAddressLocation, requestData);

                return location;
            }
            catch (RestException e)
            {
                return new LocationResponse { ErrorMessage = $"Did not get any result from the server => {e.Message}" };
            }
            catch (Exception e)
            {
                return new LocationResponse { ErrorMessage = $"Did not get any result from the server => {e.Message}" };
            }
        }

        /// <summary>
        /// An empty customer code yields an empty list without a request. The call uses a 30000 ms
        /// timeout. Errors, including OfflineModeException, are logged and rethrown.
        /// </summary>
        public async Task<List<string>> GetTop100(string customerCode)
        {
            Log.Info($"Execute GetTop100", new { customerCode });

            try
            {
                if (string.IsNullOrEmpty(customerCode))
                {
                    return new List<string>();
                }

                List<RestParam> parameters = new List<RestParam>
                {
                    new RestParam("CustomerCode", customerCode),
                };

                return await Get<List<string>>(Routes.GetTop100, parameters, false, 30000);
            }
            catch (Exception ex)
            {
                Log.Error($"Error in GetTop100", ex, new { customerCode });
                throw;
            }
        }

        /// <summary>
        /// Throws OfflineModeException when the app is offline and the caller did not overrule it.
        /// A null request is replaced by a new TRequest, which is why the new() constraint is
        /// needed. The stamped fields overwrite any values the caller set.
        /// </summary>
        private async Task<TResponse> Post<TRequest, TResponse>(string route, TRequest request, bool overruleOfflineMode = false, int tempRequestTimeout = 0) where TRequest : BaseRequest, new() where TResponse : new()
        {
            if (!_settingsService.ConnectionSettings.OnlineMode && !overruleOfflineMode)
            {
                throw new OfflineModeException();
            }

            if (request == null)
            {
                request = new TRequest();
            }
            request.DeviceId = _deviceInfo.DeviceId;
            request.OSVersion = _deviceInfo.OSVersion;
            request.AppVersion = _appInfo.AppVersion;
            request.Platform = _appInfo.Platform.ToString();
            request.AppId = "App4Sales";
            // RequestTimeout is shared state on the REST service. The value from before the first of
            // overlapping calls is restored in the finally block when the last one ends, so a failed
            // call still puts it back. Timeouts of 1000 ms or less are ignored.
            if (tempRequestTimeout > 1000)
            {
                lock (_requestTimeoutLock)
                {
                    // Only the first overlapping call saves the old value, and while calls overlap
                    // the one that started last sets the value in force. Example: the timeout is
                    // 100000; call A saves 100000 and sets 900000; call B raises the count to 2
                    // and sets 30000; A ends at count 1 and restores nothing; B ends at count 0
                    // and 100000 is restored.
                    if (_tempRequestTimeoutCalls++ == 0)
                        _oldRequestTimeout = _restService.RequestTimeout;
                    _restService.RequestTimeout = tempRequestTimeout;
                }
            }

            try
            {
                return await _restService.Post<TResponse>(route, request);
            }
            finally
            {
                if (tempRequestTimeout > 1000)
                {
                    lock (_requestTimeoutLock)
                    {
                        if (--_tempRequestTimeoutCalls == 0)
                            _restService.RequestTimeout = _oldRequestTimeout;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same offline rule as Post. Its timeout handling shares the same lock and
        /// counter, so mixed overlapping Post and Get calls restore the old timeout exactly once.
        /// </summary>
        private async Task<TResponse> Get<TResponse>(string route, List<RestParam> parameters = null, bool overruleOfflineMode = false, int tempRequestTimeout = 0) where TResponse : new()
        {
            if (!_settingsService.ConnectionSettings.OnlineMode && !overruleOfflineMode)
            {
                throw new OfflineModeException();
            }

            if (parameters == null)
            {
                parameters = new List<RestParam>();
            }
            // The caller's list is changed in place. An AppId entry the caller already supplied is
            // kept, and the default is added only when none matches.
            if (!parameters.Any(x => x.Name.IsEquals("AppId")))
            {
                parameters.Add(new RestParam("AppId", "App4Sales"));
            }

            if (tempRequestTimeout > 1000)
            {
                lock (_requestTimeoutLock)
                {
                    if (_tempRequestTimeoutCalls++ == 0)
                        _oldRequestTimeout = _restService.RequestTimeout;
                    _restService.RequestTimeout = tempRequestTimeout;
                }
            }

            try
            {
                return await _restService.Get<TResponse>(route, parameters);
            }
            finally
            {
                if (tempRequestTimeout > 1000)
                {
                    lock (_requestTimeoutLock)
                    {
                        if (--_tempRequestTimeoutCalls == 0)
                            _restService.RequestTimeout = _oldRequestTimeout;
                    }
                }
            }
        }
    }
}
