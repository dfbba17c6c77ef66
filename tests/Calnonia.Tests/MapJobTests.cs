// Jobs 14-18 and 25 (the maps, proximity and beacon popups, spoken directions) run on the device's
// host runtime against the in-process publisher server, started as the device starts the app.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Calnonia.Tests.TestSetup;

namespace Calnonia.Tests
{
	/// <summary>
	/// Each test drives a phone through text commands and asserts on the text of its full screen
	/// dump. Every phone comes from TestSetup, which gives it a fresh store, and the tests run one
	/// at a time.
	/// </summary>
	public class MapJobTests
	{
		/// <summary>
		/// Gives the overlay's description text, or null when the overlay fragment is not shown, so
		/// tests can tell a closed overlay from an open one.
		/// </summary>
		static string Overlay(string screen)
		{
			// If the fragment is shown but no tvOverlayDesc line matches, the failed match yields
			// an empty string, not null, so a StartsWith check fails rather than passing silently.
			return screen.Contains("fragment: OverlayFragment (shown)") ? Regex.Match(screen, "tvOverlayDesc WebView page=data:(.*)").Groups[1].Value : null;
		}

		[Fact]
		public void TrailMap_HandsTheRouteToThePageAndOpensOverlaysAndDetails()
		{
			// The phone stands at this fix before the app starts, which is why setUserPosition
			// below carries the same coordinates.
			using var phone = TrailMap("-3.585 52.2655");
			string s = phone.Do("screen full");
			// Each call must appear in the dump. Together they show that the page received the
			// trail, features, waypoints, promotions, trail name, route markers, map key and the
			// user's position.
			foreach (string call in new[] { "showTrail({", "\"MultiLineString\"", "showFeatures({", "\"id\": 102", "showWaypoints({", "\"id\": 14", "showPromotions({", "\"id\": 202",
				"setTrailName({\"id\":\"1\",\"name\":\"Elan Valley Reservoir Walk\"", "addRouteMarkers([-3.575, 52.27], [-3.599, 52.26], [-3.599, 52.26]);", "mapkey();", "setUserPosition(-3.585, 52.2655, 'False');" })
				Assert.Contains(call, s);
			// Standing at the start point opens no overlay by itself.
			Assert.Null(Overlay(s));

			// Opening waypoint 12's popup shows its overlay and starts its chapter's audio.
			s = Screen(phone, "js waypointPopup 12");
			Assert.StartsWith("Caban Coch Dam / Waypoint 2 / Turn left onto the lakeside path", Overlay(s));
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/chapter1.mp3", s);
			// Tapping the overlay's bottom area loads the waypoint detail page into the
			// routeContent WebView.
			s = Screen(phone, "tap map_overlay_buttom_outer");
			Assert.Contains("routeContent WebView page=file:///android_asset/www/WaypointDetail.html", s);
			Assert.Contains("/files/audio.mp3\",'", s); // the chapter's audio, copied for the page
			// Going back and closing the overlay stops the audio that the popup started.
			s = Screen(phone, "back", "js closeOverlay 0");
			Assert.Null(Overlay(s));
			Assert.Contains("> audio stopped: sdcard/Calnonia/routes/1/OEBPS/audio/chapter1.mp3", s);

			s = Screen(phone, "js featurePopup 101");
			// This is an exact match, so the whole description is pinned, trailing dots included.
			Assert.Equal("Caban Coch Dam / A Victorian masonry dam finished in 1904.........", Overlay(s));
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/feature101.mp3", s);
			Assert.Contains("page=file:///android_asset/www/FeatureDetail.html", Screen(phone, "tap map_overlay_buttom_outer"));
			// Promotion 202 is among those handed to showPromotions, yet its popup opens nothing,
			// while 201's does.
			Assert.Null(Overlay(Screen(phone, "back", "js closeOverlay 0", "js promoPopup 202")));
			Assert.Equal("Visitor Centre Cafe / Show this page at the counter.........", Overlay(Screen(phone, "js promoPopup 201")));
			Assert.Contains("page=file:///android_asset/www/PromoDetail.html", Screen(phone, "tap map_overlay_buttom_outer"));

			// Choosing drawer items 1 and 4 brings the existing MapLeaflet back to the front
			// rather than starting it again.
			Assert.Contains("> brought to front: MapLeaflet", Screen(phone, "back", "drawer 1", "drawer 4"));
			// Even with comma-decimal culture on the app's threads, the new fix reaches the page
			// written with dots.
			s = ScreenInDecimalCommaCulture(phone, "gps -3.592 52.2631", "wait 5200");
			Assert.Contains("js: setUserPosition(-3.592, 52.2631, 'False');", s);
			// Once the map key has been closed, starting the trail again redraws the waypoints
			// without calling mapkey again.
			s = Screen(phone, "js closemapkey 0", "back", "js startTrail 1");
			Assert.StartsWith("activity: MapLeaflet", s);
			Assert.Contains("js: showWaypoints(", s);
			Assert.DoesNotContain("mapkey();", s);

			// a waypoint whose chapter is not stored still opens, and so does its detail
			DeleteChapter("1");
			// After its chapter row is deleted, waypoint 12 still opens its overlay and its detail
			// page.
			Assert.StartsWith("Caban Coch Dam / Waypoint 2", Overlay(Screen(phone, "js waypointPopup 12")));
			Assert.Contains("page=file:///android_asset/www/WaypointDetail.html", Screen(phone, "tap map_overlay_buttom_outer"));
		}

