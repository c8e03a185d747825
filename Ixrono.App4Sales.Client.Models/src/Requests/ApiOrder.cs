/*
 * The order as sent out: the ordering and delivery customers, contact, alternate address, lines,
 * remarks, totals, signature and PDF options. OrderDate is a string here, not a DateTime.
 */
using System;
using System.Collections.Generic;

namespace Ixrono.App4Sales.Client.Models.Requests
{
    public class ApiOrder
    {
        public AddressRequest AlternateAddress { get; set; }
        public ApiAttachmentList Attachments { get; set; }
        /// <summary>
        /// Data and OrderLines are get-only and start filled, so they are never null and callers
        /// add to them rather than replace them.
        /// </summary>
        public ApiOrderData Data { get; } = new ApiOrderData();
        public ContactRequest ContactPerson { get; set; }
        public DateTime SignatureTime { get; set; }
        public Guid OrderGuid { get; set; }
        public List<ApiOrderLine> OrderLines { get; } = new List<ApiOrderLine>();
        public OrderCustomerRequest DeliverTo { get; set; }
        public OrderCustomerRequest OrderedBy { get; set; }
        public bool OrderTotalsVisible { get; set; }
        public bool ShowIncludingVAT { get; set; }
        public decimal OrderDiscount { get; set; }
        public decimal SubTotal { get; set; }
        public string OrderDate { get; set; }
        public string OrderType { get; set; }
        public string PdfLanguage { get; set; }
        public string PdfType { get; set; }
        public string Reference { get; set; }
        public string SalesRep { get; set; }
        public string SignatureBase64 { get; set; }
        public string YourReference { get; set; }
    }
}
