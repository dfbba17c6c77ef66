// Jobs 1-13 and 19-24 of JOBS.md run on the device's host runtime against the in-process publisher
// server, the app started as the device starts it; then the rules and error paths they rest on.
// Job 26 (the REST client) is ApiTests'.
using System;
using System.IO;
using System.Linq;
using Calnonia.BL.Managers;
using Calnonia.DAL;
using Xunit;
using static Calnonia.Tests.TestSetup;

namespace Calnonia.Tests
{
	/// <summary>
	/// Each test drives a simulated phone through TestSetup's Start, TrailList and TrailMap helpers
	/// and reads the text Screen returns, matching lines such as "activity: ...", "js: ...", "&gt;
	/// toast: ..." and "dialog: ...". All tests share one in-process PublisherServer. A test that
	/// stops it or swaps its data restarts it at the same Url in finally. Server records are
	/// filtered to this phone because earlier phones in the process leave theirs too.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// Read afresh each time from the stored settings; the server keeps this number, as text,
		/// as the phone's device id.
		/// </summary>
		static string InstallId { get { return SettingsManager.GetSettings().InstallId.ToString(); } }

		/// <summary>What the server kept from this phone in the given file.</summary>
		static string[] Kept(string file, string key)
		{
			string id = InstallId;
			// Some server files name the key device_id and others deviceid, so each record is
			// checked for whichever it has; results keep file order.
			return PublisherServer.Kept(file).Where(k => (k.ContainsKey("device_id") ? k["device_id"] : k["deviceid"]) == id).Select(k => k[key]).ToArray();
		}