		/// <summary>
		/// Deletes the chapter's database row by the DBID that ChapterManager finds for the id.
		/// Later popups must then cope without the chapter.
		/// </summary>
		static void DeleteChapter(string chapterId)
		{
			Calnonia.DL.CalnoniaDatabase.DeleteItem<Calnonia.BL.Chapter>(Calnonia.BL.Managers.ChapterManager.GetChapter(chapterId).DBID);
		}

		/// <summary>Walking away from waypoint 12 and back: the first arrival shows the waypoint, the second its
		/// chapter (whose detail plays the chapter's audio), then nothing, WaypointPopUpNumber being 2; a
		/// waypoint without text shows its chapter's.</summary>
		[Fact]
		public void ProximityPopups_OpenNearWaypointsUntilTheirCount()
		{
			using var phone = TrailMap("-3.585 52.2655");
			// Visit closes any overlay and then takes two fixes ending beside waypoint 12, so each
			// call counts as one arrival.
			string Visit() => Screen(phone, "js closeOverlay 0", "gps -3.577 52.269", "gps -3.5789 52.268");
			var seen = new[] { Visit(), Visit() }.ToList();
			string detail = Screen(phone, "tap map_overlay_buttom_outer");
			Assert.Contains("page=file:///android_asset/www/ChapterDetail.html", detail);
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/chapter1.mp3", detail);
			phone.Do("back");
			seen.Add(Visit());
			// Keeps the first two " / " parts of each overlay, or null where none opened. The
			// third arrival, past WaypointPopUpNumber, opens nothing.
			Assert.Equal(new[] { "Caban Coch Dam / Waypoint 2", "The Dams / Waypoint 1", null },
				seen.Select(x => Overlay(x) == null ? null : string.Join(" / ", Overlay(x).Split(" / ").Take(2))));
			// Each arrival that opens a popup also vibrates for 1000 ms; the third vibrates not at
			// all.
			Assert.All(seen.Take(2), x => Assert.Contains("> vibrate: 1000 ms", x));
			Assert.DoesNotContain("vibrate", seen[2]);
			Assert.StartsWith("Garreg Ddu Viaduct / Waypoint 4 / The village of Cwmelan lies under the water.", Overlay(Screen(phone, "js closeOverlay 0", "gps -3.599 52.2601")));
		}

