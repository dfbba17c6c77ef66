// Tests of the REST client (Calnonia.API.Calnonia) against the publisher API stand-in run in-process.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Calnonia.DAL;
using Calnonia.DL;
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
		/// <summary>
		/// A per-process temporary folder where the server appends what it receives; every test in
		/// the run shares it, and it is removed when the process exits.
		/// </summary>
		public static readonly string Received = Path.Combine(Path.GetTempPath(), "calnonia-api-" + System.Environment.ProcessId);
		public static WebApplication App { get; private set; }
		public static string Url { get; private set; }

		/// <summary>
		/// Runs once, on the first use of any member: port 0 lets the system pick a free port, and
		/// App.Urls read after the start gives the address actually bound.
		/// </summary>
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
			// Climbs from the test binaries' folder to the one holding Calnonia.sln, so the server
			// finds the sample data wherever the tests are built.
			while (!File.Exists(Path.Combine(root, "Calnonia.sln")))
				root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
			App = PublisherApi.Program.Build(new[] { "--urls", url, "--data", Path.Combine(root, "stubs", "PublisherApi", "data"),
				"--received", Received, "--Logging:LogLevel:Default", "Warning" });
			App.StartAsync().Wait();
		}

		/// <summary>
		/// Used with Start to take the server down and bring it back at the same address, which the
		/// client has already been given.
		/// </summary>
		public static void Stop()
		{
			App.StopAsync().Wait();
			App.DisposeAsync().AsTask().Wait();
		}

		/// <summary>The items the server kept in received/<file>, one per line.</summary>
		public static List<Dictionary<string, string>> Kept(string file)
		{
			// A file the server has not written yet gives an empty list rather than an error.
			string path = Path.Combine(Received, file);
			return !File.Exists(path) ? new List<Dictionary<string, string>>()
				: File.ReadAllLines(path).Select(l => JsonSerializer.Deserialize<Dictionary<string, string>>(l)).ToList();
		}
	}

	public class ApiTests
	{
		/// <summary>
		/// A fresh tag per test instance lets a test find its own items among everything the shared
		/// received files hold from other tests.
		/// </summary>
		readonly string dir, tag = Guid.NewGuid().ToString("N");
		readonly int pub = ClientConstants.APIBasePublisherId;
		readonly API.Calnonia api;

		public ApiTests()
		{
			// Reading Url runs PublisherServer's static constructor, so the server is up and
			// CALNONIA_API_URL is set before the client below is created.
			Assert.NotNull(PublisherServer.Url);
			dir = TestSetup.FreshStore();
			api = new API.Calnonia();
		}

		[Fact]
		public void GetRoutesStoresRoutesAndCoverImages()
		{
			Assert.Equal(4, api.GetRoutes(true).Count);
			var stored = RouteManager.GetRoutes("All", "GBR").ToList();
			Assert.Equal(new[] { "1", "2", "3" }, stored.Select(r => r.id).OrderBy(i => i));
			foreach (Routes r in stored)
			{
				Assert.True(new FileInfo(r.ImagePath(false, false)).Length >= 512);
				Assert.Equal(PublisherServer.Url + "/packages/" + r.id + ".zip", r.url);
				Assert.False(r.downloaded);
			}

			// A route published anew gets its cover fetched again; the local stamp stays.
			Routes one = stored.Single(r => r.id == "1");
			string cover = one.ImagePath(false, false);
			byte[] image = File.ReadAllBytes(cover);
			// Zero bytes stand in for a stale cover, so getting the original bytes back shows a
			// new download.
			File.WriteAllBytes(cover, new byte[600]);
			one.published = "2000-01-01 00:00:00";
			CalnoniaDatabase.SaveItem(one);
			api.GetRoutes(true);
			Assert.Equal(image, File.ReadAllBytes(cover));
			Assert.Equal(one.published, RouteManager.GetRoute("1").published);
		}

		[Fact]
		public void ReportProblemWithAndWithoutPhoto()
		{
			string photo = Path.Combine(dir, "photo.png");
			File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3 });
			Assert.Equal(0, api.ReportProblem("1", "ann@example.org", "Ann", "Fallen tree " + tag, 52.2712, -3.5801, photo, true));
			// The second report names a photo that does not exist, with the last flag false, and
			// the server then keeps no image for it.
			Assert.Equal(0, api.ReportProblem("2", "", "", "Gate broken " + tag, 52.3, -3.51, Path.Combine(dir, "none.png"), false));

			var reports = PublisherServer.Kept("reports.jsonl");
			var withPhoto = reports.Single(k => k["comments"] == "Fallen tree " + tag);
			Assert.Equal(new[] { "1", "52.2712", "-3.5801", "Ann" }, new[] { withPhoto["route_id"], withPhoto["latitude"], withPhoto["longitude"], withPhoto["name"] });
			// The server saved the upload under the name it recorded in the image field, so its
			// bytes must equal the photo sent.
			Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(PublisherServer.Received, withPhoto["image"])));
			Assert.False(reports.Single(k => k["comments"] == "Gate broken " + tag).ContainsKey("image"));
		}

		[Fact]
		public void SearchRoutes_NearbyInACommaDecimalCulture()
		{
			var culture = CultureInfo.CurrentCulture;
			try
			{
				// German formatting writes decimals with a comma, while the server parses the
				// query's coordinates with the invariant culture; only route 4 matching shows they
				// arrived as meant.
				CultureInfo.CurrentCulture = new CultureInfo("de-DE");
				Assert.Equal(new[] { "4" }, api.SearchRoutes(pub, "", true, -3.6, 52.905).Select(r => r.id)); // by Bala
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void GetRouteAndGetAPIResponse()
		{
			Route route = api.GetRoute("2");
			Assert.Equal(2, route.id);
			Assert.Equal("Elan Valley Cycle Trail", route.properties.name);
			Assert.Equal(new List<double> { -3.511, 52.301 }, route.geometry.coordinates[0][0]);
			// An unknown id gets a 404 from the server, which the client turns into a Route
			// without properties.
			Assert.Null(api.GetRoute("99").properties);

			string url = string.Format(Constants.APIBaseRoutes, pub);
			Assert.Equal("Cwmdeuddwr Hills Ride", api.GetAPIResponse<List<Routes>>(url).Single(r => r.id == "3").name);
			Assert.Empty(api.GetAPIResponse<List<Routes>>(url, true)); // no credentials: refused
		}

		[Fact]
		public void ErrorValuesWhenTheServerRefusesOrIsNotThere()
		{
			string guid, url = string.Format(Constants.APIBaseRoutes, pub);
			// Fetching once while the server answers puts languages and routes into the store,
			// which the calls below fall back on.
			api.GetPublisherLanguages(true);
			api.GetRoutes(true);

			// The middleware builds the expected credentials from configuration on every request,
			// so this makes the client's requests get 401 until the value is set back to null and
			// the default applies again.
			PublisherServer.App.Configuration["ApiPassword"] = "changed";
			try
			{
				Assert.Equal(0, api.Register("r" + tag, "Pixel", "REL", 0, 0, out guid));
				Assert.Empty(api.GetRoutes(true));
				Assert.Empty(api.SearchRoutes(pub, "elan", false, 0, 0));
				Assert.Equal(2, api.GetPublisherLanguages(true).Count); // the stored ones
				Assert.Null(api.GetRoute("1").properties);
				Assert.Equal(2, api.RateRoute("1", "", "refused " + tag, 1, 1, "7"));
				Assert.Equal(1, api.ReportProblem("1", "", "", "refused " + tag, 0, 0, "", false));
				Assert.DoesNotContain(PublisherServer.Kept("ratings.jsonl"), k => k["comments"] == "refused " + tag);
			}
			finally { PublisherServer.App.Configuration["ApiPassword"] = null; }

			// With the server stopped the connection itself fails; the same error values are
			// expected, and the finally block restarts the server on its old address for the tests
			// that follow.
			PublisherServer.Stop();
			try
			{
				Assert.Equal(0, api.Register("s" + tag, "Pixel", "REL", 0, 0, out guid));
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
