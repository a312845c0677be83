// Stand-in for the app's REST server (the https://<host>/api/... addresses in the app). A small
// ASP.NET Core app on 127.0.0.1 over an in-memory store loaded from seed.json; every answer is
// computed from the store and the request. Run alone:
//     dotnet run --project stubs/Api [--urls http://127.0.0.1:5080]   (or env API_URLS)
// or in-process: var app = Api.ApiServer.Start("http://127.0.0.1:0"); the bound address is app.Urls.
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Api;

var url = Environment.GetEnvironmentVariable("API_URLS");
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--urls" && i + 1 < args.Length)
        url = args[++i];
    else if (args[i].StartsWith("--urls=", StringComparison.Ordinal))
        url = args[i]["--urls=".Length..];
}
if (string.IsNullOrWhiteSpace(url))
    url = "http://127.0.0.1:5080";

var server = ApiServer.Start(url);
Console.WriteLine($"Api stand-in listening on {string.Join(", ", server.Urls)} (Ctrl+C stops it)");
using var onSigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; server.Lifetime.StopApplication(); });
using var onSigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; server.Lifetime.StopApplication(); });
await server.WaitForShutdownAsync();

namespace Api
{
    public static class ApiServer
    {
        /// <summary>
        /// Builds the server over a fresh store loaded from seed.json, starts it on <paramref name="url"/>
        /// (e.g. "http://127.0.0.1:0") and returns it; app.Urls holds the bound address(es).
        /// Stop it with StopAsync/DisposeAsync.
        /// </summary>
        public static WebApplication Start(string url)
        {
            var store = Store.Load(SeedPath());

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = Array.Empty<string>(),
                ApplicationName = typeof(ApiServer).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.WebHost.UseUrls(url);
            // Warnings and errors only: the server may share a console with a text UI.
            builder.Logging.Services.PostConfigure<LoggerFilterOptions>(o =>
            {
                o.Rules.Clear();
                o.MinLevel = LogLevel.Warning;
            });
            // No Ctrl+C hook of its own: in-process, the host process owns the console.
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();

            var app = builder.Build();
            Map(app, store);
            Task.Run(() => app.StartAsync()).GetAwaiter().GetResult();
            // app.Urls reads the server's IServerAddressesFeature, which Kestrel has now filled with
            // the bound addresses (a ":0" port shows as the real one).

            return app;
        }