		/// <summary>Runs body while the server answers from a copy of its sample data changed by edit.</summary>
		static void OtherData(Action<string> edit, Action body)
		{
			// Copies the whole sample data tree, keeping relative paths, into a new folder under
			// Received so the shared sample data is never changed.
			string from = PublisherServer.App.Configuration["data"], data = Path.Combine(PublisherServer.Received, Guid.NewGuid().ToString("N"));
			foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				// File.Copy does not create missing folders, so each file's folder is made first.
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, Path.GetRelativePath(from, f))));
				File.Copy(f, Path.Combine(data, Path.GetRelativePath(from, f)));
			}
			edit(data);
			// The shared server is stopped so the second app can listen at the same Url; the phone
			// needs no change to reach it.
			PublisherServer.Stop();
			var app = PublisherApi.Program.Build(new[] { "--urls", PublisherServer.Url, "--data", data, "--received", PublisherServer.Received, "--Logging:LogLevel:Default", "Warning" });
			app.StartAsync().Wait();
			try { body(); }
			finally
			{
				// Stopping, disposing and restarting run even if body throws, so later tests get
				// the shared server and its unchanged data back.
				app.StopAsync().Wait();
				app.DisposeAsync().AsTask().Wait();
				PublisherServer.Start(PublisherServer.Url);
			}
		}

		/// <summary>Makes the trail list's refresh from the server due, as an hour after the last one.</summary>
		static void RefreshDue()
		{
			var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context).Edit();
			// Stores the last refresh as a UTC file time 61 minutes ago, a minute past the hour,
			// and Commit writes it before the next screen reads it.
			prefs.PutLong("lastupdate", DateTime.Now.AddMinutes(-61).ToFileTimeUtc());
			prefs.Commit();
		}

		static void Replace(string file, string from, string to)
		{
			// A plain string replace over the whole file; if from does not occur, the file stays
			// as it was and the test's own assertions catch it.
			File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
		}

		// ---- one test a job

		[Fact]
		public void StartUp_RegistersStoresThePublishersDataAndAsksForTermsFirst()
		{
			using var phone = Start();
			// A first start registers and loads the publisher's data before showing the terms.
			Assert.StartsWith("activity: Terms", Screen(phone));
			var settings = SettingsManager.GetSettings();
			Assert.True(settings.InstallId > 1);
			// The server keeps the registration under the install GUID and the numeric id, with
			// the fix the phone started at.
			Assert.Contains(PublisherServer.Kept("registrations.jsonl"), k => k["deviceId"] == settings.InstallGuid && k["id"] == InstallId && k["lat"] == "52.27" && k["lo"] == "-3.575");
			Assert.Equal(new[] { "GBR", "CYM" }, DataManager.GetPublisherLanguages().OrderBy(l => l.sequence).Select(l => l.ISO3DigitCode));
			Assert.Equal(new[] { 1, 2 }, DataManager.GetPublisherHomepages().Select(h => h.id).OrderBy(i => i));
			var routes = RouteManager.GetRoutes("All", "GBR").ToList();
			Assert.Equal(new[] { "1", "2", "3" }, routes.Select(r => r.id).OrderBy(i => i));
			// Every route's image is on disk after start-up.
			Assert.All(routes, r => Assert.True(File.Exists(r.ImagePath(false, false))));
			// The termsAgreed call stands in for the page's agree button and leads to the
			// homepage.
			Assert.StartsWith("activity: HomepageActivity", Screen(phone, "js termsAgreed 0"));
		}

		[Fact]
		public void StartUp_AFailedRegistrationIsRetriedOrLeavesTheRegisterButton()
		{
			// Stopping the server before Start makes registration fail, which brings up the retry
			// dialog.
			PublisherServer.Stop();
			Calnonia.Device.Phone phone;
			string s;
			try
			{
				phone = Start();
				Assert.Contains("dialog: Alert / RegRetry [yes: Yes] [no: No]", Screen(phone));
				Assert.Contains("dialog: Alert / RegRetry [yes: Yes] [no: No]", Screen(phone, "dialog yes")); // tried again, failed again
				s = Screen(phone, "dialog no");
			}
			finally { PublisherServer.Start(PublisherServer.Url); }
			// The server is restarted before the phone is used again, since tapping Register needs
			// it; phone is declared outside the try so this using can dispose it.
			using (phone)
			{
				Assert.StartsWith("activity: SplashActivity", s);
				Assert.Contains("btnRegister Button \"Register\"\n", s);
				Assert.Contains("The app needs to register with the server before it can be used.", s);
				Assert.StartsWith("activity: Terms", Screen(phone, "tap btnRegister"));
				Assert.True(SettingsManager.GetSettings().InstallId > 1);
			}
		}

		[Fact]
		public void StartUp_PublisherWithoutHomepagesOpensTheTrailListAfterTheTerms()
		{
			// A homepage file with an empty feature list leaves the publisher with no homepages.
			OtherData(data => File.WriteAllText(Path.Combine(data, "homepages.json"), "{\"type\": \"FeatureCollection\", \"features\": []}"), () =>
			{
				using var phone = Start("-3.53 52.45"); // north of the Elan routes: 3, 2, 1 nearest first
				string s = Screen(phone);
				Assert.StartsWith("activity: Terms", s);
				// The terms screen already lists HomeScreen as started, and agreeing opens it
				// instead of a homepage.
				Assert.Contains("> started: HomeScreen", s);
				s = Screen(phone, "js termsAgreed 0");
				Assert.StartsWith("activity: HomeScreen", s);
				// Reads each row's route number from its image name, in screen order.
				Assert.Equal(new[] { "3", "2", "1" }, System.Text.RegularExpressions.Regex.Matches(s, @"img:route(\d)").Select(m => m.Groups[1].Value));
			});
		}

		[Fact]
		public void Terms_AgreementIsStoredAndLaterStartsSkipThem()
		{
			string dir;
			using (var phone = Start())
			{
				string s = Screen(phone);
				Assert.Contains("js: setLanguageVariables({\"iAgree\":\"I agree\"})", s);
				Assert.False(SettingsManager.GetSettings().TermsAgreed);
				Assert.StartsWith("activity: HomepageActivity", Screen(phone, "js termsAgreed 0"));
				Assert.True(SettingsManager.GetSettings().TermsAgreed);
				// The data folder is kept so the second start reuses this phone's stored settings.
				dir = phone.DataDir;
			}
			// Starting over the same folder skips the terms, and the server holds one registration
			// for this GUID, so the phone did not register again.
			using (var phone = Start(Elan, dir))
			{
				string s = Screen(phone);
				Assert.StartsWith("activity: HomepageActivity", s);
				Assert.DoesNotContain("Terms", s);
				Assert.Single(PublisherServer.Kept("registrations.jsonl"), k => k["deviceId"] == SettingsManager.GetSettings().InstallGuid);
			}
		}

		[Fact]
		public void Homepage_NearestTheFixIsShownAndOpensTheTrailList()
		{
			using var phone = Start("-3.53 52.45"); // Llanidloes, the second homepage's area
			string s = Screen(phone, "js termsAgreed 0");
			Assert.Contains("js: populate({\"id\":2,", s);
			Assert.Contains("Market town trails by the River Severn.", s);
			Assert.Contains("{\"trailList\":\"Trail list\"});", s);
			// The trailList call from the homepage page opens the trail list.
			Assert.StartsWith("activity: HomeScreen", Screen(phone, "js trailList 2"));
		}

		[Fact]
		public void TrailList_NearestFirstWithEachRowsDetailsAndRefreshedWhenDue()
		{
			using var phone = TrailList("-3.56 52.33"); // route 3's start
			string s = Screen(phone);
			// IndexOf order checks that rows follow distance from the fix: route 3, then the cycle
			// trail, then the reservoir walk.
			Assert.True(s.IndexOf("| Cwmdeuddwr Hills Ride |") < s.IndexOf("| Elan Valley Cycle Trail |"));
			Assert.True(s.IndexOf("| Elan Valley Cycle Trail |") < s.IndexOf("| Elan Valley Reservoir Walk |"));
			Assert.Contains("[0] img:route3.png 250x250 | Cwmdeuddwr Hills Ride | Horse riding / 12km \\ 7.5m \\ 180 minutes / Difficulty:Hard / Download: 0MB | img:drawable/star1 | img:drawable/fogweather | img:drawable/refresh_icon", s);
			// a route whose image is gone still gets its rating and weather
			File.Delete(Directory.GetFiles(Android.OS.Environment.DataRoot, "route3.png", SearchOption.AllDirectories).Single());
			// Reopening the list renders the row without its image but otherwise unchanged.
			Assert.Contains("[0] Cwmdeuddwr Hills Ride | Horse riding / 12km \\ 7.5m \\ 180 minutes / Difficulty:Hard / Download: 0MB | img:drawable/star1 | img:drawable/fogweather | img:drawable/refresh_icon", Screen(phone, "menu menu_trails"));

			OtherData(data => Replace(Path.Combine(data, "routes.json"), "Elan Valley Cycle Trail", "Rhayader Cycle Trail"), () =>
			{
				Assert.Contains("| Elan Valley Cycle Trail |", Screen(phone, "menu menu_trails")); // refreshed a moment ago
				RefreshDue();
				s = Screen(phone, "menu menu_trails");
				// Once due, opening the list fetches the server's routes again and replaces the
				// stored name.
				Assert.Contains("| Rhayader Cycle Trail |", s);
				Assert.DoesNotContain("Elan Valley Cycle Trail", s);
			});
		}

		[Fact]
		public void DownloadTrail_LoadsThePackageReportsItAndOpensTheRoute_ThenOpensAtOnce()
		{
			using var phone = TrailList();
			// Tapping a row not yet downloaded fetches its package and opens the route.
			Assert.StartsWith("activity: RouteScreen", Screen(phone, "item routeListView 0"));
			var route = RouteManager.GetRoute("1");
			Assert.True(route.downloaded);
			Assert.True(File.Exists(Path.Combine(route.JsonPath, "route.json")));
			Assert.Equal("Elan Valley Reservoir Walk", RouteManager.GetAllRouteProperties("1").Single().name);
			// Every kind of row in the package is stored for route 1: waypoints, features, promos,
			// chapters, quiz questions, audio and beacons.
			Assert.Equal(new[] { 11, 12, 13, 14 }, WaypointManager.GetAllWaypointProperties("1").Select(w => w.id).OrderBy(i => i));
			Assert.Equal(2, DataManager.GetFeaturesForRoute("1").Count());
			Assert.Equal(2, DataManager.GetPromos("1").Count());
			Assert.Equal(2, DataManager.GetChaptersForRoute("1").Count());
			Assert.Equal(2, DataManager.GetQuizQuestionsForRoute("1").Count());
			Assert.Equal(2, DataManager.GetAudioForRoute("1").Count());
			Assert.NotEmpty(DataManager.GetBeaconsForTrail(1));
			// The server records one download for this phone.
			Assert.Equal(new[] { "1" }, Kept("analytics_download.jsonl", "trail_id"));

			// The refresh clears the route properties; they are loaded from the package on disk.
			RefreshDue();
			string s = Screen(phone, "menu menu_trails", "network off", "item routeListView 0");
			// phone.Do runs a command without reading the screen; the network is back on before
			// the assertions.
			phone.Do("network on");
			Assert.StartsWith("activity: RouteScreen", s);
			Assert.Equal("Elan Valley Reservoir Walk", RouteManager.GetAllRouteProperties("1").Single().name);
			// Still one download record: opening from disk downloads nothing.
			Assert.Equal(new[] { "1" }, Kept("analytics_download.jsonl", "trail_id"));
		}

		[Fact]
		public void RoutePage_ShowsTheRouteAndBackTwiceReturnsToTheTrailList()
		{
			using var phone = TrailList();
			string s = Screen(phone, "item routeListView 0");
			// The route id reaches the page as a string, and the page gets the package folder as
			// the base for its files.
			Assert.Contains("js: populate({\"id\":\"1\",\"name\":\"Elan Valley Reservoir Walk\",", s);
			Assert.Contains("/routes/1/OEBPS/',{\"stopAudio\":\"Stop audio\"", s);
			Assert.Contains("js: updateFavBadge(false);", s);
			s = Screen(phone, "back");
			// The first back stays on the route and only shows a toast; the second goes to the
			// trail list.
			Assert.StartsWith("activity: RouteScreen", s);
			Assert.Contains("> toast: Press back again for the trail list", s);
			Assert.StartsWith("activity: HomeScreen", Screen(phone, "back"));
		}

		[Fact]
		public void Favourites_ToggleAddsThenRemovesAndTheListHoldsTheFavourites()
		{
			using var phone = TrailList();
			string s = Screen(phone, "item routeListView 0", "js favourite 1");
			Assert.Contains("> toast: Added to favourites", s);
			// The text before the drawer dump must end with the badge call, so the latest badge
			// state is true.
			Assert.EndsWith("js: updateFavBadge(true);", s.Split("\n  left_drawer")[0]);
			// Drawer item 1 is the favourites list, shown on HomeScreen with only the favourite
			// route.
			s = Screen(phone, "drawer 1");
			Assert.StartsWith("activity: HomeScreen", s);
			Assert.Single(s.Split('\n'), l => l.Contains("img:route"));
			Assert.Contains("| Elan Valley Reservoir Walk |", s);

			s = Screen(phone, "item routeListView 0");
			Assert.Contains("js: updateFavBadge(true);", s);
			s = Screen(phone, "js favourite 1");
			Assert.Contains("> toast: Removed from favourites", s);
			Assert.EndsWith("js: updateFavBadge(false);", s.Split("\n  left_drawer")[0]);
			s = Screen(phone, "menu menu_favourites");
			Assert.StartsWith("activity: HomeScreen", s);
			// After removal the favourites list has no rows.
			Assert.DoesNotContain("img:route", s);
		}

		[Fact]
		public void Share_OpensTheLinksWithTheRouteNameAndTellsTheServer()
		{
			using var phone = TrailList();
			string s = Screen(phone, "item routeListView 0", "js facebook 1", "js twitter 1");
			Assert.Contains("> link opened: https://www.facebook.com/sharer/sharer.php?", s);
			Assert.Contains("p[title]=I%20am%20exploring%20Elan%20Valley%20Reservoir%20Walk", s);
			Assert.Contains("> link opened: https://twitter.com/intent/tweet?text=I am exploring Elan Valley Reservoir Walk", s);
			// The server records the two shares in order as social types 1 and 2, both for route
			// 1.
			Assert.Equal(new[] { "1", "2" }, Kept("analytics_social.jsonl", "social_type"));
			Assert.Equal(new[] { "1", "1" }, Kept("analytics_social.jsonl", "trail_id"));
		}

		[Fact]
		public void RateTrail_SendsRatingDurationEmailAndCommentsForTheRoute()
		{
			using var phone = TrailList();
			// The saved email is later offered on the rating form; the second row is route 2.
			Screen(phone, "drawer 3", "type txtEmail ann@example.org", "tap btnSaveSettings", "drawer 0", "item routeListView 1");
			string s = Screen(phone, "js rate 2");
			Assert.StartsWith("activity: RateTrail", s);
			Assert.Contains("rateEmail EditText \"ann@example.org\"", s);
			s = Screen(phone, "select rateRatingSpinner 2", "type rateDuration 1.5", "type rateComments Steep in places", "tap btnRate");
			Assert.StartsWith("activity: RouteScreen", s);
			Assert.Contains("> toast: Thank you for rating this trail", s);
			var rating = PublisherServer.Kept("ratings.jsonl").Single(k => k["deviceid"] == InstallId);
			// Spinner position 2 is sent as rating 3, and the duration goes as typed.
			Assert.Equal(new[] { "2", "3", "1.5", "ann@example.org", "Steep in places" }, new[] { rating["route"], rating["rating"], rating["duration"], rating["email"], rating["comments"] });
		}

		[Fact]
		public void Search_ByTextAndNearbyListsTheServersAnswer_AResultDownloads()
		{
			using var phone = TrailList();
			Assert.StartsWith("activity: SearchScreen", Screen(phone, "drawer 2"));
			// Upper-case CYCLE finds the cycle trail, so matching ignores case.
			string s = Screen(phone, "type searchText CYCLE", "tap btnSearch");
			Assert.StartsWith("activity: HomeScreen", s);
			Assert.Single(s.Split('\n'), l => l.Contains("img:route"));
			Assert.Contains("| Elan Valley Cycle Trail |", s);

			// An empty search text with the nearby choice lists only the route near the fix.
			s = Screen(phone, "drawer 2", "gps -3.60 52.905", "select searchNearbySpinner 1", "type searchText", "tap btnSearch"); // by Bala
			Assert.Single(s.Split('\n'), l => l.Contains("img:route"));
			Assert.Contains("| Llwybr Llyn Tegid |", s);

			// A search result not yet downloaded is fetched on tap like any trail-list row.
			Assert.Contains("js: populate({\"id\":\"4\"", Screen(phone, "item routeListView 0"));
			Assert.True(RouteManager.GetRoute("4").downloaded);
		}

		[Fact]
		public void Chapters_ListedAndOneOpensWithItsQuizQuestionAndAudio()
		{
			using var phone = TrailMap();
			string s = Screen(phone, "drawer 1");
			Assert.StartsWith("activity: ChaptersScreen", s);
			Assert.Contains("[0] img:100x100 | The Dams | The dams were built to carry water to Birmingham.", s);
			Assert.Contains("[1] img:100x100 | The Lost Village |", s);
			// Opening a chapter loads its detail page with its quiz question and starts its audio
			// from the route's package folder.
			s = Screen(phone, "item chapter_list 0");
			Assert.Contains("page=file:///android_asset/www/ChapterDetail.html", s);
			Assert.Contains("\"name\":\"The Dams\"", s);
			Assert.Contains("\"question\":\"Which city gets the water?\"", s);
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/chapter1.mp3", s);
		}

		[Fact]
		public void Features_ListedAndOneOpens_ItsAudioPlaysAndStops()
		{
			using var phone = TrailMap();
			string s = Screen(phone, "drawer 2");
			Assert.StartsWith("activity: FeaturesScreen", s);
			Assert.Contains("[0] img:icon.png 100x100 | Caban Coch Dam | A Victorian masonry dam finished in 1904.", s);
			Assert.Contains("[1] img:icon.png 100x100 | Pen y Garreg |", s);
			s = Screen(phone, "item featureListView 0");
			Assert.Contains("page=file:///android_asset/www/FeatureDetail.html", s);
			Assert.Contains("\"name\":\"Caban Coch Dam\"", s);
			Assert.Contains("\"question\":\"When was Caban Coch dam finished?\"", s);
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/feature101.mp3", s);
			// Stopping through the page stops the same file.
			Assert.Contains("> audio stopped: sdcard/Calnonia/routes/1/OEBPS/audio/feature101.mp3", Screen(phone, "js stopFeatureAudio 101"));
			// Playing again starts the audio with no stop first.
			s = Screen(phone, "js playFeatureAudio 101");
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/feature101.mp3", s);
			Assert.DoesNotContain("audio stopped", s);
		}

		[Fact]
		public void Promotions_ListedAndOneOpensItsDetail()
		{
			using var phone = TrailMap();
			string s = Screen(phone, "drawer 3");
			Assert.StartsWith("activity: PromosScreen", s);
			Assert.Contains("[0] img:icon.png 100x100 | 10% off tea and cake | Show this page at the counter.", s);
			// Promotions reuse the chapter list's view id.
			s = Screen(phone, "item chapter_list 0");
			Assert.Contains("page=file:///android_asset/www/PromoDetail.html", s);
			Assert.Contains("\"id\":201,", s);
			Assert.Contains("\"commercial_feature_name\":\"Visitor Centre Cafe\"", s);
		}

		[Fact]
		public void ReportObstacle_SentWithTheLastFix_ARefusedReportSaysSo()
		{
			using var phone = Start("-3.5801 52.2712");
			// Agrees to the terms, opens the trail list from homepage 0, saves a name, then opens
			// and starts route 1.
			Screen(phone, "js termsAgreed 0", "js trailList 0", "drawer 3", "type txtName Ann", "tap btnSaveSettings", "drawer 0", "item routeListView 0", "js startTrail 1");
			string s = Screen(phone, "drawer 5");
			Assert.StartsWith("activity: ReportScreen", s);
			Assert.Contains("reportName EditText \"Ann\"", s);
			s = Screen(phone, "type reportComments Fallen tree", "select reportKeepInformedSpinner 1", "tap btnReport");
			Assert.Contains("dialog: Alert / Thank you, your report was sent.", s);
			// Last picks the newest matching record, since earlier phones may have sent the same
			// report.
			var report = PublisherServer.Kept("reports.jsonl").Last(k => k["name"] == "Ann" && k["comments"] == "Fallen tree");
			// The report carries the route, the fix the phone started at, and the keep-informed
			// choice as True.
			Assert.Equal(new[] { "1", "52.2712", "-3.5801", "True" }, new[] { report["route_id"], report["latitude"], report["longitude"], report["subscribe"] });

			// Changing the server's ApiPassword makes it refuse the report; finally sets it back
			// to null so later tests are unaffected.
			PublisherServer.App.Configuration["ApiPassword"] = "changed";
			// dialog yes dismisses the earlier thank-you before the second report.
			try { s = Screen(phone, "dialog yes", "type reportComments Refused", "tap btnReport"); }
			finally { PublisherServer.App.Configuration["ApiPassword"] = null; }
			Assert.Contains("dialog: Alert / The report could not be sent.", s);
		}

		[Fact]
		public void Settings_ShowTheStoredValuesSaveAndTakeEffect()
		{
			using var phone = TrailList();
			var chosen = new[] { ("settingsUnitsSpinner", 1), ("settingsLanguageSpinner", 1), ("settingsTrackSpinner", 1), ("settingsAgeSpinner", 2),
				("settingsAppLanguageSpinner", 1), ("settingsTrackMeSpinner", 1), ("settingsAudioNotificationsSpinner", 1), ("settingsMapTypeSpinner", 2) };
			string s = Screen(phone, "drawer 3");
			foreach (var (id, _) in chosen)
				Assert.Contains(id + " Spinner selection=0 ", s);
			s = Screen(phone, chosen.Select(c => "select " + c.Item1 + " " + c.Item2).Concat(new[] { "type txtName Ann", "type txtEmail ann@example.org", "tap btnSaveSettings" }).ToArray());
			Assert.Contains("> toast: Settings saved", s);
			var t = SettingsManager.GetSettings();
			// The stored values follow the choices and typed texts; AllowOwnLanguage stays 0,
			// since none of the selections above changes it.
			Assert.Equal(new object[] { "1", 1, 1, 2, "1", 0, 1, 1, 2, "Ann", "ann@example.org" },
				new object[] { t.Unit, t.PreferedActivity, t.BackgroundTracking, t.Age, t.Language, t.AllowOwnLanguage, t.TrackMyPosition, t.AudioNotification, t.SettingsMaps, t.Name, t.Email });
			// Leaving and reopening settings shows the saved positions.
			s = Screen(phone, "drawer 0", "drawer 3");
			foreach (var (id, pos) in chosen)
				Assert.Contains(id + " Spinner selection=" + pos + " ", s);
			Assert.Contains("txtEmail EditText \"ann@example.org\"", s);

			s = Screen(phone, "drawer 0");
			Assert.Single(s.Split('\n'), l => l.Contains("img:route")); // walks only
			Assert.Contains("| Elan Valley Reservoir Walk |", s);
			// With these settings, opening a route starts the background location service.
			Assert.Contains("service: BackgroundLocationService", Screen(phone, "item routeListView 0"));
			// The map type choice selects the tile source passed to the map page.
			Assert.Contains("js: setMapTileVariables('http://tiles.mapmaker.example/tiles/tiles.py/contour1ljpg/','.jpg','maptiles');", Screen(phone, "js startTrail 1"));
			// With audio notifications back off, opening the route no longer starts the service.
			s = Screen(phone, "menu menu_settings", "select settingsAudioNotificationsSpinner 0", "tap btnSaveSettings", "drawer 0", "item routeListView 0");
			Assert.StartsWith("activity: RouteScreen", s);
			Assert.DoesNotContain("service: BackgroundLocationService", s);
		}

		[Fact]
		public void Language_WelshGivesWelshTitlesAndSecondLanguageContent_EnglishReturns()
		{
			using var phone = TrailList();
			// Favourites route 1, switches content and interface to Welsh, then opens the
			// favourites list.
			string s = Screen(phone, "item routeListView 0", "js favourite 1", "drawer 3", "select settingsUseLanguageSpinner 1", "select settingsAppLanguageSpinner 1", "tap btnSaveSettings", "drawer 1");
			Assert.Contains("[0] img:drawable/map_highlight | Hafan", s);
			Assert.Single(s.Split('\n'), l => l.Contains("img:route"));
			Assert.Contains("| Elan Valley Reservoir Walk |", s); // the restart keeps the favourites request
			s = Screen(phone, "drawer 0");
			Assert.Single(s.Split('\n'), l => l.Contains("img:route"));
			// The trail list in Welsh shows only the Welsh route.
			Assert.Contains("| Llwybr Llyn Tegid |", s);
			s = Screen(phone, "item routeListView 0", "js startTrail 4", "drawer 1");
			Assert.Contains("[1] img:drawable/location_highlight | Penodau", s);
			// Chapter rows show the second-language name and content.
			Assert.Contains("| Y Llyn | Llyn Tegid yw'r llyn naturiol mwyaf yng Nghymru.", s);
			Assert.Contains("\"name\":\"Y Llyn\"", Screen(phone, "item chapter_list 0"));
			Assert.Contains("Rheilffordd Llyn Tegid | Rheilffordd gul ar hyd glan y llyn.", Screen(phone, "drawer 2"));

			// Switching content back brings the English titles and routes, and route 1's chapters
			// in English.
			s = Screen(phone, "menu menu_settings", "select settingsUseLanguageSpinner 0", "tap btnSaveSettings", "drawer 0");
			Assert.Contains("[0] img:drawable/map_highlight | Home", s);
			Assert.Contains("| Elan Valley Reservoir Walk |", s);
			Assert.DoesNotContain("Llwybr Llyn Tegid", s);
			Assert.Contains("| The Lost Village |", Screen(phone, "item routeListView 0", "js startTrail 1", "drawer 1"));
		}

		[Fact]
		public void Navigation_EveryDrawerAndMenuItemOpensItsScreen_InfoShowsTheAboutPage()
		{
			using var phone = TrailList();
			string s = Screen(phone, "drawer 4");
			Assert.StartsWith("activity: InfoScreen", s);
			Assert.Contains("infoContent WebView page=file:///android_asset/www/about.html", s);
			// Each command is paired with the screen it should open; the trailing space in the
			// prefix keeps one screen name from matching a longer one that starts the same way.
			foreach (var (command, screen) in new[] { ("drawer 2", "SearchScreen"), ("drawer 3", "SettingsScreen"), ("drawer 1", "HomeScreen"), ("drawer 0", "HomeScreen"),
				("item routeListView 0", "RouteScreen"), ("js startTrail 1", "MapLeaflet"), ("drawer 1", "ChaptersScreen"), ("drawer 2", "FeaturesScreen"), ("drawer 3", "PromosScreen"),
				("drawer 5", "ReportScreen"), ("drawer 4", "MapLeaflet"), ("drawer 0", "RouteScreen"), ("menu menu_home", "HomepageActivity"), ("menu menu_trails", "HomeScreen"),
				("menu menu_favourites", "HomeScreen"), ("menu menu_search", "SearchScreen"), ("menu menu_settings", "SettingsScreen"), ("menu menu_map", "MapTrailList") })
				Assert.StartsWith("activity: " + screen + " ", Screen(phone, command));
			// The home button opens the drawer.
			Assert.Contains("(drawer open)", Screen(phone, "menu home"));
			Assert.StartsWith("activity: HomeScreen ", Screen(phone, "start CalnoniaOverlay", "menu menu_trails")); // a screen with no drawer
		}

		[Fact]
		public void GpsTrack_RecordedOnTheTrailMapReachesTheServerOnce()
		{
			using var phone = TrailMap();
			int before = Kept("analytics_gps.jsonl", "geojsonArray").Length; // a track an earlier phone in this process left may be among them
			// A fix, a wait and leaving the map send the track recorded on it.
			Screen(phone, "gps -3.579 52.268", "wait 5100", "menu menu_trails");
			var tracks = Kept("analytics_gps.jsonl", "geojsonArray");
			Assert.Equal(before + 1, tracks.Length);
			var track = System.Text.Json.JsonSerializer.Deserialize<string[]>(tracks.Last());
			// The track holds the phone's start fix as well as the new one.
			Assert.Contains("1, -3.575, 52.27", track);
			Assert.Contains("1, -3.579, 52.268", track);
			// Visiting another screen and leaving again sends no second track.
			Screen(phone, "drawer 2", "menu menu_trails");
			Assert.Equal(before + 1, Kept("analytics_gps.jsonl", "geojsonArray").Length);
		}

		// ---- rules and error paths

		[Fact]
		public void DownloadTrail_NewerVersionOnTheServerIsFetchedAgainFirst()
		{
			using var phone = TrailList();
			// Downloads route 1 and returns to the list.
			Screen(phone, "item routeListView 0", "menu menu_trails");
			// The served copy gives route 1 a new name and a later published value.
			OtherData(data => Replace(Path.Combine(data, "routes.json"), "\"name\": \"Elan Valley Reservoir Walk\", \"category\": \"walks\", \"difficulty\": 2, \"length\": 8200, \"duration\": 2.5, \"available\": true, \"user_rating\": 3, \"promos\": 2, \"features\": 2, \"published\": \"2024-04-02 10:00:00\"",
				"\"name\": \"Elan Dams Walk\", \"category\": \"walks\", \"difficulty\": 2, \"length\": 8200, \"duration\": 2.5, \"available\": true, \"user_rating\": 3, \"promos\": 2, \"features\": 2, \"published\": \"2025-01-01 10:00:00\""), () =>
			{
				// Opening the route fetches the newer package before showing it.
				Assert.Contains("js: populate({\"id\":\"1\",\"name\":\"Elan Dams Walk\",", Screen(phone, "item routeListView 0"));
			});
			// The stored published value is the server's newer one, and the server counts two
			// downloads.
			Assert.Equal("2025-01-01 10:00:00", RouteManager.GetRoute("1").published);
			Assert.Equal(new[] { "1", "1" }, Kept("analytics_download.jsonl", "trail_id"));
		}

		[Fact]
		public void DownloadTrail_FailingSaysSoAndLeavesTheRouteToFetchAgain()
		{
			using var phone = TrailList();
			// With the network off the download fails and the phone stays on the list.
			string s = Screen(phone, "network off", "item routeListView 0");
			phone.Do("network on");
			Assert.StartsWith("activity: HomeScreen", s);
			Assert.Contains("dialog: Alert / The trail could not be downloaded.", s);
			Assert.False(RouteManager.GetRoute("1").downloaded);

			// With the route's json missing from the served package, the download fails the same
			// way.
			OtherData(data => File.Delete(Path.Combine(data, "routes", "1", "OEBPS", "json", "route.json")), () =>
			{
				s = Screen(phone, "dialog yes", "item routeListView 0");
				Assert.Contains("dialog: Alert / The trail could not be downloaded.", s);
				Assert.False(RouteManager.GetRoute("1").downloaded);
			});
			// Failed downloads send no record.
			Assert.Empty(Kept("analytics_download.jsonl", "trail_id"));
			// dialog yes dismisses the failure, and against the full data the route downloads and
			// opens.
			Assert.StartsWith("activity: RouteScreen", Screen(phone, "dialog yes", "item routeListView 0"));
			Assert.True(RouteManager.GetRoute("1").downloaded);
		}
	}
}
