// Stand-in for the app's back-end server: the routes of the REST contract (Ixrono.MvvmcrossEx.Core.Services.RestService)
// under /{administration}/, answered from the JSON data in data/ and from what the app sends, plus the App4SalesHub push channel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Ixrono.App4Sales.Client.Models.Responses;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Server;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSignalR();
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();
var data = new Data(System.IO.Path.Combine(AppContext.BaseDirectory, "data"));

// Every route but the hub, the command endpoint and the licence check needs a user of the administration, as HTTP Basic credentials.
app.Use(async (context, next) =>
{
    var segments = context.Request.Path.Value.Trim('/').Split('/');
    if (segments.Length < 2 || segments[1] == "App4SalesHub" || segments[1] == "Rpc" || segments[1] == "LicenseCheck" || data.IsUser(segments[0], context.Request.Headers.Authorization))
    {
        await next();
        return;
    }

    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
    await context.Response.WriteAsJsonAsync(new { Message = "ERROR: Invalid username or password" });
});

var api = app.MapGroup("/{administration}");
IResult Json(JsonNode node) => Results.Content(node?.ToJsonString() ?? "null", "application/json");
async Task<JsonNode> Body(HttpRequest request) => await JsonNode.ParseAsync(request.Body);

api.MapGet("/Authenticate", () => true);
// A registration is kept for the back office, readable at Received/Register.
api.MapGet("/Register", (HttpRequest request) =>
{
    data.Keep("Register", new JsonObject(request.Query.Select(q => KeyValuePair.Create(q.Key, (JsonNode)q.Value.ToString()))));
    return true;
});
// The licence server of this stand-in always refuses, whatever the credentials: the app's licence check stays in force.
api.MapPost("/LicenseCheck", () => new LicenseCheckResponse { Expired = true });

api.MapGet("/UserProfile", () => data.UserProfile());
foreach (var list in new[] { "OrderTypes", "CustomerNoteTypes", "ShippingCosts", "NewCustomerDefinition", "Translations" })
{
    api.MapGet("/" + list, () => Json(data.List(list)));
}

api.MapGet("/Editions", (string administration) => Json(data.WithPictureHashes("Editions", "editions", administration)));
api.MapGet("/MoodPictures", (string administration) => Json(data.WithPictureHashes("MoodPictures", "moodpictures", administration)));

api.MapGet("/ItemsActive", () => data.List("Items").Select(x => (string)x["ItemCode"]).ToList());
api.MapGet("/ItemPictures", () => Json(data.Pictures("items")));
api.MapGet("/DownloadItemPicture/{hash}", (string hash) => data.Picture("items", hash));
api.MapGet("/DownloadEditionPicture/{hash}", (string hash) => data.Picture("editions", hash));
api.MapGet("/DownloadMoodPicture/{hash}", (string hash) => data.Picture("moodpictures", hash));

// Paged lists: {route}/Count gives the number of rows changed since lastUpdated, {route}?skip=n the next page of them.
foreach (var list in new[] { "Items", "ItemsBasic", "FreeFields", "PriceLists", "Matrix", "ItemClasses", "Customers", "PaymentConditions", "Dashboards" })
{
    api.MapGet($"/{list}/Count", (string lastUpdated) => new ResponseCount { Count = data.Changed(list, lastUpdated).Count() });
    api.MapGet("/" + list, (int? skip, string lastUpdated) => Json(new JsonArray(data.Changed(list, lastUpdated).Skip(skip ?? 0).Take(Data.PageSize).Select(x => x.DeepClone()).ToArray())));
}

