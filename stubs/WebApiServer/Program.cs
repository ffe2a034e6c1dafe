// Stands in for the app's back end web API: serves every call 005_EvlaTecCoreDALWeb makes (api/Authentication,
// api/Chat, api/TrackAndTrace, api/DMS, api/InputMessage, api/Diagnostic) from the in-memory Store, plus
// /stub/state, /stub/log and /stub/chat for tests. Binds only to the address given:
//   dotnet stubs/WebApiServer/bin/Debug/net10.0/WebApiServer.dll --urls http://127.0.0.1:5080 [--seed file]
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

if (!args.Any(a => a.StartsWith("--urls")))
{
    Console.Error.WriteLine("usage: WebApiServer --urls http://127.0.0.1:5080 [--seed seed.json]");
    return 2;
}
var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var store = new Store(File.ReadAllText(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json")));
var app = builder.Build();
app.Use(async (ctx, next) =>
{
    await next();
    store.Log($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} {ctx.Response.StatusCode}");
});

// Query values arrive unencoded ('+' in phone numbers and Base64), so they are read raw: '+' stays '+'.
string Q(HttpContext c, string name)
{
    foreach (string part in (c.Request.QueryString.Value ?? "").TrimStart('?').Split('&'))
    {
        int i = part.IndexOf('=');
        if (i > 0 && part.Substring(0, i).Equals(name, StringComparison.OrdinalIgnoreCase))
            return Uri.UnescapeDataString(part.Substring(i + 1));
    }
    return null;
}
int? QInt(HttpContext c, string name) => int.TryParse(Q(c, name), out int v) ? v : null;
double QDouble(HttpContext c, string name) => double.Parse(Q(c, name).Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
IResult Json(JsonNode node) => node == null ? Results.NotFound() : Results.Content(node.ToJsonString(Store.Json), "application/json; charset=utf-8");
IResult Done(bool ok) => ok ? Results.Ok() : Results.BadRequest();

// "Authorization: Token Base64(userId:token)"; a wrong, unknown or expired token gives 401.
string UserOf(HttpContext c)
{
    string header = c.Request.Headers.Authorization.ToString();
    if (!header.StartsWith("Token ", StringComparison.OrdinalIgnoreCase))
        return null;
    try
    {
        string pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
        int i = pair.LastIndexOf(':');
        return i < 0 ? null : store.UserOfToken(pair.Substring(0, i), pair.Substring(i + 1));
    }
    catch (FormatException)
    {
        return null;
    }
}
IResult Auth(HttpContext c, Func<string, IResult> handler)
{
    lock (store)
    {
        string user = UserOf(c);
        return user == null ? Results.StatusCode(401) : handler(user);
    }
}
async Task<IResult> AuthBody(HttpContext c, Func<string, JsonNode, IResult> handler)
{
    string text = await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync();
    JsonNode body;
    try { body = text.Trim().Length == 0 ? null : JsonNode.Parse(text, new JsonNodeOptions { PropertyNameCaseInsensitive = true }); }
    catch (System.Text.Json.JsonException) { return Results.BadRequest(); }
    return Auth(c, user => handler(user, body));
}
// A plain HttpContext => Task lambda would bind as a RequestDelegate and drop the result, hence the typed Func.
void MapBody(string path, Func<string, JsonNode, IResult> handler) => app.MapPost(path, (Func<HttpContext, Task<IResult>>)(c => AuthBody(c, handler)));

app.MapGet("/api/Authentication/Validate", (HttpContext c) =>
{
    lock (store) return store.FindUser(Q(c, "UserId")) == null ? Results.StatusCode(401) : Json(JsonValue.Create("User id is valid."));
});

app.MapGet("/api/Authentication/Login", (HttpContext c) =>
{
    string pair;
    try { pair = Encoding.UTF8.GetString(Convert.FromBase64String((Q(c, "AuthenticationId") ?? "").Replace(' ', '+'))); }
    catch (FormatException) { return Results.BadRequest(); }
    int i = pair.LastIndexOf(':');
    if (i < 0 || !long.TryParse(pair.Substring(i + 1), out _))
        return Results.BadRequest();
    lock (store)
    {
        JsonObject user = store.FindUser(pair.Substring(0, i));
        if (user == null)
            return Results.StatusCode(401);
        var (token, expiry) = store.Login(user);
        c.Response.Headers["Token"] = token;
        c.Response.Headers["TokenExpiry"] = expiry.ToString("yyyy-MM-ddTHH:mm:ssZ");
        c.Response.Headers["UserName"] = Store.S(user["UserName"]);
        return Json(store.Settings());
    }
});

app.MapPost("/api/Authentication/UpdateMessagingKey", (HttpContext c) => Auth(c, u =>
{
    store.UpdateMessagingKey(u, Q(c, "MessagingKey"), Q(c, "OS"));
    return Done(true);
}));

app.MapGet("/api/Chat/GetChatOverview", (HttpContext c) => Auth(c, u => Json(store.ChatOverview(u))));
app.MapGet("/api/Chat/GetChatMessages", (HttpContext c) => Auth(c, u =>
    Json(store.ChatMessages(u, Q(c, "SenderId"), "true".Equals(Q(c, "OnlyUnread"), StringComparison.OrdinalIgnoreCase)))));
MapBody("/api/Chat/SendMessage", (u, b) =>
    b is JsonObject o ? Results.Content(store.SendMessage(u, o).ToString(), "application/json; charset=utf-8") : Results.BadRequest());
MapBody("/api/Chat/SendMarkRead", (u, b) => Done(store.MarkRead(u, b?["ChatMessageIds"] as JsonArray)));

app.MapGet("/api/TrackAndTrace/GetStatusOverview", (HttpContext c) => Auth(c, u =>
    Q(c, "Latitude") != null ? Json(store.NearbyOverview(u, QDouble(c, "Latitude"), QDouble(c, "Longitude")))
                             : Json(store.StatusOverview(u, QInt(c, "TourNo"), QInt(c, "TourId")))));
app.MapGet("/api/TrackAndTrace/GetPendingStatusOverview", (HttpContext c) => Auth(c, u => Json(store.PendingStatusOverview(u))));
app.MapGet("/api/TrackAndTrace/GetStopOverview", (HttpContext c) => Auth(c, u => Json(store.StopOverview(u, QInt(c, "TourNo")))));
app.MapGet("/api/TrackAndTrace/GetPendingStopsOverview", (HttpContext c) => Auth(c, u => Json(store.PendingStopsOverview(u))));
app.MapGet("/api/TrackAndTrace/GetShipmentHistory", (HttpContext c) => Auth(c, u => Json(store.History(u))));
app.MapGet("/api/TrackAndTrace/GetShipmentDetail", (HttpContext c) => Auth(c, u => Json(store.Detail(u, QInt(c, "ShipmentId")))));
app.MapGet("/api/TrackAndTrace/GetShipmentWorkflowById", (HttpContext c) => Auth(c, u => Json(store.WorkflowOf(u, QInt(c, "ShipmentId")))));
MapBody("/api/TrackAndTrace/SaveOrderStatus", (u, b) => Done(store.SaveOrderStatus(u, b as JsonObject)));
MapBody("/api/TrackAndTrace/SaveTruckAndTrailer", (u, b) => Done(store.SaveTruckAndTrailer(u, b as JsonObject)));
MapBody("/api/DMS/UploadStatusDocuments", (u, b) => Done(store.UploadStatusDocuments(u, b as JsonObject)));
MapBody("/api/InputMessage/SaveInputMessage", (u, b) => Done(store.SaveInputMessage(u, b as JsonObject)));
MapBody("/api/Diagnostic/AddEventLogItems", (u, b) =>
{
    store.AddEventLogItems(u, b as JsonArray);
    return Done(b == null || b is JsonArray);
});

// Inspection for tests and notes, and a dispatcher writing to a driver: {"User":phone,"PartnerId":id,"MessageText":text}.
app.MapGet("/stub/state", () => { lock (store) return Json(store.State()); });
app.MapGet("/stub/log", () => Results.Text(store.LogText()));
app.MapPost("/stub/chat", (Func<HttpContext, Task<IResult>>)(async c =>
{
    JsonNode b = JsonNode.Parse(await new StreamReader(c.Request.Body).ReadToEndAsync());
    lock (store)
    {
        string user = Store.S(store.FindUser(Store.S(b["User"]))?["Phone"]);
        string partner = Store.S(b["PartnerId"]);
        return user == null || !store.IsPartner(partner) ? Results.BadRequest() : Json(JsonValue.Create(store.AddMessage(user, partner, partner, Store.S(b["MessageText"]))));
    }
}));

Console.WriteLine($"WebApiServer listening on {builder.Configuration["urls"]}");
app.Run();
return 0;