		/// <summary>distance_to_fire 1 (beacon 100/4, waypoint 13) fires when Immediate, 2 (100/1, waypoint 12)
		/// when Near too, 3 (100/2, feature 101) when Far too, never when the proximity is unknown; 100/3 is
		/// route 2's; a feature pops up FeaturePopUpNumber times. RSSI -60 is Immediate, -74 Near, -90 Far,
		/// 0 unknown.</summary>
		[Fact]
		public void BeaconPopups_FireWithinTheirDistance()
		{
			using var phone = TrailMap("-3.585 52.2655");
			// Each pair is a "beacon" sighting of ids and RSSI with the overlay text expected to
			// start it, or null. For example, beacon 100/2 at -90 pops up twice and then stays
			// silent the third time.
			foreach (var (sighting, overlay) in new[] { ("100 4 -74", null), ("100 4 -60", "Lakeside Bench / Waypoint 3"), ("100 1 -90", null),
				("100 1 -74", "Caban Coch Dam / Waypoint 2"), ("100 2 0", null), ("100 2 -90", "Caban Coch Dam / A Victorian"),
				("100 2 -90", "Caban Coch Dam / A Victorian"), ("100 2 -90", null), ("100 3 -60", null) })
			{
				// Any previous overlay is closed first, so each sighting is judged on its own.
				string s = Screen(phone, "js closeOverlay 0", "beacon " + sighting);
				if (overlay == null) Assert.Null(Overlay(s));
				else
				{
					Assert.StartsWith(overlay, Overlay(s));
					Assert.Contains("> vibrate: 1000 ms", s);
				}
			}
			DeleteChapter("1"); // waypoint 12's
			// With its chapter deleted, waypoint 12's beacon still opens the waypoint overlay.
			Assert.StartsWith("Caban Coch Dam / Waypoint 2", Overlay(Screen(phone, "js closeOverlay 0", "beacon 100 1 -74")));
		}

		/// <summary>Walking up to waypoint 12 ("left") through the bands: more than AudioAlertDistance2 (30 m),
		/// more than AudioAlertDistance3 (10 m), nearer; each band's clip plays once.</summary>
		[Fact]
		public void SpokenDirections_PlayEachBandOnceWhileTheSettingIsOn()
		{
			using var phone = TrailList("-3.585 52.2655");
			// Spinner index 1 turns audio notifications on once saved. Opening route 0 then starts
			// the background location service and its notification 199.
			string s = Screen(phone, "drawer 3", "select settingsAudioNotificationsSpinner 1", "tap btnSaveSettings", "drawer 0", "item routeListView 0");
			Assert.StartsWith("activity: RouteScreen", s);
			Assert.Contains("notification 199: Seldebex: Seldebex is tracking your location", s);
			Assert.Contains("service: BackgroundLocationService", s);
			// Four fixes step toward waypoint 12 and then return to the first point. Only three
			// clips start, left1 to left3, so revisiting the first band does not play left1 again.
			string clips = string.Concat(new[] { "-3.57848 52.26826", "-3.57876 52.26812", "-3.57896 52.26802", "-3.57848 52.26826" }.Select(at => Screen(phone, "gps " + at)));
			Assert.Equal(new[] { "left1.mp3", "left2.mp3", "left3.mp3" }, Regex.Matches(clips, "audio started: Assets/mp3/GBR/(.*)").Select(m => m.Groups[1].Value));

			// Spinner index 0 stops the service, and a later fix starts no audio and shows no
			// notification.
			s = Screen(phone, "drawer 3", "select settingsAudioNotificationsSpinner 0", "tap btnSaveSettings", "back", "gps -3.5917 52.2634");
			Assert.Contains("> service stopped: BackgroundLocationService", s);
			Assert.Contains("activity: RouteScreen", s);
			Assert.DoesNotContain("notification 199", s);
			Assert.DoesNotContain("audio started", s);
		}

		[Fact]
		public void AllTrailsMap_ShowsTheTrailsAndOpensTheChosenOne()
		{
			using var phone = TrailList("-3.585 52.2655");
			// Under comma-decimal culture the all-trails page is still given the server's points
			// URL and a dot-decimal position.
			string s = ScreenInDecimalCommaCulture(phone, "menu menu_map");
			string url = PublisherServer.Url + "/api/anon_routes/1/?as_points";
			Assert.Contains("js: showTrailLocations('" + url + "');", s);
			Assert.Contains("js: setUserPosition(-3.585, 52.2655);", s);
			Assert.Contains("progress: ", s);
			// The progress indicator stays until the page calls hideprogress.
			Assert.DoesNotContain("progress: ", Screen(phone, "js hideprogress 0"));

			// Route 2 has an empty second field, hence the doubled separator.
			Assert.StartsWith("Elan Valley Cycle Trail /  / Cycling / 14.5km", Overlay(Screen(phone, "js routesOverlay 2")));
			// Choosing the overlay starts HomeScreen, then opens RouteScreen populated with route
			// 2.
			s = Screen(phone, "tap map_overlay_buttom_outer");
			Assert.Contains("> started: HomeScreen", s);
			Assert.StartsWith("activity: RouteScreen", s);
			Assert.Contains("js: populate({\"id\":\"2\",\"name\":\"Elan Valley Cycle Trail\"", s);
		}

