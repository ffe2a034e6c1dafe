// Stands in for the back end's data: users and tokens, tours with stations and shipments (details, workflow,
// statuses), chat partners and messages, loaded from seed.json, plus everything the app posts, kept in memory.
// A token is its expiry and an HMAC of user and expiry under a key derived from the seed, so a restart keeps it valid.
// Every reply is built from what is held here; the JSON shapes are the ones 005_EvlaTecCoreDALWeb reads.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

public class Store
{
    public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    static readonly string[][] OverviewFields =
    {
        new[] { "AufNr", "OrderNo" }, new[] { "AufIntNr", "OrderId" }, new[] { "BelNr", "LoadingAddressId" }, new[] { "EntNr", "DeliveryAddressId" },
        new[] { "EntVonDat", "DeliveryDate" }, new[] { "EntVonZeit", "DeliveryTime" }, new[] { "EntBisZeit", "DeliveryTimeTill" },
        new[] { "BelVonDat", "LoadingDate" }, new[] { "BelVonZeit", "LoadingTime" }, new[] { "BelBisZeit", "LoadingTimeTill" },
        new[] { "LiefNr", "DeliveryNo" }, new[] { "RefNr", "ReferenceNo" },
        new[] { "BelName1", "LoadingAddressName1" }, new[] { "BelLKZ", "LoadingAddressCountryCode" }, new[] { "BelPLZ", "LoadingAddressZip" }, new[] { "BelOrt", "LoadingAddressCity" },
        new[] { "EntName1", "DeliveryAddressName1" }, new[] { "EntLKZ", "DeliveryAddressCountryCode" }, new[] { "EntPLZ", "DeliveryAddressZip" }, new[] { "EntOrt", "DeliveryAddressCity" }
    };

    readonly JsonObject seed;
    readonly byte[] key;
    readonly Dictionary<string, string> lastPartner = new Dictionary<string, string>();
    readonly JsonObject received = new JsonObject
    {
        ["Statuses"] = new JsonArray(), ["Documents"] = new JsonArray(), ["Positions"] = new JsonArray(),
        ["TruckAndTrailers"] = new JsonArray(), ["Events"] = new JsonArray(), ["MessagingKeys"] = new JsonArray()
    };
    readonly List<string> log = new List<string>();
    int nextMessageId;

    public Store(string seedJson)
    {
        seed = JsonNode.Parse(seedJson).AsObject();
        key = SHA256.HashData(Encoding.UTF8.GetBytes(seedJson));
        nextMessageId = Messages.Select(m => I(m["Id"]) ?? 0).DefaultIfEmpty().Max() + 1;
    }

    IEnumerable<JsonObject> Items(string name) => seed[name].AsArray().Select(n => n.AsObject());
    IEnumerable<JsonObject> Messages => Items("ChatMessages");

    public static int? I(JsonNode n) => n is JsonValue v ? (v.TryGetValue<int>(out int i) ? i : v.TryGetValue<string>(out string s) && int.TryParse(s, out i) ? i : (int?)null) : null;
    public static string S(JsonNode n) => n is JsonValue v ? (v.TryGetValue<string>(out string s) ? s : v.ToJsonString()) : null;
    static string Now() => DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    // The client reads chat texts through WebStringJsonConverter, which URL-decodes them.
    static string Web(string text) => text == null ? null : WebUtility.UrlEncode(text);
    static string Digits(string phone)
    {
        string d = new string((phone ?? "").Where(char.IsDigit).ToArray());
        return d.StartsWith("00") ? d.Substring(2) : d;
    }

    public void Log(string line)
    {
        lock (log) { log.Add(line); }
        Console.WriteLine(line);
    }

    public string LogText() { lock (log) { return string.Join("\n", log) + "\n"; } }

    // ---- users and tokens ----

    public JsonObject FindUser(string userId) => Items("Users").FirstOrDefault(u => Digits(userId) != "" && Digits(S(u["Phone"])) == Digits(userId));

