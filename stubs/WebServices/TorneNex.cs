// Stand-in for the TorneNex service that TorneNex's StratusController calls under the paths of
// TorneNex.Helpers.Paths. Every call needs the app-key and app-id headers given in "tornenex.appKey"
// and "tornenex.appId". Lists are filtered by the query's conditions and paged by "tornenex.pageSize".
using System.Text.Json.Nodes;

namespace WebServices
{
    /// <summary>
    /// Registers minimal-API routes that read and change the in-memory TorneNex lists of the seed,
    /// so one call can change state that a later call reads: a tracking-status post sets a part's
    /// trackingStatusId and appends a log, which the tracking-logs route lists newest-added first.
    /// Every route checks the headers through Refused and then does its store work inside
    /// Store.Lock. Request bodies and uploaded files are read before the lock is taken, since a
    /// lock block cannot contain an await. Answers carry deep copies of stored items, so
    /// serialising or changing them leaves the store as it was. Paged serves projects, models and
    /// packages: with a page size of 50 and 120 matches, page 0 returns items 0 to 49 with a next
    /// link of the request path plus ?page=1, and page 2 returns 20 items and a null link.
    /// </summary>
    public static class TorneNex
    {
        public static void Map(WebApplication app, JsonObject data)
        {
            JsonArray projects = Store.List(data, "projects");
            JsonArray models = Store.List(data, "models");
            JsonArray packages = Store.List(data, "packages");
            JsonArray categories = Store.List(data, "packageCategories");
            JsonArray parts = Store.List(data, "parts");
            JsonArray cutlists = Store.List(data, "cutlists");
            JsonArray trackingStatuses = Store.List(data, "trackingStatuses");
            JsonArray stations = Store.List(data, "stations");
            JsonArray tools = Store.List(data, "tools");
            JsonArray messages = Store.List(data, "toolMessages");
            JsonArray logs = Store.List(data, "trackingLogs");
            JsonArray attachments = Store.List(data, "attachments");
            int pageSize = (int?)data["pageSize"] ?? 50;

            IResult? Refused(HttpRequest request) =>
                request.Headers["app-key"] == Store.Text(data, "appKey") && request.Headers["app-id"] == Store.Text(data, "appId") ? null : Store.Message("Unauthorized", 401);

            IResult Guarded(HttpRequest request, Func<IResult> answer)
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                    return answer();
            }

            IResult Paged(HttpRequest request, IEnumerable<JsonObject> items)
            {
                int page = int.TryParse(request.Query["page"], out int p) ? p : 0;
                var all = items.ToList();
                bool more = (page + 1) * pageSize < all.Count;
                return Store.Json(new JsonObject
                {
                    ["data"] = Store.Copy(all.Skip(page * pageSize).Take(pageSize)),
                    ["links"] = new JsonObject { ["next"] = more ? request.Path + "?page=" + (page + 1) : null }
                });
            }

            IResult Found(JsonObject? item) => item == null ? Store.Message("Not found", 404) : Store.Json(item.DeepClone());

            IResult SetTrackingStatus(JsonObject? part, JsonObject body)
            {
                if (part == null || !Store.Where(trackingStatuses, ("id", Store.Text(body, "statusId"))).Any())
                    return Store.Message("Not found", 404);
                part["trackingStatusId"] = Store.Text(body, "statusId");
                var log = new JsonObject
                {
                    ["id"] = Guid.NewGuid().ToString(),
                    ["modelId"] = Store.Text(part, "modelId"),
                    ["packageId"] = Store.Text(part, "packageId"),
                    ["partId"] = Store.Text(part, "id"),
                    ["statusId"] = Store.Text(body, "statusId"),
                    ["comment"] = body["comment"]?.DeepClone(),
                    ["timestamp"] = DateTime.UtcNow
                };
                logs.Add(log);
                return Store.Json(new JsonObject { ["id"] = Store.Text(log, "id") });
            }

            app.MapGet("/v1/ping", (HttpRequest r) => Guarded(r, () => Store.Json(new JsonObject { ["status"] = "ok" })));

            app.MapGet("/v1/projects", (HttpRequest r) => Guarded(r, () => Paged(r, Store.Filter(projects, r.QueryString.Value ?? ""))));

            app.MapGet("/v1/models", (HttpRequest r) => Guarded(r, () => Paged(r, Store.Filter(models, r.QueryString.Value ?? ""))));

            app.MapGet("/v1/models/{modelId}/packages", (HttpRequest r, string modelId) => Guarded(r, () =>
                Paged(r, Store.Filter(packages, r.QueryString.Value ?? "").Where(x => Store.Text(x, "modelId") == modelId))));

            app.MapGet("/v1/packages", (HttpRequest r) => Guarded(r, () => Paged(r, Store.Filter(packages, r.QueryString.Value ?? ""))));

            app.MapGet("/v1/parts", (HttpRequest r) => Guarded(r, () =>
                Store.Json(new JsonObject { ["data"] = Store.Copy(Store.Filter(parts, r.QueryString.Value ?? "")) })));

            app.MapGet("/v2/parts/{uniqueId}", (HttpRequest r, string uniqueId) => Guarded(r, () => Found(Store.Where(parts, ("id", uniqueId)).FirstOrDefault())));

            app.MapGet("/v1/cutlists/{id}", (HttpRequest r, string id) => Guarded(r, () => Found(Store.Where(cutlists, ("id", id)).FirstOrDefault())));

            app.MapGet("/v1/cutlists", (HttpRequest r) => Guarded(r, () =>
                Store.Json(new JsonObject { ["data"] = Store.Copy(Store.Filter(cutlists, r.QueryString.Value ?? "")) })));

