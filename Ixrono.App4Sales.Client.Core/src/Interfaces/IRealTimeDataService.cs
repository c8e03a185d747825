/*
 * Live calls to the back end: a connectivity check and license check, prices, stock and delivery
 * dates for items, and sending orders, notes, new customers and credit cards. It also runs
 * commands, fetches relations, analyzes files with OCR, locates customer addresses, gets free
 * fields and a customer's top 100.
 */
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Requests;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.Plugin.Ocr.Shared;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Ixrono.App4Sales.Client.Core.Interfaces
{
    public interface IRealTimeDataService
    {
        Task<bool> Hello();
        Task<LicenseCheckResponse> LicenseCheck();

        /// <summary>
        /// deliveryDate and orderType are nullable and are passed along with the item list and
        /// customer code.
        /// </summary>
        Task<List<RealTimeItemPrice>> GetItemPrices(List<ItemPriceRequest> orderedItems, string customerCode, DateTime? deliveryDate, int? orderType);
        Task<List<ItemStock>> GetStockForItems(List<string> itemCodes, bool showStockAmount, int? orderType, string warehouse, DateTime? deliveryDate);
        Task<List<ItemDeliveryDate>> GetDeliveryDates(List<string> itemCodes);
        Task<string> SendOrder(Order order, Customer customer);

        Task<int?> SendCustomerNote(CustomerNote note);

        /// <summary>
        /// Every parameter is optional, defaulting to null.
        /// </summary>
        Task<CommandResponse> ExecuteCommand(string command = null, string cmdType = null, Dictionary<string, string> parameters = null);
        Task<CommandResponse> GetRelation(Guid customerGuid);
        Task<string> SendNewCustomer(Customer customer);

        Task<OcrAnalysisResult> AnalyzeFile(byte[] file);
        Task<CreditCardResponse> SendCreditCard(CreditCard creditCard);
        Task<LocationResponse> GetCustomerAddressLocation(string customerCode, Address address);
        Task<FreeFields> GetFreeFieldsForCustomer(string itemCode, string customerCode);
        Task<List<string>> GetTop100(string customerCode);
    }
}