    public (string Token, DateTime Expiry) Login(JsonObject user)
    {
        long until = DateTimeOffset.UtcNow.AddMinutes(I(seed["TokenLifetimeMinutes"]) ?? 720).ToUnixTimeSeconds();
        string token = until + "." + Sign(S(user["Phone"]), until);
        return (token, DateTimeOffset.FromUnixTimeSeconds(until).UtcDateTime);
    }

    public string UserOfToken(string userId, string token)
    {
        string user = S(FindUser(userId)?["Phone"]);
        string[] parts = token.Split('.');
        return user != null && parts.Length == 2 && long.TryParse(parts[0], out long until) && until > DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            && parts[1] == Sign(user, until) ? user : null;
    }

    string Sign(string user, long until) => Convert.ToHexString(HMACSHA256.HashData(key, Encoding.UTF8.GetBytes(user + "|" + until)));

    /// <summary>The settings body of a login: the seed settings with every XAML template Base64-encoded as the client decodes it.</summary>
    public JsonNode Settings()
    {
        JsonObject settings = seed["Settings"].DeepClone().AsObject();
        foreach (string name in new[] { "ShipmentDetailsTemplate", "StatusTemplate" })
            settings[name] = Base64(S(settings[name]));
        foreach (string name in new[] { "StatusExTemplates", "PartialTemplates" })
            foreach (string key in settings[name].AsObject().Select(p => p.Key).ToList())
                settings[name][key] = Base64(S(settings[name][key]));
        return settings;
    }

    static string Base64(string xaml) => xaml == null ? null : Convert.ToBase64String(Encoding.UTF8.GetBytes(xaml));

    // ---- tours, stations, shipments ----

    IEnumerable<JsonObject> Tours(string user, string state) =>
        Items("Tours").Where(t => (S(t["User"]) == null || S(t["User"]) == user) && (state == null || S(t["State"]) == state));

    IEnumerable<(JsonObject Tour, JsonObject Shipment)> Shipments(string user, string state) =>
        Tours(user, state).SelectMany(t => t["Shipments"].AsArray().Select(s => (t, s.AsObject())));

    JsonObject Workflow(JsonObject shipment) => Items("Workflows").FirstOrDefault(w => I(w["WorkflowId"]) == I(shipment["WorkflowId"]));

    /// <summary>The OrderStatusType of the workflow status setting that holds this status id (main or sub-status).</summary>
    static int? StatusType(JsonObject workflow, int statusId)
    {
        foreach (JsonNode setting in workflow?["StatusSettings"]?.AsArray() ?? new JsonArray())
            if (HoldsStatus(setting["OrderStatusTexts"], statusId))
                return I(setting["OrderStatusType"]);
        return null;
    }

    static bool HoldsStatus(JsonNode texts, int statusId) =>
        texts is JsonArray list && list.Any(t => I(t["OrderStatusTextId"]) == statusId || HoldsStatus(t["AdditionalOrderStatusTexts"], statusId));

    bool HasStatus(JsonObject shipment, string kind)
    {
        int? type = I(seed["OrderStatusTypes"][kind]);
        return shipment["StatusIds"].AsArray().Any(id => StatusType(Workflow(shipment), I(id) ?? 0) == type);
    }

    JsonObject Overview(JsonObject tour, JsonObject shipment)
    {
        var o = new JsonObject { ["TourIntNr"] = I(tour["TourId"]), ["TourNr"] = I(tour["TourNo"]) };
        foreach (string[] f in OverviewFields)
            o[f[0]] = shipment[f[1]]?.DeepClone();
        o["LKWPolKz"] = S(tour["TruckLicensePlate"]);
        o["AnhPolKz"] = S(tour["TrailerLicensePlate"]);
        o["HasPickupStatus"] = HasStatus(shipment, "Pickup");
        o["HasDeliveryStatus"] = HasStatus(shipment, "Delivery");
        foreach (var extra in shipment["Overview"]?.AsObject() ?? new JsonObject())
            o[extra.Key] = extra.Value?.DeepClone();
        return o;
    }

