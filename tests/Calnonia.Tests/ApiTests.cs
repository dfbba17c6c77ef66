// Tests of the REST client (Calnonia.API.Calnonia) against the publisher API stand-in run in-process.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Calnonia.DAL;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Calnonia.Tests
{
	/// <summary>
	/// The publisher API stand-in (stubs/PublisherApi), started once per test run on a free loopback
	/// port; CALNONIA_API_URL points at it, so touch Url before anything reads Constants.
	/// </summary>
	public static class PublisherServer
	{
		public static readonly string Received = Path.Combine(Path.GetTempPath(), "calnonia-api-" + System.Environment.ProcessId);
		public static WebApplication App { get; private set; }
		public static string Url { get; private set; }

		static PublisherServer()
		{
			Start("http://127.0.0.1:0");
			Url = App.Urls.First();
			System.Environment.SetEnvironmentVariable("CALNONIA_API_URL", Url);
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(Received, true); } catch { } };
		}

		public static void Start(string url)
		{
			string root = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(root, "Calnonia.sln")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			App = PublisherApi.Program.Build(new[] { "--urls", url, "--data", Path.Combine(root, "stubs", "PublisherApi", "data"),
				"--received", Received, "--Logging:LogLevel:Default", "Warning" });
			App.StartAsync().Wait();
		}

		public static void Stop()
		{
			App.StopAsync().Wait();
			App.DisposeAsync().AsTask().Wait();
		}

		/// <summary>The items the server kept in received/<file>, one per line.</summary>
		public static List<Dictionary<string, string>> Kept(string file)
		{
			string path = Path.Combine(Received, file);
			return !File.Exists(path) ? new List<Dictionary<string, string>>()
				: File.ReadAllLines(path).Select(l => JsonSerializer.Deserialize<Dictionary<string, string>>(l)).ToList();
		}
	}

	public class ApiTests
	{
		readonly string dir, tag = Guid.NewGuid().ToString("N");
		readonly int pub = ClientConstants.APIBasePublisherId;
		readonly API.Calnonia api;

		public ApiTests()
		{
			Assert.NotNull(PublisherServer.Url);
			dir = TestSetup.FreshStore();
			api = new API.Calnonia();
		}

		[Fact]
		public void RegisterGivesEachDeviceANewIdAbove1()
		{
			string guid;
			int a = api.Register("a" + tag, "Pixel", "REL", 52.3f, -3.5f, out guid);
			int b = api.Register("b" + tag, "Pixel", "REL", 52.3f, -3.5f, out guid);
			Assert.True(a > 1 && b > 1 && a != b);
			Assert.Equal("", guid);
			Assert.Contains(PublisherServer.Kept("registrations.jsonl"), k => k["deviceId"] == "b" + tag && k["id"] == b.ToString() && k["deviceType"] == "Pixel");
		}

		[Fact]
		public void LanguagesAndHomepagesAreStored()
		{
			Assert.Equal(new[] { "GBR", "CYM" }, api.GetPublisherLanguages(true).Select(l => l.ISO3DigitCode));
			Assert.Equal(2, DataManager.GetPublisherLanguageBy3DigitCode("CYM").sequence);

			api.GetPublisherHomePages();
			var pages = DataManager.GetPublisherHomepages().OrderBy(h => h.sequence).ToList();
			Assert.Equal(new[] { 1, 2 }, pages.Select(h => h.id));
			Assert.Contains("Polygon", pages[0].area);
			Assert.Contains("Cwm Elan", pages[0].description_language_2);
			Assert.Equal(1, PublisherHomepageManager.GetNearestHomepage(-3.55, 52.30).id);
		}

		[Fact]
		public void GetRoutesStoresRoutesAndCoverImages()
		{
			Assert.Equal(4, api.GetRoutes(true).Count);
			var stored = RouteManager.GetRoutes("All", "GBR").ToList();
			Assert.Equal(new[] { "1", "2", "3" }, stored.Select(r => r.id).OrderBy(i => i));
			Assert.Equal("1", RouteManager.GetRoutes("Walks", "GBR").Single().id);
			Assert.Equal("3", RouteManager.GetRoutes("HorseRiding", "GBR").Single().id);
			foreach (Routes r in stored)
			{
				Assert.True(new FileInfo(r.ImagePath(false, false)).Length >= 512);
				Assert.Equal(PublisherServer.Url + "/packages/" + r.id + ".zip", r.url);
				Assert.False(r.downloaded);
			}
		}

		[Fact]
		public async Task PackagesUnpackIntoWhatTheCoreReads()
		{
			api.GetRoutes(true);
			foreach (Routes r in RouteManager.GetRoutes("All", "GBR"))
				using (var zip = await new HttpClient().GetStreamAsync(r.url))
					ZipFile.ExtractToDirectory(zip, r.HomePath);
			Routes walk = RouteManager.GetRoute("1");
			Assert.Equal("Elan Valley Reservoir Walk", RouteManager.GetRouteData("1").properties.name);
			Assert.Equal(new[] { "straight", "left", "right", "straight" }, walk.Waypoints.GetAllProperties().Select(w => w.direction));
			Assert.True(File.Exists(Path.Combine(walk.ResourcePath, walk.Waypoints.features[0].properties.inward_photo)));
			Assert.Equal("1", DataManager.JSONObject<Features>(Path.Combine(walk.JsonPath, Constants.JSONFeatures)).GetAllProperties()[0].question);
			Assert.Equal(new[] { true, false }, DataManager.JSONObject<Promos>(Path.Combine(walk.JsonPath, Constants.JSONPromos)).GetAllProperties().Select(p => p.IsActive));
			Assert.Equal(2, DataManager.JSONObject<List<QuizQuestion>>(Path.Combine(walk.JsonPath, Constants.JSONQuestions))[1].correct_answer);
			Assert.Equal(2, DataManager.JSONObject<List<Chapter>>(Path.Combine(walk.JsonPath, Constants.JSONChapters)).Count);
			foreach (Audio a in DataManager.JSONObject<List<Audio>>(Path.Combine(walk.JsonPath, Constants.JSONAudio)))
				Assert.True(File.Exists(Path.Combine(walk.ResourcePath, "audio", a.filename)));
			Assert.Equal(12, DataManager.JSONObject<List<SeldebexBeacon>>(Path.Combine(walk.JsonPath, Constants.JSONBeacons))[0].relatedWaypointId);
			Assert.Empty(DataManager.JSONObject<List<Chapter>>(Path.Combine(RouteManager.GetRoute("3").JsonPath, Constants.JSONChapters)));
		}

		[Fact]
		public void SearchRoutesByTextAndNearby()
		{
			Assert.Equal(new[] { "1", "2" }, api.SearchRoutes(pub, "ELAN", false, 0, 0).Select(r => r.id));
			Assert.Equal(3, api.SearchRoutes(pub, "", true, -3.52, 52.30).Count);
			Assert.Equal("2", api.SearchRoutes(pub, "cycle", true, -3.52, 52.30).Single().id);
			Assert.Empty(api.SearchRoutes(pub, "", true, -3.18, 51.48)); // Cardiff, over 25 miles away
			Assert.Empty(api.SearchRoutes(pub, "nowhere", false, 0, 0));
		}

		[Fact]
		public void RatingAndAnalyticsReachTheServer()
		{
			Assert.Equal(0, api.RateRoute("1", "ann@example.org", "Lovely " + tag, 2.5f, 3, "7"));
			Assert.Equal(0, api.AnalyticsTrailDownloaded("2", tag));
			Assert.Equal(0, api.AnalyticsSocial("1", tag, (int)Constants.AnalyticsSocial.tw));
			Assert.Equal(0, api.AnalyticsTrailGPSUpload(tag, new List<string> { "{\"type\":\"Point\",\"coordinates\":[-3.57,52.27]}" }));

			var rating = PublisherServer.Kept("ratings.jsonl").Single(k => k["comments"] == "Lovely " + tag);
			Assert.Equal(new[] { "1", "3", "ann@example.org", "7" }, new[] { rating["route"], rating["rating"], rating["email"], rating["deviceid"] });
			Assert.Equal("2", PublisherServer.Kept("analytics_download.jsonl").Single(k => k["device_id"] == tag)["trail_id"]);
			Assert.Equal("2", PublisherServer.Kept("analytics_social.jsonl").Single(k => k["device_id"] == tag)["social_type"]);
			var track = JsonSerializer.Deserialize<List<string>>(PublisherServer.Kept("analytics_gps.jsonl").Single(k => k["device_id"] == tag)["geojsonArray"]);
			Assert.Contains("52.27", track.Single());
		}

		[Fact]
		public void ReportProblemWithAndWithoutPhoto()
		{
			string photo = Path.Combine(dir, "photo.png");
			File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
			Assert.Equal(0, api.ReportProblem("1", "ann@example.org", "Ann", "Fallen tree " + tag, 52.2712, -3.5801, photo, true));
			Assert.Equal(0, api.ReportProblem("2", "", "", "Gate broken " + tag, 52.3, -3.51, Path.Combine(dir, "none.png"), false));

			var reports = PublisherServer.Kept("reports.jsonl");
			var withPhoto = reports.Single(k => k["comments"] == "Fallen tree " + tag);
			Assert.Equal(new[] { "1", "52.27", "-3.58", "Ann" }, new[] { withPhoto["route_id"], withPhoto["latitude"], withPhoto["longitude"], withPhoto["name"] });
			Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(PublisherServer.Received, withPhoto["image"])));
			Assert.False(reports.Single(k => k["comments"] == "Gate broken " + tag).ContainsKey("image"));
		}

		[Fact]
		public void GetRouteAndGetAPIResponse()
		{
			Route route = api.GetRoute("2");
			Assert.Equal(2, route.id);
			Assert.Equal("Elan Valley Cycle Trail", route.properties.name);
			Assert.Equal(new List<double> { -3.511, 52.301 }, route.geometry.coordinates[0][0]);
			Assert.Null(api.GetRoute("99").properties);

			string url = string.Format(Constants.APIBaseRoutes, pub);
			Assert.Equal("Cwmdeuddwr Hills Ride", api.GetAPIResponse<List<Routes>>(url).Single(r => r.id == "3").name);
			Assert.Empty(api.GetAPIResponse<List<Routes>>(url, true)); // no credentials: refused
		}

		[Fact]
		public void ErrorValuesWhenTheServerRefusesOrIsNotThere()
		{
			string guid, url = string.Format(Constants.APIBaseRoutes, pub);
			api.GetPublisherLanguages(true);
			api.GetRoutes(true);

			PublisherServer.App.Configuration["ApiPassword"] = "changed";
			try
			{
				Assert.Equal(1, api.Register("r" + tag, "Pixel", "REL", 0, 0, out guid));
				Assert.Empty(api.GetRoutes(true));
				Assert.Empty(api.SearchRoutes(pub, "elan", false, 0, 0));
				Assert.Equal(2, api.GetPublisherLanguages(true).Count); // the stored ones
				Assert.Null(api.GetRoute("1").properties);
				Assert.Equal(0, api.RateRoute("1", "", "refused " + tag, 1, 1, "7")); // an HTTP error counts as sent
				Assert.Equal(1, api.ReportProblem("1", "", "", "refused " + tag, 0, 0, "", false));
				Assert.DoesNotContain(PublisherServer.Kept("ratings.jsonl"), k => k["comments"] == "refused " + tag);
			}
			finally { PublisherServer.App.Configuration["ApiPassword"] = null; }

			PublisherServer.Stop();
			try
			{
				Assert.Equal(1, api.Register("s" + tag, "Pixel", "REL", 0, 0, out guid));
				Assert.Empty(api.GetRoutes(true));
				Assert.Empty(api.GetAPIResponse<List<Routes>>(url));
				Assert.Equal(2, api.GetPublisherLanguages(true).Count);
				Assert.Equal(2, api.RateRoute("1", "", "", 1, 1, "7"));
				Assert.Equal(2, api.AnalyticsTrailDownloaded("1", tag));
				Assert.Equal(2, api.AnalyticsSocial("1", tag, 1));
				Assert.Equal(2, api.AnalyticsTrailGPSUpload(tag, new List<string>()));
				Assert.Equal(1, api.ReportProblem("1", "", "", "", 0, 0, "", false));
				api.GetPublisherHomePages();
				Assert.Empty(DataManager.GetPublisherHomepages());
			}
			finally { PublisherServer.Start(PublisherServer.Url); }
			Assert.Equal(3, RouteManager.GetRoutes("All", "GBR").Count()); // kept through both failures
		}
	}
}
