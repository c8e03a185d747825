// Stand-in for the app's back-end server: its data (JSON files under data/) and what the app has sent it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Text.Json.Nodes;
using Ixrono.App4Sales.Client.Models;
using Ixrono.App4Sales.Client.Models.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Primitives;

namespace Server
{
    public class Data
    {
        public const int PageSize = 2;
        private readonly string _folder;
        private readonly Dictionary<string, JsonArray> _lists = new Dictionary<string, JsonArray>();

        public Data(string folder)
        {
            _folder = folder;
            Commands = new Commands(this);
            Orders = List("Orders").Select(x => x.DeepClone()).ToList();
        }

        public Commands Commands { get; }

        /// <summary>The orders of data/Orders.json and those the app sent, each with the order number it was given.</summary>
        public List<JsonNode> Orders { get; }

        public Dictionary<string, List<JsonNode>> Received { get; } = new Dictionary<string, List<JsonNode>>();

        /// <summary>A list of data/{name}.json, or of data/{administration}/{name}.json where an administration has its own; lists the app adds to are kept in memory.</summary>
        public JsonArray List(string name, string administration = null)
        {
            var own = Path.Combine(_folder, administration ?? string.Empty, name + ".json");
            var path = administration != null && File.Exists(own) ? own : Path.Combine(_folder, name + ".json");
            lock (_lists)
            {
                if (!_lists.TryGetValue(path, out var list))
                {
                    _lists[path] = list = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)).AsArray() : new JsonArray();
                }