    JsonArray Overviews(JsonObject tour) => new JsonArray(tour["Shipments"].AsArray().Select(s => (JsonNode)Overview(tour, s.AsObject())).ToArray());

    JsonObject Container(JsonObject tour)
    {
        var stations = new JsonArray();
        foreach (JsonNode s in tour["Stations"].AsArray())
        {
            JsonObject station = s.DeepClone().AsObject();
            station["TourNo"] = I(tour["TourNo"]);
            station["TourId"] = I(tour["TourId"]);
            stations.Add(station);
        }
        return new JsonObject { ["TourId"] = I(tour["TourId"]), ["TourNo"] = I(tour["TourNo"]), ["SearchText"] = S(tour["SearchText"]), ["Stations"] = stations, ["Shipments"] = Overviews(tour) };
    }

    JsonObject TourByNo(string user, int? tourNo, int? tourId) =>
        Tours(user, null).FirstOrDefault(t => tourNo != null ? I(t["TourNo"]) == tourNo : tourId != null && I(t["TourId"]) == tourId);

    public JsonNode StatusOverview(string user, int? tourNo, int? tourId)
    {
        JsonObject tour = TourByNo(user, tourNo, tourId);
        return tour == null ? new JsonArray() : Overviews(tour);
    }

    /// <summary>Shipments of the active tours whose loading or delivery place lies within 30 km.</summary>
    public JsonNode NearbyOverview(string user, double lat, double lon)
    {
        bool near(JsonNode c) => c != null && Km(lat, lon, (double)c["Latitude"], (double)c["Longitude"]) <= 30;
        return new JsonArray(Shipments(user, "Active").Where(p => near(p.Shipment["LoadingAddressCoordinate"]) || near(p.Shipment["DeliveryAddressCoordinate"]))
            .Select(p => (JsonNode)Overview(p.Tour, p.Shipment)).ToArray());
    }

    static double Km(double lat1, double lon1, double lat2, double lon2)
    {
        double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLon = (lon2 - lon1) * r;
        double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
        return 6371 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
    }

    public JsonNode PendingStatusOverview(string user) => new JsonArray(Tours(user, "Pending").Select(t => (JsonNode)Overviews(t)).ToArray());

    public JsonNode StopOverview(string user, int? tourNo)
    {
        JsonObject tour = TourByNo(user, tourNo, null);
        return tour == null ? new JsonObject { ["TourNo"] = tourNo, ["Stations"] = new JsonArray(), ["Shipments"] = new JsonArray() } : Container(tour);
    }

    public JsonNode PendingStopsOverview(string user) => new JsonArray(Tours(user, "Pending").Select(t => (JsonNode)Container(t)).ToArray());

    /// <summary>Shipments of the history tours, with their workflows keyed by the order id the client looks up.</summary>
    public JsonNode History(string user)
    {
        var shipments = new JsonArray();
        var workflows = new JsonObject();
        foreach (var (tour, shipment) in Shipments(user, "History"))
        {
            shipments.Add(Overview(tour, shipment));
            workflows[S(shipment["OrderId"])] = Workflow(shipment)?.DeepClone();
        }
        return new JsonObject { ["Shipments"] = shipments, ["Workflows"] = workflows };
    }

    (JsonObject Tour, JsonObject Shipment) FindShipment(string user, int? orderId) => Shipments(user, null).FirstOrDefault(p => orderId != null && I(p.Shipment["OrderId"]) == orderId);

    public JsonNode Detail(string user, int? orderId)
    {
        var (tour, shipment) = FindShipment(user, orderId);
        if (shipment == null)
            return null;
        JsonObject detail = shipment.DeepClone().AsObject();
        foreach (string serverOnly in new[] { "WorkflowId", "StatusIds", "Overview" })
            detail.Remove(serverOnly);
        detail["TourNo"] = I(tour["TourNo"]);
        return detail;
    }

