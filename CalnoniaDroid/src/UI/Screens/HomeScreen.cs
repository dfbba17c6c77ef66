using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Calnonia.BL;
using Calnonia.BL.Contracts;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Calnonia.DAL;
using Calnonia.DL;
using Calnonia.Droid.Adapters;
using Xamarin.Geolocation;

namespace Calnonia.Droid.UI.Screens
{
	/// <summary>
	/// The trail list: nearest routes of the preferred activity, the favourites or a search's
	/// answer. Selecting a route downloads its package when needed and opens the route page.
	/// </summary>
	[Activity(Label = "Calnonia.HomeScreen", ScreenOrientation = ScreenOrientation.Portrait)]
	public class HomeScreen : CalnoniaViewController
	{
		// A locale change restarts the screen, so two lists can load at once; the refresh clears
		// and refills the route table, so they take turns.
		private static object locker = new object();
		private ListView routeListView;
		private RouteListAdapter routesAdapter;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			if (!Utility.SettingsAgreed())
			{
				base.StartActivity(typeof(Terms));
				OverridePendingTransition(0, Resource.Animation.fadeout);
			}

			SetContentView(Resource.Layout.HomeScreen);
			SetupDrawers(bundle, (int)DrawerTypes.MainMenu);
			routeListView = FindViewById<ListView>(Resource.Id.routeListView);
			routeListView.ItemClick += RouteSelected;

			string searchText = Intent.GetStringExtra("searchtext");
			bool nearby = Intent.GetBooleanExtra("nearby", false);
			string selectedRouteId = Intent.GetStringExtra("selectedRouteId");
			List<Routes> routes = null;