            app.MapGet("/v1/tracking-statuses", (HttpRequest r) => Guarded(r, () => Store.Json(Store.Copy(trackingStatuses))));

            app.MapGet("/v1/stations", (HttpRequest r) => Guarded(r, () => Store.Json(Store.Copy(stations))));

            app.MapGet("/v1/package-categories", (HttpRequest r) => Guarded(r, () => Store.Json(Store.Copy(categories))));

            app.MapGet("/v1/tools", (HttpRequest r) => Guarded(r, () => Store.Json(Store.Copy(Store.Filter(tools, r.QueryString.Value ?? "")))));

            app.MapGet("/v1/tool/{toolId}/download", (HttpRequest r, string toolId) => Guarded(r, () =>
                Store.Where(tools, ("id", toolId)).Any() ? Store.Json(Store.Copy(Store.Where(cutlists, ("toolId", toolId)))) : Store.Message("Not found", 404)));

            app.MapGet("/v1/toolmessage/{toolId}/queue", (HttpRequest r, string toolId) => Guarded(r, () =>
                Store.Json(Store.Copy(Store.Where(messages, ("toolId", toolId))))));

            app.MapDelete("/v1/toolmessage/queue/{messageId}", (HttpRequest r, string messageId) => Guarded(r, () =>
            {
                JsonObject? message = Store.Where(messages, ("id", messageId)).FirstOrDefault();
                if (message == null)
                    return Store.Message("Not found", 404);
                messages.Remove(message);
                return Store.Json(JsonValue.Create(true));
            }));

            app.MapGet("/v1/models/{modelId}/tracking-logs/{packageId}", (HttpRequest r, string modelId, string packageId) => Guarded(r, () =>
                Store.Json(Store.Copy(Store.Where(logs, ("modelId", modelId), ("packageId", packageId)).Reverse()))));

            app.MapPost("/v1/models/{modelId}/part/{cadId}/tracking-status", async (HttpRequest r, string modelId, string cadId) =>
            {
                JsonObject body = await Store.Body(r);
                return Guarded(r, () => SetTrackingStatus(Store.Where(parts, ("modelId", modelId), ("cadId", cadId)).FirstOrDefault(), body));
            });

            app.MapPost("/v1/parts/{uniqueId}/tracking-status", async (HttpRequest r, string uniqueId) =>
            {
                JsonObject body = await Store.Body(r);
                return Guarded(r, () =>
                {
                    JsonObject? part = Store.Where(parts, ("id", uniqueId)).FirstOrDefault();
                    IResult result = SetTrackingStatus(part, body);
                    if (result is not IStatusCodeHttpResult { StatusCode: 404 })
                        part!["isCut"] = string.Equals(r.Query["iscut"], "true", StringComparison.OrdinalIgnoreCase);
                    return result;
                });
            });

            app.MapMethods("/v1/parts/{partId}/property", new[] { "PATCH" }, async (HttpRequest r, string partId) =>
            {
                JsonObject body = await Store.Body(r);
                return Guarded(r, () =>
                {
                    JsonObject? part = Store.Where(parts, ("id", partId)).FirstOrDefault();
                    if (part == null)
                        return Store.Message("Not found", 404);
                    if (part["properties"] is not JsonObject properties)
                        part["properties"] = properties = new JsonObject();
                    properties[Store.Text(body, "field")] = body["value"]?.DeepClone();
                    return Store.Json(new JsonObject { ["id"] = partId, ["field"] = Store.Text(body, "field"), ["value"] = body["value"]?.DeepClone() });
                });
            });

            app.MapGet("/v1/models/{modelId}/parts", (HttpRequest r, string modelId) => Guarded(r, () =>
            {
                int size = int.TryParse(r.Query["pagesize"], out int s) ? s : pageSize;
                int page = int.TryParse(r.Query["page"], out int p) ? p : 0;
                return Store.Json(new JsonObject { ["data"] = Store.Copy(Store.Where(parts, ("modelId", modelId)).Skip(page * size).Take(size)) });
            }));

            app.MapPost("/v1/models/{modelId}/package", async (HttpRequest r, string modelId) =>
            {
                JsonObject package = await Store.Body(r);
                return Guarded(r, () =>
                {
                    if (!Store.Where(models, ("id", modelId)).Any() || !Store.Where(categories, ("id", Store.Text(package, "categoryId"))).Any())
                        return Store.Message("Not found", 404);
                    package["id"] = Guid.NewGuid().ToString();
                    package["modelId"] = modelId;
                    packages.Add(package);
                    return Store.Json(JsonValue.Create(Store.Text(package, "id")));
                });
            });

            app.MapPost("/v1/packages/{packageId}/attachment", async (HttpRequest r, string packageId) =>
            {
                if (Refused(r) is IResult refused)
                    return refused;
                var form = await r.ReadFormAsync();
                IFormFile? upload = form.Files["file"];
                if (upload == null)
                    return Store.Message("A file is required.", 400);
                using var content = new MemoryStream();
                await upload.CopyToAsync(content);
                return Guarded(r, () =>
                {
                    if (!Store.Where(packages, ("id", packageId)).Any())
                        return Store.Message("Not found", 404);
                    var attachment = new JsonObject
                    {
                        ["id"] = Guid.NewGuid().ToString(),
                        ["name"] = upload.FileName,
                        ["packageId"] = packageId,
                        ["data"] = Convert.ToBase64String(content.ToArray())
                    };
                    attachments.Add(attachment);
                    return Store.Json(new JsonObject { ["id"] = Store.Text(attachment, "id"), ["name"] = upload.FileName });
                });
            });
        }
    }
}