    public JsonNode WorkflowOf(string user, int? orderId)
    {
        var (_, shipment) = FindShipment(user, orderId);
        return shipment == null ? null : Workflow(shipment)?.DeepClone();
    }

    // ---- what the app posts ----

    JsonObject Keep(string list, string user, JsonObject body)
    {
        JsonObject item = body?.DeepClone().AsObject() ?? new JsonObject();
        item["User"] = user;
        item["ReceivedAt"] = Now();
        received[list].AsArray().Add(item);
        return item;
    }

    /// <summary>Records the status on the shipment (pickup/delivery flags follow from it) and merges its extra order fields.</summary>
    public bool SaveOrderStatus(string user, JsonObject body)
    {
        var (_, shipment) = FindShipment(user, I(body?["OrderId"]));
        int? statusId = I(body?["OrderStatusId"]);
        if (shipment == null || statusId == null)
            return false;
        shipment["StatusIds"].AsArray().Add(statusId.Value);
        if (body["ExtOrderFields"] is JsonObject fields)
            foreach (var field in fields)
                (shipment["ExtOrderFields"] ??= new JsonObject())[field.Key] = field.Value?.DeepClone();
        Keep("Statuses", user, body);
        return true;
    }

    public bool UploadStatusDocuments(string user, JsonObject body)
    {
        if (FindShipment(user, I(body?["OrderId"])).Shipment == null)
            return false;
        Keep("Documents", user, body);
        return true;
    }

    public bool SaveInputMessage(string user, JsonObject body)
    {
        if (body == null)
            return false;
        Keep("Positions", user, body);
        return true;
    }

    public bool SaveTruckAndTrailer(string user, JsonObject body)
    {
        JsonObject tour = TourByNo(user, null, I(body?["TourId"]));
        if (tour == null)
            return false;
        tour["TruckLicensePlate"] = S(body["LorryLicensePlate"]);
        tour["TrailerLicensePlate"] = S(body["TrailerLicensePlate"]);
        Keep("TruckAndTrailers", user, body);
        return true;
    }

    public void AddEventLogItems(string user, JsonArray events)
    {
        foreach (JsonNode e in events ?? new JsonArray())
            Keep("Events", user, e as JsonObject);
    }

    public void UpdateMessagingKey(string user, string key, string os) => Keep("MessagingKeys", user, new JsonObject { ["MessagingKey"] = key, ["OS"] = os });

    // ---- chat ----

    IEnumerable<JsonObject> Conversation(string user, string partnerId) =>
        Messages.Where(m => S(m["User"]) == user && S(m["PartnerId"]) == partnerId).OrderBy(m => I(m["Id"]));

    static bool Incoming(JsonObject m) => S(m["SenderId"]) == S(m["PartnerId"]);

    public JsonNode ChatOverview(string user) => new JsonArray(Items("ChatPartners").Select(p =>
    {
        var messages = Conversation(user, S(p["SenderId"])).ToList();
        return (JsonNode)new JsonObject
        {
            ["SenderId"] = S(p["SenderId"]), ["SenderFirstName"] = Web(S(p["SenderFirstName"])), ["SenderLastName"] = Web(S(p["SenderLastName"])),
            ["LastChatMessageText"] = Web(S(messages.LastOrDefault()?["MessageText"])),
            ["UnreadChatMessages"] = messages.Any(m => Incoming(m) && !(bool)m["IsRead"])
        };
    }).ToArray());