		[Fact]
		public void MapScreen_HandsTheSelectedRouteToItsPageAndOpensOverlays()
		{
			using var phone = TrailList("-3.585 52.2655");
			// MapScreen is started directly after route 0 is selected; its page calls are
			// namespaced under calnoniaMap.
			string s = ScreenInDecimalCommaCulture(phone, "item routeListView 0", "start MapScreen");
			Assert.StartsWith("activity: MapScreen", s);
			foreach (string call in new[] { "calnoniaMap.route({", "calnoniaMap.waypoints({", "calnoniaMap.features({", "calnoniaMap.promotions({", "calnoniaMap.addSelectors();",
				"calnoniaMap.addRouteMarkers([-3.575, 52.27], [-3.599, 52.26], [-3.599, 52.26]);", "calnoniaMap.addPosition(-3.585, 52.2655, 'False');" })
				Assert.Contains("js: " + call, s);

			s = Screen(phone, "js waypointPopup 12");
			// Unlike MapLeaflet, this screen labels the waypoint "Sequence 2".
			Assert.StartsWith("Caban Coch Dam / Sequence 2 / Turn left", Overlay(s));
			Assert.Contains("> audio started: sdcard/Calnonia/routes/1/OEBPS/audio/chapter1.mp3", s);
			Assert.Contains("page=file:///android_asset/www/WaypointDetail.html", Screen(phone, "tap map_overlay_buttom_outer"));
			Assert.Null(Overlay(Screen(phone, "back", "js closeOverlay 0")));
			Assert.StartsWith("Caban Coch Dam / A Victorian", Overlay(Screen(phone, "js featurePopup 101")));
			Assert.Null(Overlay(Screen(phone, "js closeOverlay 0", "js promoPopup 202")));
			Assert.StartsWith("Visitor Centre Cafe / Show this page", Overlay(Screen(phone, "js promoPopup 201")));
			Assert.Contains("page=file:///android_asset/www/PromoDetail.html", Screen(phone, "tap map_overlay_buttom_outer"));

			// One fix near waypoint 13 opens one overlay; the next arrival its chapter's.
			s = Screen(phone, "back", "js closeOverlay 0", "gps -3.592 52.2631");
			// A single fix here must not crash the screen.
			Assert.DoesNotContain("crash", s);
			Assert.StartsWith("Lakeside Bench /", Overlay(s));
			// Leaving and returning to waypoint 13's fix counts as a second arrival, which opens
			// the chapter's overlay.
			Assert.StartsWith("The Lost Village /", Overlay(Screen(phone, "js closeOverlay 0", "gps -3.585 52.2655", "gps -3.592 52.2631")));
		}

		/// <summary>Both map pages draw promotions through map.js, which keeps those active by PromoProperties.IsActive's rule.</summary>
		[Fact]
		public void TrailMap_PagesDrawOnlyActivePromotions()
		{
			// Runs map.js in Jint with a stub document whose getElementById returns an empty
			// object, so the script loads outside a browser.
			var page = new Jint.Engine().Execute("var document = { getElementById: function () { return {}; } };")
				.Execute(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets", "www", "map.js")));
			// Start and end are raw JSON, so null and an unparseable date can both be given.
			string Promo(int id, string start, string end) => "{\"type\": \"Feature\", \"geometry\": {\"type\": \"Point\", \"coordinates\": [-3.5, 52.2]}, \"properties\": {\"id\": " + id + ", \"start_date\": " + start + ", \"end_date\": " + end + "}}";
			page.Execute("setPoints('promoPopup', {\"type\": \"FeatureCollection\", \"features\": [" + string.Join(",", Promo(1, "\"2024-01-01\"", "\"2099-12-31\""), Promo(2, "\"2020-01-01\"", "\"2021-12-31\""),
				Promo(3, "\"2099-01-01\"", "\"2099-12-31\""), Promo(4, "null", "\"2021-12-31\""), Promo(5, "\"2024-01-01\"", "\"soon\"")) + "]}, propId);");
			// Of the five promotions, only 1 and 4 survive. Promotion 2 has ended, 3 has not yet
			// started, and 5 has an unreadable end date.
			Assert.Equal("1,4", page.Evaluate("M.points.promoPopup.map(function (p) { return p.id; }).join()").ToString());
		}
	}
}
