/*
 * Drives the store, the managers and the static LocationManager directly, without a device, over
 * rows each test saves itself. xUnit makes a new CoreTests for every test, so the constructor's
 * TestSetup.FreshStore call runs before each one, and the Save and Ids helpers keep fixtures and
 * comparisons short. LocationManager keeps its waypoints, flags and event handlers in static
 * members that outlive the instance. Each location test therefore resets it first, then
 * unsubscribes and resets it again in a finally block. Changes to the thread culture and to
 * App.ISORegionCode are undone the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Calnonia.DAL;
using Calnonia.DL;
using System.Xml.Serialization;
using Xunit;

namespace Calnonia.Tests
{
	public class CoreTests
	{
		public CoreTests() { TestSetup.FreshStore(); }

		/// <summary>
		/// The IBusinessEntity constraint admits any stored entity type, and params lets one call
		/// save several rows of that type.
		/// </summary>
		static void Save<T>(params T[] rows) where T : Calnonia.BL.Contracts.IBusinessEntity => CalnoniaDatabase.SaveItems(rows);

		/// <summary>
		/// Keeps the order the query returned, so Assert.Equal checks order too; where order is not
		/// part of the rule, callers sort first.
		/// </summary>
		static string[] Ids(IEnumerable<Routes> routes) => routes.Select(r => r.id).ToArray();

		[Fact]
		public void Store_SaveAfterRebuildKeepsRow_MissingDbidIsNull()
		{
			var settings = new Settings { Unit = "k", DatabaseVersion = 1 };
			settings.Save();
			Assert.True(settings.DBID > 0);
			// Rebuilding the store drops the saved row while the object keeps its DBID.
			CalnoniaDatabase.CreateNew(true);
			Assert.Null(SettingsManager.GetSettings());
			settings.DatabaseVersion = 2;
			// Saving the object that still holds its old DBID returns 0, yet after the next save
			// exactly one row exists and it has that same DBID, so the row comes back under its
			// key and is not duplicated.
			Assert.Equal(0, settings.Save());
			settings.Unit = "m";
			settings.Save();
			var stored = CalnoniaDatabase.GetItems<Settings>().Single();
			Assert.Equal(settings.DBID, SettingsManager.GetSettings().DBID);
			// Concatenating the two fields checks both in one assertion: "m" and 2 give "m2".
			Assert.Equal("m2", stored.Unit + stored.DatabaseVersion);
			// A key with no row gives null rather than throwing.
			Assert.Null(CalnoniaDatabase.GetItem<Settings>(settings.DBID + 1));
		}

		[Fact]
		public void Store_FavouritesToggleByFaveId()
		{
			Save(new Routes { id = "1" }, new Routes { id = "2" });
			// GetFaveID answers 0 when no favourite matches; an added favourite gets a positive
			// id.
			Assert.Equal(0, FavoritesManager.GetFaveID(ItemTypes.Route, "2"));
			int id = FavoritesManager.AddFavouite(ItemTypes.Route, "2");
			Assert.True(id > 0);
			Assert.Equal(id, FavoritesManager.GetFaveID(ItemTypes.Route, "2"));
			// Favourites match on item type as well as item id, so a chapter with the same id "2"
			// is not a favourite.
			Assert.Equal(0, FavoritesManager.GetFaveID(ItemTypes.Chapter, "2"));
			Assert.Equal(new[] { "2" }, Ids(DataManager.GetFavouriteRoutes()));
			// DeleteFavourite takes the favourite's own id, not the route id.
			FavoritesManager.DeleteFavourite(id);
			Assert.Equal(0, FavoritesManager.GetFaveID(ItemTypes.Route, "2"));
			Assert.Empty(DataManager.GetFavouriteRoutes());
		}

		[Fact]
		public void SecondLanguage_TranslationBlankFallbackAndDefault()
		{
			// Slot 8 translated, slot 2 blank, "9" out of range.
			void Check(Func<string, string> text, string main)
			{
				// Each text function takes the slot number as a string; a filled slot gives that
				// translation, here the main text plus "8".
				Assert.Equal(main + "8", text("8"));
				Assert.Equal(main, text("2"));
				Assert.Equal(main, text("9"));
			}
			// Slot 2 is a space in the name fields and empty in the body fields, so both
			// whitespace and an empty string count as blank.
			var rp = new RouteProperties { name = "N", name_language_8 = "N8", name_language_2 = " ", description = "D", description_language_8 = "D8", description_language_2 = "" };
			var fp = new FeatureProperties { name = "N", name_language_8 = "N8", name_language_2 = " ", description = "D", description_language_8 = "D8", description_language_2 = "" };
			var ch = new Chapter { name = "N", name_language_8 = "N8", name_language_2 = " ", content = "C", content_language_8 = "C8", content_language_2 = "" };
			var wp = new WPProperties { title = "T", title_language_8 = "T8", title_language_2 = " ", content = "C", content_language_8 = "C8", content_language_2 = "" };
			Check(rp.name_secondlang, "N"); Check(rp.desc_secondlang, "D");
			Check(fp.feature_name_secondlang, "N"); Check(fp.feature_desc_secondlang, "D");
			Check(ch.name_secondlang, "N"); Check(ch.content_secondlang, "C");
			Check(wp.title_secondlang, "T"); Check(wp.content_secondlang, "C");
		}

		[Fact]
		public void GetRoutes_CategoryRule()
		{
			Save(
				new Routes { id = "1", category = "walks", trail_language = "GBR" },
				new Routes { id = "2", category = "horseriding", trail_language = "GBR" },
				new Routes { id = "3", category = "nordicwalks", trail_language = "GBR" },
				new Routes { id = "4", category = "walks", trail_language = "WLS" });
			// "Walks" returns only the "walks" route, not "nordicwalks", so this is no substring
			// match; "Horse Riding" maps to "horseriding".
			Assert.Equal(new[] { "1" }, Ids(DataManager.GetRoutes("Walks", "GBR")));
			Assert.Equal(new[] { "2" }, Ids(DataManager.GetRoutes("Horse Riding", "GBR")));
			// All ignores category but still filters by trail_language, so the WLS route is left
			// out; the ids are sorted because order is not part of this rule.
			Assert.Equal(new[] { "1", "2", "3" }, Ids(DataManager.GetRoutes("All", "GBR")).OrderBy(i => i));
			// The test expects the only WLS route, a walk, for "Cycling" in that language.
			Assert.Equal(new[] { "4" }, Ids(DataManager.GetRoutes("Cycling", "WLS")));
		}

		[Fact]
		public void GetRoutesByPosition_NearestFirstUnparseableLast()
		{
			// From the fix at longitude -3, latitude 55: near is 0.1 degree of longitude away
			// (about 6.4 km at this latitude), mid 0.5 degree of latitude (about 56 km), far 2
			// degrees of longitude (about 127 km); bad's coordinates do not parse and must come
			// last.
			Save(
				new Routes { id = "bad", start_pt_lng = "", start_pt_lat = "x", trail_language = "GBR" },
				new Routes { id = "far", start_pt_lng = "-1", start_pt_lat = "55", trail_language = "GBR" },
				new Routes { id = "near", start_pt_lng = "-3.1", start_pt_lat = "55", trail_language = "GBR" },
				new Routes { id = "mid", start_pt_lng = "-3", start_pt_lat = "55.5", trail_language = "GBR" });
			// CurrentCulture belongs to the thread, so it is saved and restored in finally to keep
			// it from leaking into later tests on that thread.
			var culture = CultureInfo.CurrentCulture;
			try
			{
				CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // a comma decimal separator
				// Under this culture the dot is not the decimal separator, so this order comes out
				// only if stored strings such as "-3.1" are parsed independently of the current
				// culture.
				Assert.Equal(new[] { "near", "mid", "far", "bad" }, Ids(RouteManager.GetRoutesByPosition(-3, 55, "All", "GBR")));
			}
			finally { CultureInfo.CurrentCulture = culture; }
		}

		[Fact]
		public void Xml_RouteAndChapterSerialise()
		{
			// Serialises to an in-memory string and reads it back with the same XmlSerializer, so
			// any member that fails to round trip comes back at its default.
			T RoundTrip<T>(T item)
			{
				var xml = new XmlSerializer(typeof(T));
				var text = new StringWriter();
				xml.Serialize(text, item);
				return (T)xml.Deserialize(new StringReader(text.ToString()));
			}
			var route = RoundTrip(new Route { id = 2, geometry = new RouteGeometry { coordinates = new List<List<List<double>>> { new List<List<double>> { new List<double> { -3.5, 52.3 } } } },
				properties = new RouteProperties { publisher = "P", promos = 1, description = "D", duration = 2.5 } });
			Assert.Equal(new List<double> { -3.5, 52.3 }, route.geometry.coordinates[0][0]);
			// Joining the four members checks them in one assertion; duration uses the invariant
			// culture so "2.5" does not depend on the machine.
			Assert.Equal("P 1 D 2.5", string.Join(" ", route.properties.publisher, route.properties.promos, route.properties.description, route.properties.duration.ToString(CultureInfo.InvariantCulture)));
			// An empty ChapterGeometry must still come back as an object, not null.
			Assert.NotNull(RoundTrip(new Chapter { id = 3, name = "N", geometry = new ChapterGeometry() }).geometry);
		}

		[Fact]
		public void GetNearestHomepage_InsideNearerOrNone()
		{
			Assert.Null(PublisherHomepageManager.GetNearestHomepage(0, 0));
			// Doubled braces are literal for string.Format; {0} and {1} become the square's west
			// and east x, and y runs from 0 to 1, so homepage 1 covers x 0 to 1 and homepage 2
			// covers x 10 to 11.
			string square = "{{\"type\":\"Polygon\",\"coordinates\":[[[{0},0],[{1},0],[{1},1],[{0},1],[{0},0]]]}}";
			Save(new PublisherHomepage { id = 1, area = string.Format(square, 0, 1) }, new PublisherHomepage { id = 2, area = string.Format(square, 10, 11) });
			Assert.Equal(2, PublisherHomepageManager.GetNearestHomepage(10.5, 0.5).id);
			Assert.Equal(1, PublisherHomepageManager.GetNearestHomepage(0.5, 0.5).id);
			// This point and the next lie in neither square; (7, 2) is nearer homepage 2 and (3,
			// -1) nearer homepage 1, so the nearest area wins.
			Assert.Equal(2, PublisherHomepageManager.GetNearestHomepage(7, 2).id);
			Assert.Equal(1, PublisherHomepageManager.GetNearestHomepage(3, -1).id);
		}

		/// <summary>
		/// Coordinates go longitude first; chapter_id is the string that ties the waypoint to the
		/// Chapter with the same chapter_id.
		/// </summary>
		static WPFeature Waypoint(int id, double lat, string chapter) =>
			new WPFeature { id = id, geometry = new FeatureGeometry { coordinates = new List<double> { -3, lat } }, properties = new WPProperties { id = id, chapter_id = chapter } };

		// A at 55.0, B 67 m north of it; fixes along lng -3.
		static Waypoints Trail() => new Waypoints { features = new List<WPFeature> { Waypoint(1, 55, "c1"), Waypoint(2, 55.0006, "c2") } };

		static void At(double lat) => LocationManager.Moved(-3, lat, 0);

		static void ResetLocation()
		{
			// LocationManager is static, so its flags, trail and chapters are cleared and a last
			// fix at 0, 0, far from the test trail, is sent.
			LocationManager.WatchFeatures = LocationManager.WatchWaypointsAudio = false;
			LocationManager.Waypoints = null;
			LocationManager.Chapters = null;
			LocationManager.Moved(0, 0, 0);
		}

		/// <summary>One Nearby a fix: a waypoint's first arrival, then its chapter's, then nothing
		/// (WaypointPopUpNumber being 2); without its chapter the waypoint's again; new Waypoints start afresh.</summary>
		[Fact]
		public void Location_UpdatesAndNearbyOncePerArrivalUpToThePopupCount()
		{
			ResetLocation();
			var fixes = new List<LocationUpdatedEventArgs>();
			var nearby = new List<string>();
			EventHandler onFix = (s, e) => fixes.Add((LocationUpdatedEventArgs)e);
			EventHandler onNear = (s, e) => {
				var a = (LocationNearbyEventArgs)e;
				// Records each event as item type and id; a Chapter gives its own id, and anything
				// else is read as a WPFeature.
				nearby.Add(a.ItemType + ":" + (a.ItemInfo is Chapter c ? c.id : ((WPFeature)a.ItemInfo).id));
			};
			LocationManager.LocationUpdated += onFix;
			LocationManager.Nearby += onNear;
			try
			{
				LocationManager.Waypoints = Trail();
				LocationManager.Chapters = new List<Chapter> { new Chapter { id = 11, chapter_id = "c1" }, new Chapter { id = 12, chapter_id = "c2" } };
				// This fix comes before WatchFeatures is set, so it raises LocationUpdated but no
				// Nearby; it is the first of the nine fixes counted below.
				At(55.0005);
				Assert.Empty(nearby);
				LocationManager.WatchFeatures = true;
				// Trace: 55.0002 is A's first arrival (Waypoint:1); 55.0001 stays at A and adds
				// nothing; 55.0005 is B's first (Waypoint:2); 55.01, about 1 km north, leaves
				// both; 55.0005 is B's second arrival (Chapter:12, chapter c2); 55.0002 is A's
				// second (Chapter:11); the last two are third arrivals and add nothing.
				foreach (double lat in new[] { 55.0002, 55.0001, 55.0005, 55.01, 55.0005, 55.0002, 55.0005, 55.0002 })
					At(lat);
				Assert.Equal(new[] { "Waypoint:1", "Waypoint:2", "Chapter:12", "Chapter:11" }, nearby);
				Assert.Equal(9, fixes.Count);
				Assert.Equal(new[] { -3, 55.0002 }, new[] { fixes[8].Lon, fixes[8].Lat });

				// A new Waypoints object restarts the arrival counts, and without chapters B's
				// second arrival gives the waypoint again.
				LocationManager.Waypoints = Trail();
				LocationManager.Chapters = null;
				At(55.01); At(55.0005); At(55.01); At(55.0005);
				Assert.Equal(new[] { "Waypoint:2", "Waypoint:2" }, nearby.Skip(4));
			}
			finally
			{
				// The events are static, so the handlers must be removed or they would keep
				// writing into this test's lists from later tests.
				LocationManager.LocationUpdated -= onFix;
				LocationManager.Nearby -= onNear;
				ResetLocation();
			}
		}

		[Fact]
		public void Location_NearbyAudioDistance()
		{
			ResetLocation();
			var heard = new List<LocationNearbyAudioEventArgs>();
			EventHandler onAudio = (s, e) => heard.Add((LocationNearbyAudioEventArgs)e);
			LocationManager.NearbyAudio += onAudio;
			try
			{
				LocationManager.Waypoints = Trail();
				At(55.0002);
				Assert.Empty(heard);
				LocationManager.WatchWaypointsAudio = true;
				// The same fix, now with audio watching on, raises exactly one event, for waypoint
				// A.
				At(55.0002);
				Assert.Equal(1, ((WPFeature)heard.Single().ItemInfo).id);
				Assert.InRange(heard[0].distance, 21.7, 22.8); // 0.0002 deg of latitude = 22.2 m
				At(55.0013); // 78 m from B, beyond AudioAlertDistance1
				Assert.Single(heard);
			}
			finally
			{
				LocationManager.NearbyAudio -= onAudio;
				ResetLocation();
			}
		}

		[Fact]
		public void Utility_DateDiffAndRegionCode()
		{
			// One day across a month end counts as 1 month, so this counts month changes rather
			// than whole elapsed months.
			Assert.Equal(1, Utility.DateDiff(new DateTime(2012, 1, 31), new DateTime(2012, 2, 1), "month"));
			Assert.Equal(1, Utility.DateDiff(new DateTime(2012, 1, 1), new DateTime(2012, 1, 2, 23, 0, 0), "day"));
			// An unknown unit throws, and Assert.Throws needs the exact type Exception, not a
			// subclass.
			Assert.Throws<Exception>(() => Utility.DateDiff(DateTime.Now, DateTime.Now, "fortnight"));
			// App.ISORegionCode is static, so finally puts it back to null; the first case shows
			// the stored code is trimmed.
			try
			{
				App.ISORegionCode = " WLS ";
				Assert.Equal("WLS", Utility.GetISORegionCode());
				App.ISORegionCode = "CY";
				Assert.Equal("GBR", Utility.GetISORegionCode());
			}
			finally { App.ISORegionCode = null; }
		}
	}
}
