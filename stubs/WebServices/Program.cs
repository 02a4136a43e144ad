// Stand-in for the three web services the library parts call, for tests and tries on this machine:
// the ZenbeRia Cloud portal (Portal.cs), the TorneNex service (TorneNex.cs) and the usage-events
// service (Events.cs). Data is held in memory, seeded from the JSON file given with --data.
// Start: dotnet run --project stubs/WebServices -- --urls http://127.0.0.1:5080 --data seed.json
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using WebServices;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();

string dataFile = app.Configuration["data"] ?? throw new ArgumentException("--data seed.json is required");
var seed = JsonNode.Parse(File.ReadAllText(dataFile))!.AsObject();

Portal.Map(app, Store.Section(seed, "portal"));
TorneNex.Map(app, Store.Section(seed, "tornenex"));
Events.Map(app, Store.Section(seed, "events"));

app.Run();

namespace WebServices
{
    /// <summary>
    /// The in-memory collections the stand-ins read and write.
    /// </summary>
    public static class Store
    {
        public static readonly object Lock = new();

        public static JsonObject Section(JsonObject seed, string name) => seed[name] as JsonObject ?? new JsonObject();

        public static JsonArray List(JsonObject section, string name)
        {
            if (section[name] is not JsonArray list)
                section[name] = list = new JsonArray();
            return list;
        }

        public static string Text(JsonNode? node, string field) => node?[field]?.ToString() ?? string.Empty;

        /// <summary>
        /// The items whose fields equal the given values; a null value is no condition.
        /// </summary>
        public static IEnumerable<JsonObject> Where(JsonArray list, params (string Field, string? Value)[] conditions) =>
            list.OfType<JsonObject>().Where(x => conditions.All(c => c.Value == null || string.Equals(Text(x, c.Field), c.Value, StringComparison.OrdinalIgnoreCase)));

        public static int NextId(JsonArray list, string field) =>
            list.OfType<JsonObject>().Select(x => int.TryParse(Text(x, field), out int id) ? id : 0).DefaultIfEmpty(0).Max() + 1;

        /// <summary>
        /// The conditions of a query such as ?where=projectId=="7" or ?name == "P1": field and value pairs.
        /// </summary>
        public static List<(string Field, string Value)> Conditions(string query) =>
            query.TrimStart('?').Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(x => Uri.UnescapeDataString(x))
                .Select(x => x.StartsWith("where=") ? x.Substring(6) : x)
                .Select(x => Regex.Match(x, "^\\s*(\\w+)\\s*==?\\s*(?:\"([^\"]*)\"|(\\w+))\\s*$"))
                .Where(x => x.Success && !new[] { "page", "pagesize", "disabletotal", "iscut" }.Contains(x.Groups[1].Value))
                .Select(x => (x.Groups[1].Value, x.Groups[2].Success ? x.Groups[2].Value : x.Groups[3].Value))
                .ToList();

        public static IEnumerable<JsonObject> Filter(JsonArray list, string query) =>
            Where(list, Conditions(query).Select(c => (c.Field, (string?)c.Value)).ToArray());

        public static JsonArray Copy(IEnumerable<JsonNode> items) => new(items.Select(x => x.DeepClone()).ToArray());

        public static IResult Json(JsonNode node, int status = 200) =>
            Results.Text(node.ToJsonString(), "application/json", statusCode: status);

        public static IResult Message(string message, int status) => Json(new JsonObject { ["message"] = message }, status);

        public static async Task<JsonObject> Body(HttpRequest request)
        {
            using var reader = new StreamReader(request.Body);
            string text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JsonObject() : JsonNode.Parse(text)!.AsObject();
        }

        public static (string User, string Password)? BasicCredentials(HttpRequest request)
        {
            string header = request.Headers.Authorization.ToString();
            if (!header.StartsWith("Basic "))
                return null;
            string[] parts = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
            return parts.Length == 2 ? (parts[0], parts[1]) : null;
        }
    }
}
