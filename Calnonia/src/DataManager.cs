/*
 * Gives the app one static entry point for reading and writing its stored entities and for loading
 * per-route JSON files. Most methods hand straight off to CalnoniaDatabase, or for files to
 * JSONSource.GetTable through JSONObject, and the class keeps no state of its own. Single-item
 * reads come in two kinds: GetItem on the integer database key (the ByDBID forms and
 * GetRoute(int)), or a filter on an entity field that returns the first match or null.
 * RouteManager reaches storage only through these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.DL;

namespace Calnonia
{
	namespace DAL
	{
		/// <summary>
		/// Lookups mostly load a whole table through GetItems and filter it in memory, so each
		/// query scans every row. Save methods signal failure in two ways: SaveRow and SaveRows
		/// return 1, while the others set -1 and then rethrow, so their -1 is never seen.
		/// </summary>
		public static class DataManager
		{
			public static T JSONObject<T>(string sourceFile)
			{
				// Returns default(T) when the file is missing, so for a class type the caller gets
				// null; RouteManager.GetRouteData checks the file first and turns that case into
				// an empty Route.
				return JSONSource.GetTable<T>(sourceFile);
			}

            /// <summary>
            /// Returns 0 on success and 1 on failure; the exception is only logged and not
            /// rethrown.
            /// </summary>
            public static int SaveRow<T>(T row) where T : BL.Contracts.IBusinessEntity
            {
				// Failure here is reported only through the return value, so a caller must test
				// for 1; RouteManager.SaveRouteProperties takes this path.
				int result = 0;
                try
                {
                    CalnoniaDatabase.SaveItem<T>(row);
                }
                catch (Exception ex)
                {
                    // Only the message is passed on; the stack trace and any inner exception are
                    // dropped.
                    App.Write(ex.Message);
                    result = 1;
                }
                return result;
            }

			/// <summary>
			/// The whole batch goes through one SaveItems call, so the caller sees a single 1 for
			/// the batch with no sign of which row failed.
			/// </summary>
			public static int SaveRows<T>(IEnumerable<T> rows) where T : BL.Contracts.IBusinessEntity
			{
				int result = 0;
				try
				{
					CalnoniaDatabase.SaveItems<T>(rows);
				}
				catch (Exception ex)
				{
                    App.Write(ex.Message);
					result = 1;
				}
				return result;
			}



			/// <summary>
			/// Uses GetItem on the key rather than scanning the table, unlike the string overload
			/// below.
			/// </summary>
			public static Routes GetRoute(int id)
			{
				return CalnoniaDatabase.GetItem<Routes>(id);
			}

			public static Routes GetRoute(string route_id)
			{
				// Matches on the string route id, not the integer database key used by
				// GetRoute(int).
				return CalnoniaDatabase.GetItems<Routes>().Where(route => route.id == route_id).FirstOrDefault<Routes>();
			}

            /// <summary>
            /// Feeds RouteManager.GetRoutes and, before it sorts by distance,
            /// RouteManager.GetRoutesByPosition, so both follow the same category rule.
            /// </summary>
            public static System.Collections.Generic.IEnumerable<Routes> GetRoutes(string trail_category, string trail_language)
            {
                // The category is lower-cased and spaces are removed before the test, so "Horse
                // Riding" becomes "horseriding".
                trail_category = trail_category.ToLower().Replace(" ", string.Empty);
                
                // This is a substring test, so a value such as "allwalks" also passes it. The
                // Where clause that follows still needs an exact match with route.category.
                if (trail_category.Contains("walks") 
                    || trail_category.Contains("running") 
                    || trail_category.Contains("horseriding"))
                {
                    // Both sides are compared with ==, so a stored category must already be
                    // lower-case with no spaces to match: a route saved as "Horse Riding" is not
                    // returned for any input. The language test is exact and case-sensitive too.
                    return CalnoniaDatabase.GetItems<Routes>().Where(route => route.category == trail_category && route.trail_language == trail_language);
                }
                else
                {
                    // Any other category, including an empty one, returns every route in the given
                    // language. A null category throws at ToLower.
                    return CalnoniaDatabase.GetItems<Routes>().Where(route => route.trail_language == trail_language);
                }

            }

			/// <summary>
			/// Returns only the first properties row for the route; GetAllRouteProperties below
			/// returns every row, which is what RouteManager.ClearRouteProperties deletes.
			/// </summary>
			public static RouteProperties GetRouteProperties(string route_id)
			{
				return CalnoniaDatabase.GetItems<RouteProperties>().Where(route => route.route_id == route_id).FirstOrDefault<RouteProperties>();
			}


			public static System.Collections.Generic.IEnumerable<RouteProperties> GetAllRouteProperties(string route_id)
			{
				// The filter is deferred, so it runs each time the result is enumerated, not when
				// this method returns.
				return CalnoniaDatabase.GetItems<RouteProperties>().Where(route => route.route_id == route_id);
			}

			public static int SaveRoute(Routes route)
			{
				int result = 0;
				try
				{
					CalnoniaDatabase.SaveItem<Routes>(route);
				}
				catch (Exception ex)
				{
					result = -1;
					// Rethrowing with "throw ex" resets the stack trace to this line.
					throw ex;
				}
				return result;
			}

			/// <summary>
			/// RouteManager.SaveRouteProperties goes through SaveRow instead, so saving the same
			/// row either throws here or returns 1 there, depending on the path taken.
			/// </summary>
			public static int SaveRouteProperties(RouteProperties route)
			{
                 int result = 0;
                try { CalnoniaDatabase.SaveItem<RouteProperties>(route); }
                catch (Exception ex)
                {
                    result = -1;
                    throw ex;
                }
                return result;
            }

			public static int SaveRoutes(IEnumerable<Routes> routes)
			{
				int result = 0;
				try
				{
					CalnoniaDatabase.SaveItems<Routes>(routes);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}
				return result;
			}

			public static int ClearRoutes()
			{
				int result = 0;
				try { 
					// Routes are cleared before their properties; if the second clear throws, the
					// routes are already gone.
					CalnoniaDatabase.ClearTable<Routes>(); 
					CalnoniaDatabase.ClearTable<RouteProperties>();
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}
				return result;
			}

			/// <summary>
			/// The id is the database key; RouteManager.ClearRouteProperties deletes by DBID
			/// through CalnoniaDatabase directly and does not call this method.
			/// </summary>
			public static int DeleteRouteProperties(int id)
			{
				int result = 0;
				try
				{
					CalnoniaDatabase.DeleteItem<RouteProperties>(id);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}
				return result;
			}


			/// <summary>
			/// Returns the same table as GetFavorites below.
			/// </summary>
			public static System.Collections.Generic.IEnumerable<Favorite> GetFaves()
			{
				return CalnoniaDatabase.GetItems<Favorite>();
			}

			public static System.Collections.Generic.IEnumerable<Routes> GetFavouriteRoutes()
			{
				// The favourites table is queried again for every route row. The item_id values
				// are compared with route ids whatever the favourite type is.
				return CalnoniaDatabase.GetItems<Routes>().Where(route => CalnoniaDatabase.GetItems<Favorite>().Select(fave => fave.item_id).Contains(route.id));
			}



			/// <summary>
			/// The type is stored as the enum's integer value and the item id as given, with no
			/// trimming or case change. SaveItem's own return value is passed straight back, and
			/// with no try/catch here any exception reaches the caller.
			/// </summary>
			public static int SaveFavorite(ItemTypes FaveType, string item)
			{
				Favorite fave = new Favorite
				{
					item_id = item,
					type = (int)FaveType
				};
				// A favourite is saved without any duplicate check, so the same item can be stored
				// more than once.
				return CalnoniaDatabase.SaveItem(fave);
			}

			public static IEnumerable<Favorite> GetFavorites()
			{
				return CalnoniaDatabase.GetItems<Favorite>();
			}

			/// <summary>
			/// Deletes by database key, not by item_id, so the caller needs the stored Favorite row
			/// to remove a favourite.
			/// </summary>
			public static int DeleteFavorite(int id)
			{
				int result = 0;
                try
                {
                    CalnoniaDatabase.DeleteItem<Favorite>(id);
                }
                catch (Exception ex)
                {
				    result = -1;
				    throw ex;
                }
				return result;
			}


			public static Chapter GetChapter(int id)
			{
				// Matches the entity id field, not the database key; GetItem is used for DBID
				// lookups.
				return CalnoniaDatabase.GetItems<Chapter>().Where(chapter => chapter.id == id).FirstOrDefault<Chapter>();
			}

			/// <summary>
			/// chapter_id is a string field separate from the integer id matched by the overload
			/// above.
			/// </summary>
			public static Chapter GetChapter(string chapter_id)
			{
				return CalnoniaDatabase.GetItems<Chapter>().Where(chapter => chapter.chapter_id == chapter_id).FirstOrDefault<Chapter>();
			}

			/// <summary>
			/// Chapters come back in the order the table yields them; nothing here sorts them.
			/// </summary>
			public static IEnumerable<Chapter> GetChaptersForRoute(string route_id)
			{
				return CalnoniaDatabase.GetItems<Chapter>().Where(chapter => chapter.route_id == route_id);
			}

			public static int SaveChapters(IEnumerable<Chapter> chapters)
			{
				int result = 0;

				try
				{
					CalnoniaDatabase.SaveItems<Chapter>(chapters);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}

				return result;
			}


			/// <summary>
			/// Uses the database key through GetItem, while GetQuizQuestion below scans for the
			/// entity id; the two numbers need not be equal.
			/// </summary>
			public static QuizQuestion GetQuizQuestionByDBID(int id)
			{
				return CalnoniaDatabase.GetItem<QuizQuestion>(id);
			}
			
            public static QuizQuestion GetQuizQuestion(int question_id)
			{
				return CalnoniaDatabase.GetItems<QuizQuestion>().Where(question => question.id == question_id).FirstOrDefault<QuizQuestion>();
			}

			public static IEnumerable<QuizQuestion> GetQuizQuestionsForRoute(string route_id)
			{
				return CalnoniaDatabase.GetItems<QuizQuestion>().Where(question => question.route_id == route_id);
			}

			public static int SaveQuizQuestions(IEnumerable<QuizQuestion> question)
			{
				int result = 0;

				try
				{
					CalnoniaDatabase.SaveItems<QuizQuestion>(question);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}

				return result;
			}

			public static Audio GetAudioByDBID(int id)
			{
				return CalnoniaDatabase.GetItem<Audio>(id);
			}

			/// <summary>
			/// Matches the entity id field; GetAudioByDBID above is the database-key lookup.
			/// </summary>
			public static Audio GetAudio(int audio_id)
			{
				return CalnoniaDatabase.GetItems<Audio>().Where(audio => audio.id == audio_id).FirstOrDefault<Audio>();
			}

			/// <summary>
			/// Returns only the first matching audio row even if several rows share the same
			/// related feature id; the chapter lookup below behaves the same way.
			/// </summary>
			public static Audio GetAudioForFeature(int feature_id)
			{
				return CalnoniaDatabase.GetItems<Audio>().Where(audio => audio.relatedFeatureId == feature_id).FirstOrDefault<Audio>();
			}

			public static Audio GetAudioForChapter(int chapter_id)
			{
				return CalnoniaDatabase.GetItems<Audio>().Where(audio => audio.relatedChapterId == chapter_id).FirstOrDefault<Audio>();
			}

			public static IEnumerable<Audio> GetAudioForRoute(string route_id)
			{
				return CalnoniaDatabase.GetItems<Audio>().Where(audio => audio.route_id == route_id);
			}

			public static int SaveTrailAudio(IEnumerable<Audio> audio)
			{
				int result = 0;

				try
				{
					CalnoniaDatabase.SaveItems<Audio>(audio);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}

				return result;
			}


			public static SeldebexBeacon GetBeaconByDBID(int id)
			{
				return CalnoniaDatabase.GetItem<SeldebexBeacon>(id);
			}

			public static SeldebexBeacon GetBeacon(int major, int minor, int trail_id)
			{
				// A beacon is found by major, minor and trail together; the first match wins if
				// there are duplicates.
				return CalnoniaDatabase.GetItems<SeldebexBeacon>().Where(beacon => beacon.major == major && beacon.minor == minor && beacon.trail == trail_id).FirstOrDefault<SeldebexBeacon>();
			}

			/// <summary>
			/// Beacons are grouped by an integer trail, not the string route_id used by the other
			/// route-scoped lookups.
			/// </summary>
			public static IEnumerable<SeldebexBeacon> GetBeaconsForTrail(int trail_id)
			{
				return CalnoniaDatabase.GetItems<SeldebexBeacon>().Where(beacon => beacon.trail == trail_id);
			}

			public static int SaveBeacons(IEnumerable<SeldebexBeacon> beacons)
			{
				int result = 0;

				try
				{
					CalnoniaDatabase.SaveItems<SeldebexBeacon>(beacons);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}

				return result;
			}

            public static PublisherLanguage GetPublisherLanguageDBID(int id)
            {
				return CalnoniaDatabase.GetItem<PublisherLanguage>(id);
            }

			/// <summary>
			/// Codes are compared exactly, so "EN" and "en" do not match each other.
			/// </summary>
			public static PublisherLanguage GetPublisherLanguageBy2DigitCode(string code)
			{
				return CalnoniaDatabase.GetItems<PublisherLanguage>().Where(lang => lang.ISO2DigitCode == code).FirstOrDefault<PublisherLanguage>();
			}

			public static PublisherLanguage GetPublisherLanguageBy3DigitCode(string code)
			{
				return CalnoniaDatabase.GetItems<PublisherLanguage>().Where(lang => lang.ISO3DigitCode == code).FirstOrDefault<PublisherLanguage>();
			}

			public static IEnumerable<PublisherLanguage> GetPublisherLanguages()
			{
				// The Select is an identity projection, so the rows come back as stored.
				return CalnoniaDatabase.GetItems<PublisherLanguage>().Select(lang => lang);
			}

			public static int SavePublisherLanguages(IEnumerable<PublisherLanguage> lang)
			{
				int result = 0;

				try
				{
					CalnoniaDatabase.SaveItems<PublisherLanguage>(lang);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}

				return result;
			}

			public static int ClearPublisherLanguages()
			{
				int result = 0;
				try { 
					CalnoniaDatabase.ClearTable<PublisherLanguage>(); 
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}
				return result;
			}

            public static PublisherHomepage GetPublisherHomepageDBID(int id)
            {
				return CalnoniaDatabase.GetItem<PublisherHomepage>(id);
            }

			public static PublisherHomepage GetPublisherHomepage(int id)
			{
				return CalnoniaDatabase.GetItems<PublisherHomepage>().Where(homepage => homepage.id == id).FirstOrDefault<PublisherHomepage>();
			}

			public static PublisherHomepage GetNearestPublisherHomepage()
			{
				// Returns the first stored homepage; nothing here compares distance or position.
				return CalnoniaDatabase.GetItems<PublisherHomepage>().Select(homepage => homepage).FirstOrDefault<PublisherHomepage>();
			}

			public static IEnumerable<PublisherHomepage> GetPublisherHomepages()
			{
				return CalnoniaDatabase.GetItems<PublisherHomepage>().Select(homepage => homepage);
			}

			/// <summary>
			/// Clears only the homepage table; unlike ClearRoutes, no related table is cleared with
			/// it.
			/// </summary>
			public static int ClearPublisherHomepages()
			{
				int result = 0;
				try { 
					CalnoniaDatabase.ClearTable<PublisherHomepage>(); 
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}
				return result;
			}



			/// <summary>
			/// Scans the table for the entity id, while GetFeatureByDBID below uses the database
			/// key.
			/// </summary>
			public static FeatureProperties GetFeature(int feature_id)
			{
				return CalnoniaDatabase.GetItems<FeatureProperties>().Where(feature => feature.id == feature_id).FirstOrDefault<FeatureProperties>();
			}

            public static FeatureProperties GetFeatureByDBID(int DBID)
            {
                return CalnoniaDatabase.GetItem<FeatureProperties>(DBID);
            }

			public static IEnumerable<FeatureProperties> GetFeaturesForRoute(string route_id)
			{
				return CalnoniaDatabase.GetItems<FeatureProperties>().Where(feature => feature.route_id == route_id);
			}

			public static Settings GetSettings()
			{
				// Settings are treated as a single row; only the first is read.
				return CalnoniaDatabase.GetItems<Settings>().FirstOrDefault<Settings>();
			}

			/// <summary>
			/// With no key check here, whether this replaces the settings row or adds another is
			/// left to SaveItem; GetSettings only ever reads the first row.
			/// </summary>
			public static int SaveSettings(Settings setting)
			{
				int result = 0;
				try
				{
					CalnoniaDatabase.SaveItem<Settings>(setting);
				}
				catch (Exception ex)
				{
					result = -1;
					throw ex;
				}
				return result;
			}

			/// <summary>
			/// Builds GeoPath/routes/{route_id}/{ResourceFolder}/{JsonFolder}, the same folder
			/// RouteManager.GetRouteData uses for the route file.
			/// </summary>
			public static Waypoints GetWaypoints(string route_id)
			{
				string filepath = System.IO.Path.Combine(Calnonia.Core.Utility.GeoPath, "routes", route_id, Constants.ResourceFolder);
					filepath = System.IO.Path.Combine(filepath, Constants.JsonFolder);
					// Only the folder is checked. If the folder exists but the waypoint file does
					// not, the result is null rather than an empty Waypoints.
					if (!System.IO.Directory.Exists(filepath))
						return new Waypoints();
					Waypoints obj = JSONObject<Waypoints>(System.IO.Path.Combine(filepath, Constants.JSONWaypoints));
					return obj;
			}

            /// <summary>
            /// Searches the stored WPProperties rows by entity id; it does not read the waypoint
            /// JSON that GetWaypoints loads.
            /// </summary>
            public static WPProperties GetWaypoint(int id)
            {
                return CalnoniaDatabase.GetItems<WPProperties>().Where(waypoint => waypoint.id == id).FirstOrDefault<WPProperties>();
            }

            public static System.Collections.Generic.IEnumerable<WPProperties> GetAllWaypointProperties(string route_id)
            {
                return CalnoniaDatabase.GetItems<WPProperties>().Where(waypoint => waypoint.route_id == route_id);
            }

            public static PromoProperties GetPromoPropertiesByDBID(int DBID)
            {
                return CalnoniaDatabase.GetItem<PromoProperties>(DBID);
            }

            public static PromoProperties GetPromoProperties(int id)
            {
                return CalnoniaDatabase.GetItems<PromoProperties>().Where(promo => promo.id == id).FirstOrDefault<PromoProperties>();
            }

            public static System.Collections.Generic.IEnumerable<PromoProperties> GetPromos(string route_id)
            {
                return CalnoniaDatabase.GetItems<PromoProperties>().Where(promo => promo.route_id == route_id);
            }

            /// <summary>
            /// As with the other rethrowing save methods, a successful save returns 0 and a failed
            /// one never returns a value.
            /// </summary>
            public static int SavePromoProperties(PromoProperties props)
            {
                int result = 0;
                try
                {
                    CalnoniaDatabase.SaveItem<PromoProperties>(props);
                }
                catch (Exception ex)
                {
                    result = -1;
                    throw ex;
                }
                return result;
            }

		}
	}
}
