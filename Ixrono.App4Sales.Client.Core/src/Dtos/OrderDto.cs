/*
 * Turns a local Order into the SendOrderRequest sent to the backoffice. GetRequest copies header
 * data, settings and the signature, and maps attachments, the delivery address and the contact
 * person through the helper methods. It then adds one ApiOrderLine for each line whose quantity is
 * not zero. Before a line's discounts are read, the order discount is pushed onto that line, and
 * each line's price source comes from its change flags.
 */
using Ixrono.App4Sales.Client.Core.Extensions;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Core.Settings;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Requests;
using System.Linq;

namespace Ixrono.App4Sales.Client.Core.Dtos
{
    public static class OrderDto
    {
        public static SendOrderRequest GetRequest(this Order order, Customer customer, string username, string pdfLanguage, OrderSettings settings)
        {
            // Data is filled by a nested initializer, so it sets properties on the object that
            // ApiOrder already holds instead of assigning a new one. The attachment list inside
            // Attachments is null when the order has no attachments.
            var orderRequest = new SendOrderRequest()
            {
                Order = new ApiOrder()
                {
                    OrderGuid = order.OrderGuid,
                    OrderedBy = new OrderCustomerRequest(customer.CustomerGuid, customer.Code),
                    OrderDate = (order.OrderDate ?? System.DateTime.Now).ToString("yyyyMMdd"),
                    OrderDiscount = order.OrderDiscount.GetValueOrDefault(),
                    SubTotal = order.SubTotal,
                    OrderTotalsVisible = settings.OrderTotalsVisible,
                    ShowIncludingVAT = false,
                    SalesRep = username,
                    Reference = settings.Reference,
                    YourReference = order.YourReference,
                    PdfType = settings.PdfType?.TechnicalName ?? "Normal",
                    PdfLanguage = pdfLanguage,
                    OrderType = order.OrderType.Name,
                    DeliverTo = new OrderCustomerRequest(customer.CustomerGuid, customer.Code),
                    SignatureBase64 = order.SignatureBase64,
                    SignatureTime = order.SignatureTime,
                    Data =
                    {
                        Notes = order.Notes,
                        Remark1 = order.Remark1,
                        Remark2 = order.Remark2,
                        Remark3 = order.Remark3
                    },
                    Attachments = new ApiAttachmentList()
                    {
                        Attachments = order.Attachments?.Select(x => new ApiAttachment()
                        {
                            Picture = x.ContentAsBase64
                        }).ToList()
                    },
                    AlternateAddress = GetAlternativeAddress(order.DeliveryAddress),
                    ContactPerson = GetContactRequest(order.ContactPerson)
                }
            };

            // Sequence numbers start at 1 and count only the lines that are sent, so skipped
            // zero-quantity lines leave no gaps.
            var counter = 1;
            // Zero-quantity lines are dropped, while negative quantities are still sent.
            foreach (var orderLine in order.OrderLines.Where(x => x.Quantity != 0))
            {
                // Writes the header discount onto the order's own line objects before their
                // discount values are read, so the change stays on the Order after the request is
                // built.
                orderLine.OrderDiscount = order.OrderDiscount;
                orderRequest.Order.OrderLines.Add(new ApiOrderLine
                {
                    Discount = orderLine.LineDiscountWithOrderDiscount,
                    DiscountFromOriginalPrice = orderLine.CalculatedDiscount,
                    Instruction = orderLine.DeliveryDate == null ? orderLine.Instruction : orderLine.DeliveryDate.Value.ToString("yyyyMMdd"),
                    DeliveryDate = orderLine.DeliveryDate,
                    Price = orderLine.Price,
                    Quantity = orderLine.Quantity,
                    Sequence = counter++,
                    Item = new OrderItemRequest(orderLine.ItemCode),
                    PriceSource = orderLine.GetPriceSource()
                });
            }

            return orderRequest;
        }

        /// <summary>
        /// Returns null for a missing delivery address, which leaves AlternateAddress empty.
        /// BackofficeId goes out as AddressId and CountryCode goes out as IsoCode.
        /// </summary>
        public static AddressRequest GetAlternativeAddress(Address deliveryAddress)
        {
            if (deliveryAddress == null)
            {
                return null;
            }

            return new AddressRequest
            {
                Id = deliveryAddress.Id,
                AddressId = deliveryAddress.BackofficeId,
                AddressLine1 = deliveryAddress.AddressLine1,
                AddressLine2 = deliveryAddress.AddressLine2,
                AddressLine3 = deliveryAddress.AddressLine3,
                City = deliveryAddress.City,
                Country = deliveryAddress.Country,
                PostalCode = deliveryAddress.PostalCode,
                State = deliveryAddress.State,
                IsoCode = deliveryAddress.CountryCode
            };
        }

        /// <summary>
        /// Returns null when no contact person is set. Phone maps to PhoneNumber.
        /// </summary>
        private static ContactRequest GetContactRequest(ContactPerson contactPerson)
        {
            if (contactPerson == null)
            {
                return null;
            }

            return new ContactRequest()
            {
                Id = contactPerson.Id,
                FirstName = contactPerson.FirstName,
                LastName = contactPerson.LastName,
                Email = contactPerson.Email,
                PhoneNumber = contactPerson.Phone
            };
        }

        /// <summary>
        /// A manual line change takes precedence over a price-list change, so a line with both
        /// flags reports Manual and a line with neither reports System. The enum member's name is
        /// sent as text.
        /// </summary>
        private static string GetPriceSource(this OrderLine orderLine)
        {
            if (orderLine.HasChangeFlag(ChangeStatus.OrderLineChanged))
            {
                return PriceSourceFromApp.Manual.ToString();
            }

            if (orderLine.HasChangeFlag(ChangeStatus.PriceListChanged))
            {
                return PriceSourceFromApp.PriceList.ToString();
            }

            return PriceSourceFromApp.System.ToString();
        }
    }
}
