// Stands in for the publisher's REST server that Calnonia.API.Calnonia calls: answers the routes
// Constants names from the sample data folder, builds route packages and keeps what it receives.
using System.Globalization;
using System.IO.Compression;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace PublisherApi;

public static class Program
{
	public static void Main(string[] args) => Build(args).Run();

	/// <summary>Settings: --urls, --data DIR, --received DIR, --ApiUser, --ApiPassword.</summary>
	public static WebApplication Build(string[] args)
	{
		var app = WebApplication.CreateBuilder(args).Build();
		var config = app.Configuration;
		string root = app.Environment.ContentRootPath;
		string data = config["data"] ?? Path.Combine(root, "data");
		string received = config["received"] ?? Path.Combine(root, "received");
		Directory.CreateDirectory(received);
		var store = new object();
		string[] kinds = { "", "download", "gps", "social" };
		var plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Basic auth as the client sends it; the anonymous routes, packages and covers need none.
		app.Use(async (ctx, next) =>
		{
			string path = ctx.Request.Path.Value ?? "";
			string expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(
				(config["ApiUser"] ?? "webuser") + ":" + (config["ApiPassword"] ?? "YOUR_API_PASSWORD")));
			if (path.StartsWith("/api/") && !path.StartsWith("/api/anon_") && ctx.Request.Headers.Authorization != expected)
				ctx.Response.StatusCode = 401;
			else
				await next();
		});

