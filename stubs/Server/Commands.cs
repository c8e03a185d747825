// Stand-in for the app's back-end server: the Command route, answered from the customers and the orders the app sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Enums;
using Ixrono.App4Sales.Client.Models.Responses;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public class Commands
    {
        private readonly Data _data;

        public Commands(Data data)
        {
            _data = data;
        }

        public IResult Execute(JsonNode request)
        {
            var parameters = request["Parameters"]?.AsObject().ToDictionary(x => x.Key, x => (string)x.Value, StringComparer.OrdinalIgnoreCase) ?? new Dictionary<string, string>();
            parameters.TryGetValue("id", out var id);
            CommandResponse response = (string)request["Command"] switch
            {
                "OptA4SGetRelation" => Relation(id),
                "OptA4SGetCustomerOrders" => CustomerOrders(parameters.GetValueOrDefault("Search")),
                "OptA4SGetOrdersForCustomer" => OrdersForCustomer(id),
                "OptA4SGetOrderLinesForOrder" => OrderLines(parameters.GetValueOrDefault("OrderNr")),
                "OptA4SGetCustomerCard" => CustomerCard(id),
                // The orders this device sent, which the app lists from its own files.
                "OptA4SGetDeviceOrders" => new CommandResponse { Layout = FlexibleLayout.OfflineHistoryCustomers },
                _ => null
            };
            return response == null
                ? Results.BadRequest(new { Message = $"ERROR: unknown command {(string)request["Command"]}" })
                : Results.Ok(response);
        }

        private JsonNode CustomerByGuid(string id) => _data.Customer(x => string.Equals((string)x["CustomerGuid"], id, StringComparison.OrdinalIgnoreCase));

        private IEnumerable<JsonNode> OrdersOf(JsonNode customer) => _data.Orders.Where(o => (string)o["OrderedBy"]?["Code"] == (string)customer["Code"]);

        /// <summary>The relation card: the customer's fields and the action that lists its orders.</summary>
        private CommandResponse Relation(string id)
        {
            var customer = CustomerByGuid(id);
            if (customer == null)
            {
                return null;
            }

            return new CommandResponse
            {
                Layout = FlexibleLayout.Entity,
                Title = (string)customer["Name"],
                Fields = new Dictionary<string, string>
                {
                    ["Code"] = (string)customer["Code"],
                    ["VisitAddress"] = (string)customer["VisitAddress"],
                    ["DeliveryAddress"] = (string)customer["DeliveryAddress"],
                    ["Orders"] = OrdersOf(customer).Count().ToString()
                },
                Actions = new List<CommandAction>
                {
                    new CommandAction { Description = "Orders", Command = "OptA4SGetOrdersForCustomer", CommandType = "1", CommandParameters = new Dictionary<string, string> { ["id"] = id } },
                    new CommandAction { Description = "Customer card", Command = "OptA4SGetCustomerCard", CommandType = "1", CommandParameters = new Dictionary<string, string> { ["id"] = id } }
                },
                Attachments = new List<Attachment>()
            };
        }

        /// <summary>The customer's card: its fields and its dashboard, where it has one.</summary>
        private CommandResponse CustomerCard(string id)
        {
            var card = Relation(id);
            if (card != null)
            {
                var dashboard = _data.File64("dashboards", (string)CustomerByGuid(id)["Code"] + ".pdf");
                card.Attachments = dashboard.Length == 0 ? card.Attachments : new List<Attachment> { new Attachment { Description = "Dashboard", FileName = "Dashboard.pdf", ContentAsBase64 = dashboard } };
                card.Actions = null;
            }

            return card;
        }

        /// <summary>The customers that have orders, their name or code matching the search text.</summary>
        private CommandResponse CustomerOrders(string search) => new CommandResponse
        {
            Layout = FlexibleLayout.HistoryByCustomer,
            Title = "OrderHistory",
            Source = (string.IsNullOrWhiteSpace(search) ? new[] { new CommandEntity { Name = "Sent from this device", Description = "Sent from this device", Command = "OptA4SGetDeviceOrders", CommandType = "1" } } : new CommandEntity[0])
                .Concat(_data.List("Customers")
                .Where(c => OrdersOf(c).Any())
                .Where(c => string.IsNullOrWhiteSpace(search) || $"{c["Name"]} {c["Code"]}".Contains(search, StringComparison.OrdinalIgnoreCase))
                .Select(c => new CommandEntity
                {
                    Name = (string)c["Name"],
                    Description = (string)c["Name"],
                    LowerDescription = (string)c["Code"],
                    Command = "OptA4SGetOrdersForCustomer",
                    CommandType = "1",
                    CommandParameters = new Dictionary<string, string> { ["id"] = (string)c["CustomerGuid"] }
                })).ToList()
        };

        private CommandResponse OrdersForCustomer(string id)
        {
            var customer = CustomerByGuid(id);
            if (customer == null)
            {
                return null;
            }

            return new CommandResponse
            {
                Layout = FlexibleLayout.History,
                Title = (string)customer["Name"],
                CommandParameters = new Dictionary<string, string> { ["id"] = id },
                Source = OrdersOf(customer).Select(o => new CommandEntity
                {
                    Description = (string)o["OrderNumber"],
                    LowerDescription = (string)o["Reference"],
                    Amount = (decimal?)o["SubTotal"],
                    Date = DateTime.TryParseExact((string)o["OrderDate"], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null,
                    Command = "OptA4SGetOrderLinesForOrder",
                    CommandType = "1",
                    CommandParameters = new Dictionary<string, string> { ["OrderNr"] = (string)o["OrderNumber"] }
                }).ToList()
            };
        }

        /// <summary>The lines of a sent order: item code, item text, quantity and price.</summary>
        private CommandResponse OrderLines(string orderNumber)
        {
            var order = _data.Orders.FirstOrDefault(o => (string)o["OrderNumber"] == orderNumber);
            if (order == null)
            {
                return null;
            }

            var lines = order["OrderLines"].AsArray().Select(l => new CommandEntity
            {
                Description = (string)l["Item"]?["ItemCode"],
                LowerDescription = (string)_data.Item((string)l["Item"]?["ItemCode"])?["Description"],
                Quantity = (decimal?)l["Quantity"],
                Amount = (decimal?)l["Price"],
                AlternativeDescription = (string)l["Instruction"]
            }).ToList();
            var subTotal = lines.Sum(l => (l.Quantity ?? 0) * (l.Amount ?? 0));
            return new CommandResponse
            {
                Layout = FlexibleLayout.DocumentHistoryLines,
                Source = lines,
                Totals = new CommandTotals { SubTotal = subTotal, Total = subTotal },
                // The documents of data/Orders.json, then the pictures the app sent with the order.
                Attachments = (order["Documents"]?.AsArray() ?? new JsonArray()).Select(a => new Attachment { Description = (string)a["Description"], FileName = (string)a["FileName"], ContentAsBase64 = _data.File64("attachments", (string)a["FileName"]) })
                    .Concat((order["Attachments"]?["Attachments"]?.AsArray() ?? new JsonArray()).Select((a, i) => new Attachment { Description = $"Picture {i + 1}", FileName = $"picture-{i + 1}.jpg", ContentAsBase64 = (string)a["Picture"] })).ToList()
            };
        }
    }
}