                return list;
            }
        }

        public JsonNode Customer(Func<JsonNode, bool> match) => List("Customers").FirstOrDefault(match);

        public JsonNode Item(string itemCode) => List("Items").FirstOrDefault(x => string.Equals((string)x["ItemCode"], itemCode, StringComparison.OrdinalIgnoreCase));

        public bool IsUser(string administration, StringValues authorization)
        {
            var header = authorization.ToString();
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            var credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            return credentials.Length == 2 && List("Users").Any(x =>
                string.Equals((string)x["Administration"], administration, StringComparison.OrdinalIgnoreCase) &&
                string.Equals((string)x["Username"], credentials[0], StringComparison.OrdinalIgnoreCase) &&
                (string)x["Password"] == credentials[1]);
        }

        private string Base64(string file) => File.Exists(file) ? Convert.ToBase64String(File.ReadAllBytes(file)) : string.Empty;

        /// <summary>A file of data/attachments, or of data/dashboards for a customer's dashboard, as Base64.</summary>
        public string File64(string folder, string fileName) => Base64(Path.Combine(_folder, folder, Path.GetFileName(fileName ?? "-")));

        public JsonNode UserProfile() => new JsonObject
        {
            ["UserProfile"] = JsonNode.Parse(File.ReadAllText(Path.Combine(_folder, "UserProfile.json"))),
            ["Logo"] = Base64(Path.Combine(_folder, "pictures", "Logo.jpg")),
            ["Footer"] = Base64(Path.Combine(_folder, "pictures", "Footer.jpg")),
            ["AdditionalImage"] = Base64(Path.Combine(_folder, "pictures", "AdditionalImage.jpg")),
            ["NoImageAvailable"] = Base64(Path.Combine(_folder, "pictures", "NoImageAvailable.jpg"))
        };

        private IEnumerable<string> Files(string folder) =>
            Directory.Exists(Path.Combine(_folder, folder)) ? Directory.GetFiles(Path.Combine(_folder, folder)).OrderBy(x => x) : Enumerable.Empty<string>();

        private static string Hash(string file) => Convert.ToHexString(SHA1.HashData(File.ReadAllBytes(file)));

        /// <summary>The pictures of a folder: UniqueId (the file name) and Hash (of the content).</summary>
        public JsonArray Pictures(string folder) => new JsonArray(Files(Path.Combine("pictures", folder))
            .Select(f => (JsonNode)new JsonObject { ["UniqueId"] = Path.GetFileNameWithoutExtension(f), ["Hash"] = Hash(f) }).ToArray());

        /// <summary>The rows of a list, each with the Hash of its picture (pictures/{folder}/{UniqueId}.jpg) when it has one.</summary>
        public JsonArray WithPictureHashes(string list, string folder, string administration) => new JsonArray(List(list, administration).Select(x =>
        {
            var row = x.DeepClone();
            var file = Path.Combine(_folder, "pictures", folder, (string)x["UniqueId"] + ".jpg");
            row["Hash"] = File.Exists(file) ? Hash(file) : null;
            return row;
        }).ToArray());

        public IResult Picture(string folder, string hash)
        {
            var file = Files(Path.Combine("pictures", folder)).FirstOrDefault(f => Hash(f) == hash);
            return file == null ? Results.NotFound(new { Message = "ERROR: no picture " + hash }) : Results.Bytes(File.ReadAllBytes(file), "image/jpeg");
        }

        /// <summary>The rows of a paged list, only those changed since lastUpdated ("yyyy-MM-dd HH:mm") when it is given.</summary>
        public IEnumerable<JsonNode> Changed(string list, string lastUpdated)
        {
            IEnumerable<JsonNode> rows = list switch
            {
                "ItemsBasic" => List("Items").Select(x => (JsonNode)new JsonObject
                {
                    ["ItemCode"] = x["ItemCode"]?.DeepClone(),
                    ["LastAvailableStock"] = x["LastAvailableStock"]?.DeepClone(),
                    ["StockIndicator"] = x["StockIndicator"]?.DeepClone(),
                    ["NextDelivery"] = x["NextDelivery"]?.DeepClone(),
                    ["StockValues"] = x["StockValues"]?.DeepClone(),
                    ["SysModified"] = x["SysModified"]?.DeepClone()
                }),
                "Dashboards" => Files("dashboards").Select(f => (JsonNode)new JsonObject
                {
                    ["UniqueId"] = Path.GetFileNameWithoutExtension(f),
                    ["Extension"] = Path.GetExtension(f),
                    ["Content"] = Base64(f)
                }),
                _ => List(list)
            };
            if (!DateTime.TryParseExact(lastUpdated, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var since))
            {
                return rows.ToList();
            }

            return rows.Where(x => x["SysModified"] == null || DateTime.Parse((string)x["SysModified"], CultureInfo.InvariantCulture) >= since).ToList();
        }

        public JsonArray Stock(JsonNode request) => new JsonArray(request["ItemCodes"].AsArray()
            .Select(code => Item((string)code))
            .Where(item => item != null)
            .Select(item => (JsonNode)new JsonObject { ["ItemCode"] = item["ItemCode"]?.DeepClone(), ["StockValues"] = item["StockValues"]?.DeepClone() ?? new JsonArray() })
            .ToArray());

        /// <summary>Each item's price on the order type's price list, else the customer's, else its sales price.</summary>
        public List<RealTimeItemPrice> Prices(JsonNode request)
        {
            var customer = Customer(x => (string)x["Code"] == (string)request["CustomerCode"]);
            var orderType = List("OrderTypes").FirstOrDefault(x => (int?)x["Id"] == (int?)request["OrderTypeId"]);
            var priceList = (int?)orderType?["PriceList"] ?? (int?)customer?["PriceList"]?["Id"];
            return request["PriceRequests"].AsArray().Select(x =>
            {
                var item = Item((string)x["ItemCode"]);
                var price = item?["Prices"]?.AsArray().FirstOrDefault(p => (int?)p["PriceList"] == priceList)?["Price"] ?? item?["SalesPrice"];
                return new RealTimeItemPrice { ItemCode = (string)x["ItemCode"], Price = (decimal?)price };
            }).ToList();
        }

        public JsonArray DeliveryDates(JsonNode request) => new JsonArray(request["ItemCodes"].AsArray()
            .Select(code => Item((string)code))
            .Where(item => item?["NextDelivery"] != null)
            .Select(item => (JsonNode)new JsonObject
            {
                ["ItemCode"] = item["ItemCode"]?.DeepClone(),
                ["DeliveryDates"] = new JsonArray(new JsonObject
                {
                    ["Key"] = DateTime.Parse((string)item["NextDelivery"], CultureInfo.InvariantCulture).ToString("yyyy-MM-dd"),
                    ["Value"] = ((decimal?)item["LastAvailableStock"] ?? 0).ToString(CultureInfo.InvariantCulture)
                })
            }).ToArray());

        private IEnumerable<(JsonNode Order, JsonNode Line)> OrderLines(string customerCode) =>
            Orders.Where(o => (string)o["OrderedBy"]?["Code"] == customerCode).SelectMany(o => o["OrderLines"].AsArray().Select(l => (o, l)));

        /// <summary>What this customer ordered of the item, as its free field.</summary>
        public FreeFields FreeFieldsForCustomer(string itemCode, string customerCode)
        {
            var quantity = OrderLines(customerCode).Where(x => (string)x.Line["Item"]?["ItemCode"] == itemCode).Sum(x => (decimal)x.Line["Quantity"]);
            return new FreeFields
            {
                DefaultCaption = (string)Customer(x => (string)x["Code"] == customerCode)?["Name"],
                Fields = new List<FreeField> { new FreeField { Name = "Ordered", Value = quantity.ToString(CultureInfo.InvariantCulture) } }
            };
        }

        /// <summary>The items this customer ordered most, at most 100.</summary>
        public List<string> Top100(string customerCode) => OrderLines(customerCode)
            .GroupBy(x => (string)x.Line["Item"]?["ItemCode"])
            .OrderByDescending(g => g.Sum(x => (decimal)x.Line["Quantity"]))
            .Take(100).Select(g => g.Key).ToList();

        /// <summary>The location of the customer whose visit address this is.</summary>
        public LocationResponse Location(JsonNode request)
        {
            var customer = Customer(x => x["Addresses"]?.AsArray().Any(a =>
                string.Equals((string)a["AddressLine1"], (string)request["AddressLine"], StringComparison.OrdinalIgnoreCase) &&
                string.Equals((string)a["City"], (string)request["City"], StringComparison.OrdinalIgnoreCase)) == true && x["Latitude"] != null);
            return customer == null
                ? new LocationResponse { ErrorMessage = "Address not found" }
                : new LocationResponse { Location = new Ixrono.MvvmcrossEx.Models.GeoLocation((double)customer["Latitude"], (double)customer["Longitude"]) };
        }

        public IResult Attachment(JsonNode request)
        {
            var file = Path.Combine(_folder, "attachments", Path.GetFileName((string)request["Parameters"]?.AsObject().FirstOrDefault().Value ?? "-"));
            return File.Exists(file) ? Results.Bytes(File.ReadAllBytes(file)) : Results.NotFound(new { Message = "ERROR: no such attachment" });
        }

        public SendOrderResponse SendOrder(JsonNode request)
        {
            lock (Orders)
            {
                var order = request["Order"];
                var number = $"SO-{1001 + Orders.Count}";
                order["OrderNumber"] = number;
                Orders.Add(order);
                return new SendOrderResponse { OrderNumber = number };
            }
        }

        /// <summary>Gives a new customer a code and adds it to the customers the app synchronises; an edited one keeps its code and replaces the old.</summary>
        public NewCustomerResponse NewCustomer(JsonNode request)
        {
            var customers = List("Customers");
            lock (customers)
            {
                var customer = request["Customer"].DeepClone();
                var code = (string)customer["Code"];
                if (customers.RemoveAll(x => code != null && (string)x["Code"] == code) == 0)
                {
                    code = $"N{customers.Count(x => ((string)x["Code"]).StartsWith("N")) + 1:0000}";
                }

                customer["Code"] = code;
                customer["UniqueId"] = code;
                customer["SysModified"] = DateTime.Now.ToString("s");
                customers.Add(customer);
                return new NewCustomerResponse { CustomerCode = code };
            }
        }

        public CustomerNoteResponse CustomerNote(JsonNode request)
        {
            lock (Received)
            {
                Keep("CustomerNote", request["CustomerNote"]);
                return new CustomerNoteResponse { Id = Received["CustomerNote"].Count };
            }
        }

        /// <summary>Reads the text of a picture (a business card) with Debian's tesseract; each line becomes a field typed by what it looks like.</summary>
        public object Ocr(JsonNode request)
        {
            var picture = Path.GetTempFileName();
            File.WriteAllBytes(picture, Convert.FromBase64String((string)request["File"] ?? string.Empty));
            try
            {
                using var tesseract = Process.Start(new ProcessStartInfo("tesseract", $"{picture} stdout") { RedirectStandardOutput = true, RedirectStandardError = true });
                var lines = tesseract.StandardOutput.ReadToEnd().Split('\n').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
                tesseract.WaitForExit();
                var named = false;
                return new
                {
                    Fields = lines.SelectMany(line =>
                    {
                        var type = OcrType(line);
                        if (type == null && !named && Regex.IsMatch(line, @"^(\p{Lu}[\p{L}'-]*|\p{Ll}+)( (\p{Lu}[\p{L}'-]*|\p{Ll}+)){1,3}$"))
                        {
                            (type, named) = ("ContactName", true);
                        }

                        // A postal code line ends with its city, which has no type of its own.
                        var postalCode = Regex.Match(line, @"^(\d{4}\s?[A-Z]{2}|\d{4,5})\s+(.+)$");
                        return type == "PostalCode" && postalCode.Success
                            ? new[] { new { BestMatchingType = type, TextValue = postalCode.Groups[1].Value }, new { BestMatchingType = string.Empty, TextValue = postalCode.Groups[2].Value } }
                            : new[] { new { BestMatchingType = type ?? string.Empty, TextValue = type is "Phone" or "PhoneMobile" or "EmailContactPerson" or "Website" ? Regex.Replace(line, @"^[\p{L}. ]+:\s*", string.Empty) : line } };
                    }).ToList()
                };
            }
            finally
            {
                File.Delete(picture);
            }
        }

        private static string OcrType(string line) => line switch
        {
            _ when line.Contains('@') => "EmailContactPerson",
            _ when Regex.IsMatch(line, @"(?i)^(www\.|https?://)|^[\w.-]+\.(com|nl|be|de|org|net|eu)(/\S*)?$") => "Website",
            _ when Regex.IsMatch(line, @"(?i)^(p\.?\s?o\.?\s?box|postbus)\b") => "PoBox",
            _ when Regex.IsMatch(line, @"(?i)^(mob(ile)?|cell|gsm)\b.*\d{6}|^(\+31\s?6|06)[\s-]?\d") => "PhoneMobile",
            _ when Regex.IsMatch(line, @"^[\p{L}. ]*:?\s*\+?[\d\s()./-]{8,}$") => "Phone",
            _ when Regex.IsMatch(line, @"^\d{4}\s?[A-Z]{2}\b|^\d{4,5}\s+\p{Lu}") => "PostalCode",
            _ when Regex.IsMatch(line, @"^\p{L}[\p{L}. '-]+\s\d+\s?[a-zA-Z]?$") => "Address",
            _ when Regex.IsMatch(line, @"(?i)^(the )?(netherlands|nederland|belgium|belgi[eë]|germany|deutschland|france|united kingdom)$") => "Country",
            _ when Regex.IsMatch(line, @"(?i)\b(b\.?v\.?|n\.?v\.?|ltd|gmbh|inc|llc|company|store|shop)(\W|$)") => "CompanyName",
            _ when Regex.IsMatch(line, @"(?i)\b(manager|director|sales|ceo|owner|buyer|representative|account)\b") => "ContactTitle",
            _ => null,
        };

        /// <summary>A card number of 12 to 19 digits is accepted and kept masked to its last four.</summary>
        public CreditCardResponse CreditCard(JsonNode request)
        {
            var card = request["CreditCard"];
            var number = new string(((string)card?["Number"] ?? string.Empty).Where(char.IsDigit).ToArray());
            if (number.Length < 12 || number.Length > 19)
            {
                return new CreditCardResponse { ErrorMessage = new ErrorMessage { Message = "Card refused", BackofficeMessage = "Invalid card number" } };
            }

            Keep("CreditCard", card);
            return new CreditCardResponse { CreditCard = new CreditCardLite { Number = number.Substring(number.Length - 4), Validity = $"{(int)card["ValidityMonth"]:00}/{(int)card["ValidityYear"]:00}" } };
        }

        public JsonArray Kept(string kind)
        {
            lock (Received)
            {
                return new JsonArray(Received.GetValueOrDefault(kind, new List<JsonNode>()).Select(x => x.DeepClone()).ToArray());
            }
        }

        public IResult Keep(string kind, JsonNode body)
        {
            lock (Received)
            {
                if (!Received.TryGetValue(kind, out var list))
                {
                    Received[kind] = list = new List<JsonNode>();
                }

                list.Add(body);
            }

            return Results.Ok();
        }
    }
}
