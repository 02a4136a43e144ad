// Stand-in for the usage-events service that LanriDex's AnalyticsController.WebAnalytics posts to.
// Events need the HTTP Basic credentials the stand-in was started with ("events": {"user", "password"}).
using System.Text.Json.Nodes;

namespace WebServices
{
    public static class Events
    {
        public static void Map(WebApplication app, JsonObject data)
        {
            JsonArray events = Store.List(data, "stored");

            bool Authorized(HttpRequest request) =>
                Store.BasicCredentials(request) is (string user, string password) && user == Store.Text(data, "user") && password == Store.Text(data, "password");

            app.MapPost("/api/event", async (HttpRequest request) =>
            {
                if (!Authorized(request))
                    return Store.Message("Unauthorized", 401);
                JsonObject evt = await Store.Body(request);
                lock (Store.Lock)
                {
                    evt["Id"] = Store.NextId(events, "Id");
                    evt["TimeStamp"] = DateTime.UtcNow;
                    events.Add(evt);
                    return Store.Json(evt.DeepClone(), 201);
                }
            });

            app.MapGet("/api/event", (HttpRequest request) =>
            {
                if (!Authorized(request))
                    return Store.Message("Unauthorized", 401);
                lock (Store.Lock)
                    return Store.Json(Store.Copy(events));
            });
        }
    }
}
