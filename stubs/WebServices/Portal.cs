// Stand-in for the ZenbeRia Cloud portal that FenveRo's CloudController and WebUtils call under
// /rest/v1/api. Sign-in is plain: the HTTP Basic credentials of a user in "portal.users" give a JWT;
// every other call needs that Bearer token and the app key "portal.appKey".
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace WebServices
{
    public static class Portal
    {
        private const string Api = "/rest/v1/api";

        public static void Map(WebApplication app, JsonObject data)
        {
            JsonArray users = Store.List(data, "users");
            JsonArray statuses = Store.List(data, "statuses");
            JsonArray machines = Store.List(data, "machines");
            JsonArray projects = Store.List(data, "projects");
            JsonArray cutfiles = Store.List(data, "cutfiles");
            JsonArray parts = Store.List(data, "project_parts");
            JsonArray files = Store.List(data, "project_files");
            int tokenSeconds = (int?)data["tokenSeconds"] ?? 3600;
            var tokens = new Dictionary<string, (long Exp, string User)>();
            byte[] secret = RandomNumberGenerator.GetBytes(32);

            string Token(HttpRequest request)
            {
                string header = request.Headers.Authorization.ToString();
                return header.StartsWith("Bearer ") ? header.Substring(7) : string.Empty;
            }

            IResult? Refused(HttpRequest request)
            {
                bool valid = tokens.TryGetValue(Token(request), out var token) && token.Exp >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                return valid && request.Headers["app-key"] == Store.Text(data, "appKey") ? null : Store.Message("Unauthorized", 401);
            }

            JsonObject Include(JsonObject item, string? include) =>
                string.IsNullOrEmpty(include) ? (JsonObject)item.DeepClone()
                    : new JsonObject(include.Split(',').Where(x => item[x] != null).Select(x => KeyValuePair.Create(x, item[x]!.DeepClone())));

            app.MapGet(Api + "/token/get.php", (HttpRequest request) =>
            {
                var credentials = Store.BasicCredentials(request);
                JsonObject? user = credentials == null ? null
                    : users.OfType<JsonObject>().FirstOrDefault(x => Store.Text(x, "email") == credentials.Value.User && Store.Text(x, "password") == credentials.Value.Password);
                if (user == null)
                    return Store.Json(new JsonObject { ["message"] = "Invalid email or password.", ["jwt"] = "" }, 401);

                long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                string Encode(JsonObject part) => Base64Url(Encoding.UTF8.GetBytes(part.ToJsonString()));
                string unsigned = Encode(new JsonObject { ["alg"] = "HS256", ["typ"] = "JWT" }) + "." + Encode(new JsonObject
                {
                    ["iss"] = request.Host.ToString(),
                    ["sub"] = Store.Text(user, "user_id"),
                    ["iat"] = now,
                    ["exp"] = now + tokenSeconds,
                    ["name"] = Store.Text(user, "email"),
                    ["jti"] = Guid.NewGuid().ToString()
                });
                string jwt = unsigned + "." + Base64Url(HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes(unsigned)));
                lock (Store.Lock)
                    tokens[jwt] = (now + tokenSeconds, Store.Text(user, "user_id"));
                return Store.Json(new JsonObject { ["message"] = "Successful Login", ["jwt"] = jwt });
            });

            app.MapGet(Api + "/account/read.php", (HttpRequest request) => Refused(request) ?? Store.Json(new JsonObject
            {
                ["message"] = "Accounts found.",
                ["accounts"] = new JsonArray(Store.Where(users, ("user_id", tokens[Token(request)].User)).Select(x => (JsonNode)new JsonObject
                {
                    ["user_id"] = (int?)x["user_id"],
                    ["display_name"] = Store.Text(x, "display_name"),
                    ["user_email"] = Store.Text(x, "email"),
                    ["user_role"] = "owner"
                }).ToArray())
            }));

            app.MapGet(Api + "/status/read.php", (HttpRequest request, string? user_id) => Refused(request) ?? Store.Json(new JsonObject
            {
                ["message"] = "Statuses found.",
                ["statuses"] = Store.Copy(Store.Where(statuses, ("user_id", user_id)))
            }));

            app.MapPost(Api + "/project/create.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                JsonObject project = await Store.Body(request);
                lock (Store.Lock)
                {
                    project["project_id"] = Store.NextId(projects, "project_id");
                    project["progress"] = new JsonObject { ["cuts"] = 0, ["cuts_cut"] = 0, ["cuts_complete"] = 0, ["welds"] = 0, ["welds_cut"] = 0 };
                    projects.Add(project);
                    return Store.Json(new JsonObject { ["message"] = "Project created.", ["data"] = project.DeepClone() });
                }
            });

            app.MapGet(Api + "/project/read.php", (HttpRequest request, string? user_id, string? include) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                    return Store.Json(new JsonObject
                    {
                        ["message"] = "Projects found.",
                        ["projects"] = new JsonArray(Store.Where(projects, ("user_id", user_id)).Select(x => (JsonNode)Include(x, include)).ToArray())
                    });
            });

            app.MapGet(Api + "/machine/read.php", (HttpRequest request, string? user_id) => Refused(request) ?? Store.Json(new JsonObject
            {
                ["message"] = "Machines found.",
                ["machines"] = Store.Copy(Store.Where(machines, ("user_id", user_id)))
            }));

            app.MapPost(Api + "/machine/register.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                JsonObject body = await Store.Body(request);
                lock (Store.Lock)
                {
                    JsonObject? machine = Store.Where(machines, ("machine_id", Store.Text(body, "machine_id"))).FirstOrDefault();
                    if (machine == null)
                        return Store.Message("Machine not found.", 404);
                    machine["device_id"] = Store.Text(body, "device_id");
                    return Store.Message("Machine registered.", 200);
                }
            });

            app.MapGet(Api + "/cutfile/read.php", (HttpRequest request, string? project_id, string? include) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                    return Store.Json(new JsonObject
                    {
                        ["message"] = "Cut files found.",
                        ["data"] = new JsonArray(Store.Where(cutfiles, ("project_id", project_id)).Select(x => (JsonNode)Include(x, include)).ToArray())
                    });
            });

            app.MapGet(Api + "/cutfile/read_single.php", (HttpRequest request, string cutfile_id) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                {
                    JsonObject? cutfile = Store.Where(cutfiles, ("cutfile_id", cutfile_id)).FirstOrDefault();
                    return cutfile == null ? Store.Message("Cut file not found.", 404)
                        : Store.Json(new JsonObject { ["message"] = "Cut file found.", ["data"] = cutfile.DeepClone() });
                }
            });

            app.MapPost(Api + "/cutfile/create.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                JsonObject cutfile = await Store.Body(request);
                lock (Store.Lock)
                {
                    if (!Store.Where(projects, ("project_id", Store.Text(cutfile, "project_id"))).Any())
                        return Store.Message("Project not found.", 404);
                    cutfile["cutfile_id"] = Store.NextId(cutfiles, "cutfile_id");
                    cutfile["datestamp"] = DateTime.UtcNow;
                    cutfiles.Add(cutfile);
                    return Store.Json(new JsonObject { ["message"] = "Cut file created.", ["cutfile"] = cutfile.DeepClone() });
                }
            });

            app.MapDelete(Api + "/cutfile/delete.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                string id = Store.Text(await Store.Body(request), "cutfile_id");
                lock (Store.Lock)
                {
                    JsonObject? cutfile = Store.Where(cutfiles, ("cutfile_id", id)).FirstOrDefault();
                    if (cutfile == null)
                        return Store.Message("Cut file not found.", 404);
                    cutfiles.Remove(cutfile);
                    foreach (JsonObject part in Store.Where(parts, ("cutfile_id", id)).ToList())
                        parts.Remove(part);
                    return Store.Message("Cut file deleted.", 200);
                }
            });

            app.MapPost(Api + "/cutfile/update_status.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                JsonObject body = await Store.Body(request);
                lock (Store.Lock)
                {
                    JsonObject? status = Store.Where(statuses, ("status_id", Store.Text(body, "status_id"))).FirstOrDefault();
                    if (status == null || !Store.Where(cutfiles, ("cutfile_id", Store.Text(body, "cutfile_id"))).Any())
                        return Store.Message("Cut file or status not found.", 404);
                    foreach (JsonObject part in Store.Where(parts, ("cutfile_id", Store.Text(body, "cutfile_id"))))
                        SetStatus(part, status);
                    return Store.Message("Cut file status updated.", 200);
                }
            });

            app.MapGet(Api + "/projectpart/read.php", (HttpRequest request, string? project_id, string? cutfile_id, string? item_code) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                {
                    var found = Store.Where(parts, ("project_id", project_id), ("cutfile_id", cutfile_id), ("item_code", item_code));
                    return Store.Json(new JsonObject { ["message"] = "Project parts found.", ["project_parts"] = Store.Copy(found) });
                }
            });

            app.MapPost(Api + "/projectpart/create.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                JsonObject body = await Store.Body(request);
                lock (Store.Lock)
                {
                    var created = new JsonArray();
                    foreach (JsonObject part in (body["project_parts"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                    {
                        int id = Store.NextId(parts, "project_part_id");
                        part["project_part_id"] = id;
                        part["item_code"] = id.ToString("X6");
                        part["lastupdated"] = DateTime.UtcNow;
                        parts.Add(part.DeepClone());
                        created.Add(part.DeepClone());
                    }
                    return Store.Json(new JsonObject { ["message"] = created.Count + " project parts created.", ["project_parts"] = created });
                }
            });

            app.MapPost(Api + "/projectpart/update.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                JsonObject body = await Store.Body(request);
                lock (Store.Lock)
                {
                    JsonObject? part = Store.Where(parts, ("project_id", Store.Text(body, "project_id")), ("CADImportID", Store.Text(body, "CADImportID"))).FirstOrDefault();
                    if (part == null)
                        return Store.Message("Project part not found.", 404);
                    foreach (string field in new[] { "complete", "status", "status_id", "comment", "heatnumber" })
                        if (body[field] != null)
                            part[field] = body[field]!.DeepClone();
                    part["lastupdated"] = DateTime.UtcNow;
                    return Store.Json(new JsonObject { ["message"] = "Project part updated.", ["project_parts"] = new JsonArray(part.DeepClone()) });
                }
            });

            app.MapGet(Api + "/assignedpart/read.php", (HttpRequest request, string machine_id, string? project_id, string? device_id) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                {
                    JsonObject? machine = Store.Where(machines, ("machine_id", machine_id)).FirstOrDefault();
                    if (machine == null)
                        return Store.Message("Machine not found.", 404);
                    if (device_id != null && Store.Text(machine, "device_id") != device_id)
                        return Store.Json(new JsonObject { ["message"] = "Device not registered to this machine.", ["project_parts"] = new JsonArray() });
                    var assigned = (machine["assigned"] as JsonArray ?? new JsonArray()).Select(x => x!.ToString()).ToHashSet();
                    var found = Store.Where(parts, ("project_id", project_id)).Where(x => assigned.Contains(Store.Text(x, "CADImportID")));
                    return Store.Json(new JsonObject { ["message"] = "Assigned parts found.", ["project_parts"] = Store.Copy(found) });
                }
            });

            app.MapGet(Api + "/projectfile/read.php", (HttpRequest request, string? project_file_id, string? project_id, string? cutfile_id, string? project_file_spool, string? include) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                lock (Store.Lock)
                {
                    var found = files.OfType<JsonObject>().Where(x =>
                        (project_file_id == null || Store.Text(x, "project_file_id") == project_file_id)
                        && (project_id == null || Store.Text(x, "project_id") == project_id)
                        && (string.IsNullOrEmpty(cutfile_id) || cutfile_id == "0" || Store.Text(x, "cutfile_id") == cutfile_id)
                        && (string.IsNullOrEmpty(project_file_spool) || Store.Text(x, "project_file_spool") == project_file_spool));
                    return Store.Json(new JsonObject
                    {
                        ["message"] = "Project files found.",
                        ["project_files"] = new JsonArray(found.Select(x => (JsonNode)Include(x, include)).ToArray())
                    });
                }
            });

            app.MapPost(Api + "/projectfile/create.php", async (HttpRequest request) =>
            {
                if (Refused(request) is IResult refused)
                    return refused;
                var form = await request.ReadFormAsync();
                IFormFile? upload = form.Files["file"];
                if (upload == null || string.IsNullOrEmpty(form["data"]))
                    return Store.Message("The data and the file are required.", 400);
                JsonObject file = JsonNode.Parse(form["data"].ToString())!.AsObject();
                using var content = new MemoryStream();
                await upload.CopyToAsync(content);
                lock (Store.Lock)
                {
                    file["project_file_id"] = Store.NextId(files, "project_file_id");
                    file["file_data"] = Convert.ToBase64String(content.ToArray());
                    file["lastupdated"] = DateTime.UtcNow;
                    files.Add(file);
                    return Store.Json(new JsonObject { ["message"] = "Project file created.", ["project_files"] = new JsonArray(file.DeepClone()) });
                }
            });
        }

        private static void SetStatus(JsonObject part, JsonObject status)
        {
            part["status_id"] = (int?)status["status_id"];
            part["status"] = Store.Text(status, "status_name");
            part["cut"] = (int?)status["cut"] ?? 0;
            part["complete"] = (int?)status["complete"] ?? 0;
            part["lastupdated"] = DateTime.UtcNow;
        }

        private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