		string Base(HttpContext ctx) => ctx.Request.Scheme + "://" + ctx.Request.Host;
		IResult Json(JsonNode node) => Results.Text(node.ToJsonString(plain), "application/json");
		JsonNode Read(string file) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, file)));

		// Appends one received item (form fields plus extras) as a JSON line to received/<file>.
		async Task<int> Keep(HttpContext ctx, string file, params (string, string)[] extra)
		{
			var form = await ctx.Request.ReadFormAsync();
			var item = new Dictionary<string, string> { ["time"] = DateTime.UtcNow.ToString("o") };
			foreach (var f in form) item[f.Key] = f.Value.ToString();
			foreach (var (k, v) in extra) item[k] = v;
			lock (store)
			{
				int n = File.Exists(Path.Combine(received, file)) ? File.ReadAllLines(Path.Combine(received, file)).Length + 1 : 1;
				var image = form.Files.GetFile("image");
				if (image != null)
				{
					item["image"] = $"report{n}_{Path.GetFileName(image.FileName)}";
					using var fs = File.Create(Path.Combine(received, item["image"]));
					image.CopyTo(fs);
				}
				File.AppendAllText(Path.Combine(received, file), JsonSerializer.Serialize(item, plain) + "\n");
				return n;
			}
		}

		// A route package: every file under data/routes/{id}, so it unpacks to OEBPS/... in the route's folder.
		byte[] Package(string id)
		{
			string dir = Path.Combine(data, "routes", id);
			if (!Directory.Exists(dir)) return null;
			using var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create))
				foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Order())
					zip.CreateEntryFromFile(file, Path.GetRelativePath(dir, file).Replace('\\', '/'));
			return ms.ToArray();
		}

		// The route list with server addresses filled in from the request.
		JsonArray Routes(HttpContext ctx)
		{
			var routes = Read("routes.json").AsArray();
			foreach (var r in routes)
			{
				string id = (string)r["id"];
				byte[] zip = Package(id);
				r["url"] = zip == null ? "" : $"{Base(ctx)}/packages/{id}.zip";
				r["filesize"] = zip?.Length ?? 0;
				r["cover_image"] = $"{Base(ctx)}/covers/{(string)r["cover_image"]}";
			}
			return routes;
		}

		app.MapPost("/api/registerdevice/{publisher}/", async (HttpContext ctx, string publisher) =>
		{
			int id;
			lock (store)
			{
				string counter = Path.Combine(received, "lastid.txt");
				id = (File.Exists(counter) ? int.Parse(File.ReadAllText(counter)) : 1) + 1;
				File.WriteAllText(counter, id.ToString());
			}
			await Keep(ctx, "registrations.jsonl", ("id", id.ToString()), ("publisher", publisher));
			return Json(new JsonObject { ["id"] = id });
		});

		app.MapGet("/api/publisherlangs/{publisher}/", () => Json(Read("languages.json")));
		app.MapGet("/api/publisherhomepage/{publisher}/", () => Json(Read("homepages.json")));

		app.MapGet("/api/routes/{publisher}/", (HttpContext ctx) =>
		{
			var q = ctx.Request.Query;
			IEnumerable<JsonNode> routes = Routes(ctx).ToList();
			if (q.ContainsKey("search"))
			{
				string text = q["searchtext"].ToString();
				routes = routes.Where(r => ((string)r["name"]).Contains(text, StringComparison.OrdinalIgnoreCase));
				if (double.TryParse(q["longitude"], CultureInfo.InvariantCulture, out double lng)
					&& double.TryParse(q["latitude"], CultureInfo.InvariantCulture, out double lat)
					&& double.TryParse(q["distance"], CultureInfo.InvariantCulture, out double miles))
					routes = routes.Where(r => Miles(lng, lat, D(r["start_pt_lng"]), D(r["start_pt_lat"])) <= miles);
			}
			return Json(new JsonArray(routes.Select(r => r.DeepClone()).ToArray()));
		});

		// The trail map's layer: each route's start point with its id, name and category.
		app.MapGet("/api/anon_routes/{publisher}/", (HttpContext ctx) => Json(new JsonObject
		{
			["type"] = "FeatureCollection",
			["features"] = new JsonArray(Routes(ctx).Select(r => (JsonNode)new JsonObject
			{
				["type"] = "Feature",
				["id"] = (string)r["id"],
				["geometry"] = new JsonObject
				{
					["type"] = "Point",
					["coordinates"] = new JsonArray(D(r["start_pt_lng"]), D(r["start_pt_lat"]))
				},
				["properties"] = new JsonObject { ["id"] = (string)r["id"], ["name"] = (string)r["name"], ["category"] = (string)r["category"] }
			}).ToArray())
		}));

		// One route: the route.json of its package.
		app.MapGet("/api/route/{id:int}/", (int id) =>
		{
			string file = Path.Combine("routes", id.ToString(), "OEBPS", "json", "route.json");
			return File.Exists(Path.Combine(data, file)) ? Json(Read(file)) : Results.NotFound();
		});

		app.MapPost("/api/routerating/{id}/", async (HttpContext ctx, string id) =>
			Results.Created($"/api/routerating/{id}/{await Keep(ctx, "ratings.jsonl", ("route", id))}", null));

		app.MapPost("/api/reportobstacle/", async Task<IResult> (HttpContext ctx) =>
			Results.Created($"/api/reportobstacle/{await Keep(ctx, "reports.jsonl")}", null));

		app.MapPost("/api/device_analytics/{publisher}/{kind:int}/", async (HttpContext ctx, string publisher, int kind) =>
			kind < 1 || kind > 3 ? Results.NotFound()
				: Results.Created($"/api/device_analytics/{publisher}/{kind}/{await Keep(ctx, $"analytics_{kinds[kind]}.jsonl", ("kind", kind.ToString()))}", null));

		app.MapGet("/packages/{id:int}.zip", (int id) =>
			Package(id.ToString()) is byte[] zip ? Results.File(zip, "application/zip", id + ".zip") : Results.NotFound());

		// Cover images; the ?width= the client asks for is ignored.
		app.MapGet("/covers/{name}", (string name) =>
		{
			string file = Path.Combine(data, "covers", Path.GetFileName(name));
			return File.Exists(file) ? Results.File(File.ReadAllBytes(file), "image/png") : Results.NotFound();
		});
		return app;
	}

	static double D(JsonNode n) => double.Parse((string)n, CultureInfo.InvariantCulture);

	/// <summary>Great-circle distance in miles.</summary>
	static double Miles(double lng1, double lat1, double lng2, double lat2)
	{
		double r = Math.PI / 180, dLat = (lat2 - lat1) * r, dLng = (lng2 - lng1) * r;
		double a = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1 * r) * Math.Cos(lat2 * r) * Math.Pow(Math.Sin(dLng / 2), 2);
		return 3958.8 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
	}
}