api.MapPost("/GetStockForItems", async (HttpRequest request) => Json(data.Stock(await Body(request))));
api.MapPost("/GetPriceForItems", async (HttpRequest request) => data.Prices(await Body(request)));
api.MapPost("/GetDeliveryDates", async (HttpRequest request) => Json(data.DeliveryDates(await Body(request))));
api.MapGet("/FreeFieldsForCustomer", (string itemCode, string customerCode) => data.FreeFieldsForCustomer(itemCode, customerCode));
api.MapGet("/GetTop100", (string customerCode) => data.Top100(customerCode));
api.MapPost("/GetAddressLocation", async (HttpRequest request) => data.Location(await Body(request)));
api.MapGet("/ItemAttachments", (string itemcode) => Json(new JsonArray(data.List("ItemAttachments").Where(x => string.Equals((string)x["ItemCode"], itemcode, StringComparison.OrdinalIgnoreCase)).Select(x => x.DeepClone()).ToArray())));
api.MapPost("/ItemAttachment", async (HttpRequest request) => data.Attachment(await Body(request)));
api.MapPost("/Command", async (HttpRequest request) => data.Commands.Execute(await Body(request)));
api.MapPost("/SendOrder", async (HttpRequest request) => data.SendOrder(await Body(request)));
api.MapPost("/NewCustomer", async (HttpRequest request) => data.NewCustomer(await Body(request)));
api.MapPost("/CustomerNote", async (HttpRequest request) => data.CustomerNote(await Body(request)));
api.MapPost("/SendCreditCard", async (HttpRequest request) => data.CreditCard(await Body(request)));
api.MapPost("/OcrAnalyze", async (HttpRequest request) => data.Ocr(await Body(request)));
api.MapPost("/LogFiles", async (HttpRequest request) => data.Keep("LogFiles", await Body(request)));
api.MapPost("/UploadFiles", async (HttpRequest request) => data.Keep("UploadFiles", await Body(request)));
// What the app was sent to post (LogFiles, UploadFiles, CustomerNote, CreditCard...), for a person to read.
api.MapGet("/Received/{kind}", (string kind) => Json(data.Kept(kind)));

api.MapHub<App4SalesHub>("/App4SalesHub");
// Sends one command (FullSync, ReadLogFiles, ReadOrders, Unlock...) to the devices of a user; the body is an optional JSON array of its parameters.
api.MapPost("/Rpc/{username}/{command}", async (string administration, string username, string command, HttpRequest request, IHubContext<App4SalesHub> hub) =>
{
    var group = App4SalesHub.Group(administration, username);
    if (!App4SalesHub.Connected.TryGetValue(group, out var devices) || devices == 0)
    {
        return Results.NotFound(new { Message = $"ERROR: no device of {username} is connected" });
    }

    var parameters = request.ContentLength > 0 ? await JsonSerializer.DeserializeAsync<object[]>(request.Body) : Array.Empty<object>();
    await hub.Clients.Group(group).SendAsync("ExecuteCommand", command, parameters);
    return Results.Ok();
});

app.Run();

namespace Server
{
    /// <summary>The push channel: a device joins the group of its administration and user.</summary>
    public class App4SalesHub : Hub
    {
        /// <summary>The number of devices connected in each group.</summary>
        public static System.Collections.Concurrent.ConcurrentDictionary<string, int> Connected { get; } = new System.Collections.Concurrent.ConcurrentDictionary<string, int>();

        public static string Group(string administration, string username) => $"{administration}/{username}".ToLowerInvariant();

        private string GroupOfConnection()
        {
            var http = Context.GetHttpContext();
            return Group((string)http.Request.RouteValues["administration"], http.Request.Query["username"]);
        }

        public override async Task OnConnectedAsync()
        {
            await Groups.AddToGroupAsync(Context.ConnectionId, GroupOfConnection());
            Connected.AddOrUpdate(GroupOfConnection(), 1, (group, count) => count + 1);
            await base.OnConnectedAsync();
        }

        public override Task OnDisconnectedAsync(Exception exception)
        {
            Connected.AddOrUpdate(GroupOfConnection(), 0, (group, count) => count - 1);
            return base.OnDisconnectedAsync(exception);
        }
    }
}