			ShowProgress(Resources.GetString(Resource.String.LoadingTrails));
			Task.Factory.StartNew(() => {
				// The position is asked for as HomepageActivity asks, since the GeoLocator that feeds
				// LocationManager starts only in OnResume; its last fix stands in when none comes in time.
				double lon = LocationManager.Lon, lat = LocationManager.Lat;
				var locator = new Geolocator(this) { DesiredAccuracy = 500 };
				if ((searchText == null || nearby) && locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
				{
					Task<Position> fix = locator.GetPositionAsync(5000);
					try
					{
						lon = fix.Result.Longitude;
						lat = fix.Result.Latitude;
					}
					catch (AggregateException) { }
					locator.StopListening();
				}
				lock (locker)
				{
					var settings = SettingsManager.GetSettings();
					if (searchText == null)
					{
						CalnoniaApp.UpdateTrailList();
						routes = RouteManager.GetRoutesByPosition(lon, lat, Utility.preferredActivity(settings.PreferedActivity), Utility.GetISORegionCode()).ToList();
					}
					else if (searchText == "FAVOURITES")
						routes = DataManager.GetFavouriteRoutes().ToList();
					else
						routes = new Calnonia.API.Calnonia().SearchRoutes(ClientConstants.APIBasePublisherId, searchText, nearby, lon, lat);
				}
			}).ContinueWith(t => {
				HideProgress();
				routesAdapter = new RouteListAdapter(this, routes ?? new List<Routes>());
				routeListView.Adapter = routesAdapter;
				if (selectedRouteId != null)
				{
					Routes route = RouteManager.GetRoute(selectedRouteId);
					if (route != null)
						SelectRoute(route);
				}
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		protected override void OnResume()
		{
			base.OnResume();
			if (CalnoniaApp.Locator == null)
				CalnoniaApp.Locator = new GeoLocator();
			CalnoniaApp.Locator.Start();

			// The track recorded on the trail map is sent once, then a fresh list starts.
			if (App.GeoArray.Count > 0)
			{
				List<string> track = App.GeoArray;
				App.GeoArray = new List<string>();
				string installId = SettingsManager.GetSettings().InstallId.ToString();
				System.Threading.ThreadPool.QueueUserWorkItem(o => RouteManager.AnalyticsGPSUpload(installId, track));
			}
		}

		protected override void OnPause()
		{
			base.OnPause();
			if (CalnoniaApp.Locator != null)
				CalnoniaApp.Locator.Stop();
		}

		private void RouteSelected(object sender, AdapterView.ItemClickEventArgs e)
		{
			// A search answer comes from the server, so the stored row is used when there is one.
			Routes route = routesAdapter[e.Position];
			SelectRoute(RouteManager.GetRoute(route.id) ?? route);
		}

		/// <summary>
		/// Starts the per-trail popup and audio counters afresh, fetches the route's package when it
		/// is not downloaded or the server has a newer version, loads a downloaded one that a list
		/// refresh cleared from its unpacked package, then opens the route page.
		/// </summary>
		private void SelectRoute(Routes route)
		{
			App.SelectedRoute = route;
			App.ChaptersShown = new Dictionary<int, int>();
			App.WaypointsShown = new Dictionary<int, int>();
			App.FeaturesShown = new Dictionary<int, int>();
			App.WaypointAudioPlayed1 = new List<int>();
			App.WaypointAudioPlayed2 = new List<int>();
			App.WaypointAudioPlayed3 = new List<int>();

			ShowProgress(Resources.GetString(Resource.String.TrailDownload));
			Task.Factory.StartNew(() => {
				bool update = route.downloaded && route.NewVersionAvailable();
				if (update)
					route.UpdateRoute();
				// A refresh of the route list clears the stored route properties, so those are
				// loaded again from the package on disk.
				if (!route.downloaded || update)
					DownloadRoute(route);
				else if (route.properties == null)
					LoadRoute(route);
			}).ContinueWith(t => {
				HideProgress();
				if (t.IsFaulted)
				{
					App.Write(t.Exception.Message);
					ShowMessage(Resources.GetString(Resource.String.TrailDownloadFailed));
					return;
				}
				StartActivity(typeof(RouteScreen));
				OverridePendingTransition(0, Resource.Animation.fadeout);
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Fetches the package into the route's folder, unpacks and loads it, then reports the download.
		/// </summary>
		private void DownloadRoute(Routes route)
		{
			string zipFile = Path.Combine(route.HomePath, Utility.GetURLFilename(route.url));
			new WebClient().DownloadFile(route.url, zipFile);
			CalnoniaApp.ExtractZipFile(zipFile, route.HomePath);
			LoadRoute(route);
			RouteManager.AnalyticsTrailDownloaded(route.id, SettingsManager.GetSettings().InstallId.ToString());
		}

		/// <summary>
		/// Loads the unpacked package's JSON files into the store in place of the route's earlier rows.
		/// </summary>
		private void LoadRoute(Routes route)
		{
			string json = route.JsonPath;
			Replace(RouteManager.GetAllRouteProperties(route.id), new List<RouteProperties> { RouteManager.GetRouteData(route.id).properties });
			Replace(WaypointManager.GetAllWaypointProperties(route.id), WaypointManager.GetWaypointsFromJSON(Path.Combine(json, Constants.JSONWaypoints)).GetAllProperties());
			Replace(DataManager.GetFeaturesForRoute(route.id), DataManager.JSONObject<Features>(Path.Combine(json, Constants.JSONFeatures)).GetAllProperties());
			Replace(DataManager.GetPromos(route.id), DataManager.JSONObject<Promos>(Path.Combine(json, Constants.JSONPromos)).GetAllProperties());
			Replace(DataManager.GetChaptersForRoute(route.id), DataManager.JSONObject<List<Chapter>>(Path.Combine(json, Constants.JSONChapters)));
			Replace(DataManager.GetQuizQuestionsForRoute(route.id), DataManager.JSONObject<List<QuizQuestion>>(Path.Combine(json, Constants.JSONQuestions)));
			Replace(DataManager.GetAudioForRoute(route.id), DataManager.JSONObject<List<Audio>>(Path.Combine(json, Constants.JSONAudio)));
			Replace(DataManager.GetBeaconsForTrail(Convert.ToInt32(route.id)), DataManager.JSONObject<List<SeldebexBeacon>>(Path.Combine(json, Constants.JSONBeacons)));

			route.downloaded = true;
			RouteManager.SaveRoute(route);
		}

		private static void Replace<T>(IEnumerable<T> oldRows, List<T> newRows) where T : IBusinessEntity, new()
		{
			foreach (T row in oldRows.ToList())
				CalnoniaDatabase.DeleteItem<T>(row.DBID);
			if (DataManager.SaveRows<T>(newRows) != 0)
				throw new IOException("Could not store " + typeof(T).Name);
		}
	}
}
