/*
 * Builds screen titles for flexible layouts and turns a command response into an OrderEntity.
 * GetTitle picks a translated or composed title from the layout. ConvertToOrderEntity copies the
 * response totals, attachments and headers onto the order, then maps each source row to a numbered
 * order line.
 */
using System.Collections.Generic;
using System.Linq;
using Ixrono.App4Sales.Client.Core.Models;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Interfaces;
using Ixrono.App4Sales.Client.Models.Responses;
using Ixrono.MvvmcrossEx.Core.Extensions;

namespace Ixrono.App4Sales.Client.Core.Extensions
{
    public static class FlexibleLayoutExtensions
    {
        public static string GetTitle(this FlexibleLayout layout, string customer = null, string orderType = null, string orderNumber = null)
        {
            switch (layout)
            {
                case FlexibleLayout.Generic_History_of_customer:
                    // The customer text is passed as the argument to the translated "HistoryFor"
                    // text.
                    return "HistoryFor".Translate(customer);
                case FlexibleLayout.SingleOrderNoLines:
                    // With orderType "Offer" and orderNumber "42" this gives "Offer 42". Null
                    // parts leave only the space.
                    return orderType + " " + orderNumber;
            }

            // Every other layout falls through to the generic order history title.
            return "OrderHistory".Translate();
        }

        public static OrderEntity ConvertToOrderEntity(this CommandResponse response, string orderNumber, string firstCommandParameter)
        {
	        // Any exception while mapping, such as a null Attachments or Source, returns null
	        // rather than a half-built order.
	        try
	        {
		        var order = new OrderEntity
		        {
			        OrderNumber = orderNumber,
			        CustomerGuid = firstCommandParameter.TryParseStringToGuid(),
			        CurrencySymbol = response.Totals?.Currency,
			        SubTotal = response.Totals?.SubTotal,
			        Vat = response.Totals?.Vat,
			        Total = response.Totals?.Total,
			        Documents = response.Attachments.Where(x => !string.IsNullOrWhiteSpace(x.ContentAsBase64)).ToList(),
			        Headers = response.Headers,
			        OrderLines = new List<IOrderLine>()
		        };


		        var counter = 1;
		        foreach (var cmd in response.Source)
		        {
			        // Description becomes the item code and LowerDescription becomes the item
			        // description. A missing quantity becomes 0.
			        var orderLine = new OrderLine
			        {
				        CurrencySymbol = response.Totals?.Currency,
				        Quantity = cmd.Quantity.GetValueOrDefault(),
				        CustomPrice = cmd.Amount,
				        Instruction = cmd.AlternativeDescription,
				        Item = new ItemBase
				        {
					        ItemCode = cmd.Description,
					        Description = cmd.LowerDescription
				        },
				        LineNumber = counter++
			        };

			        order.OrderLines.Add(orderLine);
		        }

		        return order;
	        }
	        catch
	        {
		        return null;
	        }
        }
    }
}