    // Newest first: the conversation list shows the time of the first message it gets.
    public JsonNode ChatMessages(string user, string partnerId, bool onlyUnread) =>
        new JsonArray(Conversation(user, partnerId).Reverse().Where(m => !onlyUnread || (Incoming(m) && !(bool)m["IsRead"])).Select(m => (JsonNode)new JsonObject
        {
            ["WebSpedChatMessageId"] = I(m["Id"]), ["MessageText"] = Web(S(m["MessageText"])), ["SenderId"] = S(m["SenderId"]),
            ["CreatedOn"] = S(m["CreatedOn"]), ["IsRead"] = (bool)m["IsRead"]
        }).ToArray());

    /// <summary>Marks the user's incoming messages with these ids read; their partner becomes the one the user is talking to.</summary>
    public bool MarkRead(string user, JsonArray ids)
    {
        if (ids == null)
            return false;
        var wanted = ids.Select(id => I(id)).ToHashSet();
        foreach (JsonObject m in Messages.Where(m => S(m["User"]) == user && Incoming(m) && wanted.Contains(I(m["Id"]))))
        {
            m["IsRead"] = true;
            lastPartner[user] = S(m["PartnerId"]);
        }
        return true;
    }

    /// <summary>The client names no recipient: the message goes to the partner whose messages the user read last,
    /// else to the partner who wrote to the user last, else to the first partner.</summary>
    public int SendMessage(string user, JsonObject body)
    {
        string partner = lastPartner.GetValueOrDefault(user)
            ?? S(Messages.Where(m => S(m["User"]) == user && Incoming(m)).OrderBy(m => I(m["Id"])).LastOrDefault()?["PartnerId"])
            ?? S(Items("ChatPartners").First()["SenderId"]);
        return AddMessage(user, partner, S(body?["SenderId"]) ?? user, S(body?["MessageText"]));
    }

    public int AddMessage(string user, string partnerId, string senderId, string text)
    {
        int id = nextMessageId++;
        seed["ChatMessages"].AsArray().Add(new JsonObject
        {
            ["Id"] = id, ["User"] = user, ["PartnerId"] = partnerId, ["SenderId"] = senderId, ["MessageText"] = text, ["CreatedOn"] = Now(), ["IsRead"] = false
        });
        return id;
    }

    public bool IsPartner(string partnerId) => Items("ChatPartners").Any(p => S(p["SenderId"]) == partnerId);

    // ---- inspection ----

    /// <summary>What the server holds now: what arrived (document image data shortened to its length), tour and shipment state, chat.</summary>
    public JsonNode State()
    {
        JsonObject got = received.DeepClone().AsObject();
        foreach (JsonNode doc in got["Documents"].AsArray())
            foreach (JsonNode file in (doc["PhotoDocuments"] as JsonArray ?? new JsonArray()).Append(doc["SignatureDocument"]))
                if (file is JsonObject f && S(f["ImageData"]) is string data)
                    f["ImageData"] = $"<{data.Length} base64 chars>";
        var tours = new JsonArray(Items("Tours").Select(t => (JsonNode)new JsonObject
        {
            ["TourNo"] = I(t["TourNo"]), ["TourId"] = I(t["TourId"]), ["State"] = S(t["State"]), ["User"] = S(t["User"]),
            ["TruckLicensePlate"] = S(t["TruckLicensePlate"]), ["TrailerLicensePlate"] = S(t["TrailerLicensePlate"]),
            ["Shipments"] = new JsonArray(t["Shipments"].AsArray().Select(s => (JsonNode)new JsonObject
            {
                ["OrderId"] = I(s["OrderId"]), ["StatusIds"] = s["StatusIds"].DeepClone(), ["HasPickupStatus"] = HasStatus(s.AsObject(), "Pickup"),
                ["HasDeliveryStatus"] = HasStatus(s.AsObject(), "Delivery"), ["ExtOrderFields"] = s["ExtOrderFields"]?.DeepClone()
            }).ToArray())
        }).ToArray());
        return new JsonObject
        {
            ["Received"] = got, ["Tours"] = tours, ["ChatMessages"] = seed["ChatMessages"].DeepClone()
        };
    }
}