        private static string SeedPath()
        {
            foreach (var dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(ApiServer).Assembly.Location) })
            {
                if (string.IsNullOrEmpty(dir))
                    continue;
                var path = Path.Combine(dir, "seed.json");
                if (File.Exists(path))
                    return path;
            }
            throw new FileNotFoundException("seed.json of the Api stand-in not found next to the running assembly.");
        }

        private static void Map(WebApplication app, Store s)
        {
            var api = app.MapGroup("/api");

            // ---- Attendance ----
            api.MapGet("/Attendance/isSignIn", (HttpRequest r) =>
            {
                var userId = QInt(r, "Userid");
                lock (s.Sync)
                    return List(s.Table("Attendances")
                        .Where(a => Store.Int(a, "UserId") == userId && IsToday(a, "DateTime"))
                        .OrderByDescending(a => Store.Int(a, "Id")));
            });
            api.MapPost("/Attendance", async (HttpRequest r) => await Insert(r, s, "Attendances", _ => { }));
            api.MapPut("/Attendance", async (HttpRequest r) => await Replace(r, s, "Attendances"));

            // ---- Calls ----
            api.MapPost("/CallDetails", async (HttpRequest r) => await Insert(r, s, "CallDetails", call =>
            {
                var client = s.Find("Clients", Store.Int(call, "ClientId"));
                if (client is not null)
                    call["ClientName"] = ClientName(client);
                var plan = s.Find("TourPlans", Store.Int(call, "TourPlanId"));
                if (plan is not null)
                    plan["IsVerified"] = true;
            }));
            api.MapGet("/CallDetails/Get3ByUserId", (HttpRequest r) =>
            {
                var userId = QInt(r, "UserId");
                lock (s.Sync)
                    return List(s.Table("CallDetails").Where(c => Store.Int(c, "UserId") == userId)
                        .OrderByDescending(c => Store.Int(c, "Id")).Take(3), c => FillCall(s, c));
            });
            api.MapGet("/CallDetails/ByUserIdMonth", (HttpRequest r) =>
            {
                var userId = QInt(r, "userId");
                var (month, year) = (QInt(r, "month"), QInt(r, "year"));
                lock (s.Sync)
                    return List(s.Table("CallDetails")
                        .Where(c => Store.Int(c, "UserId") == userId && InMonth(c, "Date", month, year))
                        .OrderBy(c => Store.Date(c, "Date")).ThenBy(c => Store.Int(c, "Id")), c => FillCall(s, c));
            });
            api.MapGet("/CallDetails/UnscheduledByUserId", (HttpRequest r) =>
            {
                var userId = QInt(r, "userId");
                lock (s.Sync)
                    return List(s.Table("CallDetails")
                        .Where(c => Store.Int(c, "UserId") == userId && Store.Int(c, "TourPlanId") == 0)
                        .OrderByDescending(c => Store.Int(c, "Id")), c => FillCall(s, c));
            });
            api.MapGet("/CallDetails/ByTourPlanId", (HttpRequest r) =>
            {
                var planId = QInt(r, "id");
                lock (s.Sync)
                {
                    var call = planId == 0 ? null : s.Table("CallDetails")
                        .Where(c => Store.Int(c, "TourPlanId") == planId).MaxBy(c => Store.Int(c, "Id"));
                    if (call is null)
                        return Json(new JsonObject(Store.NodeOptions) { ["Id"] = 0 });
                    var copy = Clone(call);
                    FillCall(s, copy);
                    return Json(copy);
                }
            });

            // ---- Cities, specialities, clients ----
            api.MapPost("/Cities", async (HttpRequest r) =>
            {
                var city = await Body<JsonObject>(r);
                if (city is null)
                    return Results.BadRequest();
                lock (s.Sync)
                {
                    var org = Store.Int(city, "OrganisationId");
                    var name = Store.Str(city, "Name")?.Trim() ?? "";
                    var exists = s.Table("Cities").Any(c => Store.Int(c, "OrganisationId") == org
                        && string.Equals(Store.Str(c, "Name")?.Trim(), name, StringComparison.OrdinalIgnoreCase));
                    if (exists)
                        return AlreadyExist(city);
                    return Json(Clone(s.Insert("Cities", city)));
                }
            });
            api.MapGet("/Cities/CitiesByOrganisation/{orgId}", (string orgId) => ByOrganisation(s, "Cities", orgId));
            api.MapGet("/Specialities/SpecialitiesByOrganisationId/{orgId}", (string orgId) => ByOrganisation(s, "Specialities", orgId));
            api.MapPost("/Client", async (HttpRequest r) =>
            {
                var client = await Body<JsonObject>(r);
                if (client is null)
                    return Results.BadRequest();
                lock (s.Sync)
                {
                    var org = Store.Int(client, "OrganisationId");
                    var exists = s.Table("Clients").Any(c => Store.Int(c, "OrganisationId") == org
                        && SameText(Store.Str(c, "FName"), Store.Str(client, "FName"))
                        && SameText(Store.Str(c, "LName"), Store.Str(client, "LName"))
                        && Store.Long(c, "Mobile") == Store.Long(client, "Mobile"));
                    if (exists)
                        return AlreadyExist(client);
                    var city = s.Find("Cities", Store.Int(client, "CityId"));
                    if (city is not null)
                        client["CityName"] = Store.Str(city, "Name");
                    return Json(Clone(s.Insert("Clients", client)));
                }
            });
            api.MapGet("/Client/ByUserId", (HttpRequest r) =>
            {
                var userId = (r.Query["userId"].ToString() ?? "").Trim();
                lock (s.Sync)
                    return List(s.Table("Clients").Where(c => (Store.Str(c, "UserId") ?? "").Trim() == userId && userId != ""),
                        c =>
                        {
                            var city = s.Find("Cities", Store.Int(c, "CityId"));
                            if (city is not null)
                                c["CityName"] = Store.Str(city, "Name");
                        });
            });

            // ---- Tour plans ----
            api.MapGet("/TourPlan/ByUserIdCurrentDate", (HttpRequest r) =>
            {
                var userId = QInt(r, "id");
                lock (s.Sync)
                    return List(s.Table("TourPlans")
                        .Where(p => Store.Int(p, "UserId") == userId && IsToday(p, "Date"))
                        .OrderBy(p => Store.Int(p, "Id")), p => FillPlan(s, p));
            });
            api.MapGet("/TourPlan/ByUserIdMonth", (HttpRequest r) =>
            {
                var userId = QInt(r, "id");
                var (month, year) = (QInt(r, "month"), QInt(r, "year"));
                lock (s.Sync)
                    return List(s.Table("TourPlans")
                        .Where(p => Store.Int(p, "UserId") == userId && InMonth(p, "Date", month, year))
                        .OrderBy(p => Store.Date(p, "Date")).ThenBy(p => Store.Int(p, "Id")), p => FillPlan(s, p));
            });
            api.MapPost("/TourPlan/PostTour", async (HttpRequest r) =>
            {
                var body = await Body<JsonNode>(r);
                var plans = body switch
                {
                    JsonArray a => a.OfType<JsonObject>().ToList(),
                    JsonObject o => new List<JsonObject> { o },
                    _ => null,
                };
                if (plans is null)
                    return Results.BadRequest();
                lock (s.Sync)
                    foreach (var plan in plans)
                    {
                        // A new plan is not visited yet, whatever it says: a posted call marks it IsVerified.
                        var stored = (JsonObject)plan.DeepClone();
                        stored["IsVerified"] = false;
                        s.Insert("TourPlans", stored);
                    }
                return Results.Text("Added", "text/plain");
            });
            api.MapDelete("/TourPlan/{id}", (string id) =>
            {
                lock (s.Sync)
                {
                    var plan = s.Find("TourPlans", ParseInt(id));
                    if (plan is null || Store.Bool(plan, "IsVerified"))
                        return Results.Text("Not Deleted", "text/plain");
                    s.Table("TourPlans").Remove(plan);
                    return Results.Text("Deleted", "text/plain");
                }
            });

            // ---- People ----
            api.MapGet("/UserMappings", (HttpRequest r) =>
            {
                var id = QInt(r, "id");
                var asMember = (r.Query["level"].ToString() ?? "").Trim() == "0";
                lock (s.Sync)
                    return List(s.Table("UserMappings")
                        .Where(m => Store.Int(m, asMember ? "UserId" : "ReportingTo") == id)
                        .OrderBy(m => Store.Int(m, "Id")),
                        m => m["Cl"] = User(s, Store.Int(m, asMember ? "ReportingTo" : "UserId")) is { } u ? Store.Str(u, "UserName") : "");
            });
            api.MapGet("/Organisation/ByCode", (HttpRequest r) =>
            {
                var code = (r.Query["code"].ToString() ?? "").Trim();
                lock (s.Sync)
                {
                    var org = s.Table("Organisations").FirstOrDefault(o => code != ""
                        && string.Equals(Store.Str(o, "Code")?.Trim(), code, StringComparison.OrdinalIgnoreCase));
                    return Json(org is null ? new JsonObject(Store.NodeOptions) { ["Id"] = 0 } : Clone(org));
                }
            });
            api.MapGet("/UserLogins/ByMobile", (HttpRequest r) =>
            {
                var mobile = (r.Query["mobile"].ToString() ?? "").Trim();
                var orgId = QInt(r, "organisationId"); // 0 (none sent): any organisation
                lock (s.Sync)
                {
                    var user = s.Table("UserLogins").FirstOrDefault(u => mobile != "" && (Store.Str(u, "PhoneNo") ?? "").Trim() == mobile
                        && (orgId == 0 || Store.Int(u, "OrganisationId") == orgId));
                    if (user is null)
                        return Json(new JsonObject(Store.NodeOptions) { ["EmployeeId"] = 0 });
                    var otp = Random.Shared.Next(1000, 10000).ToString(CultureInfo.InvariantCulture);
                    user["OTP"] = otp;
                    var org = s.Find("Organisations", Store.Int(user, "OrganisationId"));
                    if (org is not null)
                        user["OrganisationName"] = Store.Str(org, "Name");
                    Console.WriteLine($"SMS to {mobile}: your OTP is {otp}");
                    return Json(Clone(user));
                }
            });

            // ---- Leave ----
            api.MapGet("/LeaveTypes/ByOrganisationId/{orgId}", (string orgId) => ByOrganisation(s, "LeaveTypes", orgId));
            api.MapPost("/Leaves", async (HttpRequest r) => await Insert(r, s, "Leaves", _ => { }));
            api.MapPut("/Leaves", async (HttpRequest r) => await Replace(r, s, "Leaves"));
            api.MapGet("/Leaves/ByUserId", (HttpRequest r) =>
            {
                var userId = QInt(r, "userId");
                lock (s.Sync)
                    return List(s.Table("Leaves").Where(l => Store.Int(l, "UserId") == userId)
                        .OrderByDescending(l => Store.Int(l, "Id")));
            });
            api.MapGet("/Leaves/ByReportingTo", (HttpRequest r) =>
            {
                var managerId = QInt(r, "id");
                lock (s.Sync)
                {
                    var team = Team(s, managerId);
                    return List(s.Table("Leaves").Where(l => team.Contains(Store.Int(l, "UserId")))
                        .OrderByDescending(l => Store.Int(l, "Id")));
                }
            });
            api.MapGet("/Holidays/ByOrganisationId/{orgId}", (string orgId) => ByOrganisation(s, "Holidays", orgId));

            // ---- Travel allowance ----
            api.MapGet("/TravelAllowances/ByUserId", (HttpRequest r) =>
            {
                var userId = QInt(r, "userId");
                lock (s.Sync)
                    return List(s.Table("TravelAllowances").Where(t => Store.Int(t, "UserId") == userId));
            });
            api.MapGet("/TravelAllowances/ByReportingTo", (HttpRequest r) =>
            {
                var managerId = QInt(r, "id");
                lock (s.Sync)
                {
                    var team = Team(s, managerId);
                    return List(s.Table("TravelAllowances").Where(t => team.Contains(Store.Int(t, "UserId"))));
                }
            });
            api.MapPut("/TravelAllowances", async (HttpRequest r) => await Replace(r, s, "TravelAllowances"));
        }

        // ---- shared handlers ----

        private static async Task<IResult> Insert(HttpRequest r, Store s, string table, Action<JsonObject> before)
        {
            var row = await Body<JsonObject>(r);
            if (row is null)
                return Results.BadRequest();
            lock (s.Sync)
            {
                before(row);
                return Json(Clone(s.Insert(table, row)));
            }
        }

        private static async Task<IResult> Replace(HttpRequest r, Store s, string table)
        {
            var row = await Body<JsonObject>(r);
            if (row is null)
                return Results.BadRequest();
            lock (s.Sync)
            {
                var stored = s.Replace(table, row);
                return stored is null ? Results.NotFound() : Json(Clone(stored));
            }
        }

        private static IResult ByOrganisation(Store s, string table, string orgId)
        {
            var org = ParseInt(orgId);
            lock (s.Sync)
                return List(s.Table(table).Where(row => Store.Int(row, "OrganisationId") == org));
        }

        /// <summary>The posted object back with Id 0 and Message "Already Exist" (status 200).</summary>
        private static IResult AlreadyExist(JsonObject posted)
        {
            posted["Id"] = 0;
            posted["Message"] = "Already Exist";
            return Json(posted);
        }

        // ---- computed fields ----

        private static string ClientName(JsonObject client) =>
            string.Join(" ", new[] { "Prefix", "FName", "LName" }
                .Select(k => Store.Str(client, k)?.Trim()).Where(p => !string.IsNullOrEmpty(p)));

        private static void FillCall(Store s, JsonObject call)
        {
            var client = s.Find("Clients", Store.Int(call, "ClientId"));
            if (client is not null)
                call["ClientName"] = ClientName(client);
        }

        private static void FillPlan(Store s, JsonObject plan)
        {
            var client = s.Find("Clients", Store.Int(plan, "ClientId"));
            if (client is not null)
            {
                plan["ClientName"] = ClientName(client);
                plan["ClientMobile"] = Store.Long(client, "Mobile") == 0 ? "" : Store.Str(client, "Mobile");
                plan["ClientAddress"] = Store.Str(client, "Address");
                plan["ClientEmail"] = Store.Str(client, "Email");
            }
            var cityId = Store.Int(plan, "CityId");
            if (cityId == 0 && client is not null)
                cityId = Store.Int(client, "CityId");
            var city = s.Find("Cities", cityId);
            if (city is not null)
                plan["CityName"] = Store.Str(city, "Name");
        }

        private static JsonObject? User(Store s, int employeeId) =>
            employeeId == 0 ? null : s.Table("UserLogins").FirstOrDefault(u => Store.Int(u, "EmployeeId") == employeeId);

        /// <summary>The UserIds of everyone who reports to the manager, per UserMappings.</summary>
        private static HashSet<int> Team(Store s, int managerId) =>
            s.Table("UserMappings").Where(m => Store.Int(m, "ReportingTo") == managerId)
                .Select(m => Store.Int(m, "UserId")).ToHashSet();

        // ---- request and answer plumbing ----

        private static async Task<T?> Body<T>(HttpRequest r) where T : JsonNode
        {
            try
            {
                using var reader = new StreamReader(r.Body);
                var text = await reader.ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text, Store.NodeOptions) as T;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static int QInt(HttpRequest r, string key) => ParseInt(r.Query[key].ToString());

        private static int ParseInt(string? text) =>
            int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) ? n : 0;

        private static bool SameText(string? a, string? b) =>
            string.Equals(a?.Trim() ?? "", b?.Trim() ?? "", StringComparison.OrdinalIgnoreCase);

        private static bool IsToday(JsonObject row, string key) => Store.Date(row, key) == DateTime.Today;

        private static bool InMonth(JsonObject row, string key, int month, int year) =>
            Store.Date(row, key) is { } d && d.Month == month && d.Year == year;

        private static JsonObject Clone(JsonObject row) => (JsonObject)row.DeepClone();

        /// <summary>System.Text.Json as stored: property names are written exactly as they are kept (no camelCase).</summary>
        private static IResult Json(JsonNode node) =>
            Results.Text(node.ToJsonString(WriteOptions), "application/json; charset=utf-8");

        private static readonly JsonSerializerOptions WriteOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>A JSON array of copies of the rows, each passed through fill (computed fields) first.</summary>
        private static IResult List(IEnumerable<JsonObject> rows, Action<JsonObject>? fill = null)
        {
            var array = new JsonArray(Store.NodeOptions);
            foreach (var row in rows)
            {
                var copy = Clone(row);
                fill?.Invoke(copy);
                array.Add(copy);
            }
            return Json(array);
        }
    }

    /// <summary>A host lifetime that does not take over Ctrl+C (the default ConsoleLifetime would).</summary>
    internal sealed class QuietLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
