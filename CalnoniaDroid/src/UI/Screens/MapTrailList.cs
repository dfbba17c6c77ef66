/*
 * Shows a trail map from a bundled HTML page in a WebView and passes events between the page's
 * JavaScript and native screens. OnCreate builds the view and calls InitMap, which attaches the
 * JavaScript bridge and the page-loaded handler before loading the page. When the page reports it
 * has loaded, MapViewReady asks it to draw the trail locations, then starts a geolocator and a
 * timer that sends the user's position to the page every ten seconds. Page events hide the spinner
 * or open an overlay fragment with route details. The pause, stop and destroy methods halt the
 * timer and locator, and OnResume restarts them.
 */
using System.Threading;
using System;
using System.Drawing;
using System.Text;
using System.Globalization;
using System.IO;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Core;
using System.Resources;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Android.Util ;
using Android.Graphics;
using Android.Graphics.Drawables;


namespace Calnonia.Droid.UI.Screens
{
	[Activity(Label = "MapTrailList", Theme = "@android:style/Theme.Holo.Light", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait )]
	public class MapTrailList : CalnoniaViewController
	{  
		/// <summary>
		/// Exposed to page JavaScript as "MTApp"; its OnEventReceived events arrive in
		/// jsEventReceived.
		/// </summary>
		private JStoCS jsCallback;
		private CalnoniaWebClient _webClient;
		private WebView _map;
		/// <summary>
		/// Static, so every instance of this screen shares one lock; when ShowOverlay is called off
		/// the UI thread, the posted body may run after the lock is released.
		/// </summary>
		private static object locker = new object();        
		/// <summary>
		/// One fragment is reused for every route; ShowOverlay refills its properties before each
		/// show.
		/// </summary>
		private OverlayFragment MapOverlay = new OverlayFragment();
		/// <summary>
		/// Created only in MapViewReady, so it stays null until the page has loaded.
		/// </summary>
		private Timer timer;

		public MapTrailList() : base()
		{
		}

		/// <summary>
		/// Set in MapViewReady; it stops InitMap from loading twice and keeps lifecycle methods
		/// away from the locator before it exists.
		/// </summary>
		private bool MapLoaded { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			styleActionBar ();
			try{ 
				jsCallback = new JStoCS(this);

				SetContentView (Resource.Layout.MapTrailList);
				SetupDrawers(bundle, (int)DrawerGroup.Map);
				_map = FindViewById<WebView> (Resource.Id.mapmapcontainer);
				_webClient = new CalnoniaWebClient (); 
				MapLoaded = false; 
				InitMap();
			}
			catch(System.Exception e) {
				// If setup fails, the error is reported and the user is sent to HomeScreen
				// instead.
				Xamarin.Insights.Report(e);
				App.Write("A Problem occured with map trail page " + e.Message);
				StartActivity (typeof( Calnonia.Droid.UI.Screens.HomeScreen));
				OverridePendingTransition (0, Calnonia.Droid.Resource.Animation.no_animation);
			}
		}

		protected void InitMap()
		{
			if (!MapLoaded) {
				var url = Path.Combine ("file:///android_asset/",  Constants.MapTrailListEntryPoint);
				RunOnUiThread (() => {
					ShowProgress (Resources.GetString (Calnonia.Droid.Resource.String.spinnerLoadClosestTrail));
				});
				_map.Settings.JavaScriptEnabled = true;
				_map.SetWebChromeClient (new WebChromeClient ());
				// The bridge and handlers are attached before LoadUrl so that the page's first
				// calls and its load event are not missed.
				_map.AddJavascriptInterface (jsCallback, "MTApp");
				_webClient.PageLoaded += new CalnoniaWebClient.PageLoadedEventHandler(MapViewReady);
				_map.SetWebViewClient (_webClient);
				jsCallback.OnEventReceived += jsEventReceived;
				_map.LoadUrl (url);
			}
		}

		private void MapViewReady () {
			MapLoaded = true;
			
			// Calls showTrailLocations with the API base URL plus the route-points path, formed by
			// inserting the publisher id.
			_map.LoadUrl ("javascript:showTrailLocations('" + Constants.APIBaseUrl + string.Format(Constants.APIBaseRoutesAsPoints, ClientConstants.APIBasePublisherId) + "');");
			CalnoniaApp.Locator = new GeoLocator ();
			CalnoniaApp.Locator.Start ();
			// A due time of 0 fires at once, then every 10000 ms on a thread-pool thread.
			timer = new System.Threading.Timer(new TimerCallback(updateUserPosition), null, 0, 10000);
		}

		private void updateUserPosition(object obj)
		{
			try {
				//hack because the callback is not raised on the ui thread.
				RunOnUiThread (() => {		
					// InvariantCulture keeps a dot decimal separator; a comma culture would turn
					// 4.5 into "4,5" and split the JavaScript arguments. Longitude is passed
					// first.
					_map.LoadUrl ("javascript:setUserPosition(" + LocationManager.Lon.ToString (CultureInfo.InvariantCulture) + ", " + LocationManager.Lat .ToString(CultureInfo.InvariantCulture) + ");");
				});
			}
			catch (System.Exception e) {
				App.Write("A problem occured updating userposition " + e.Message);
			}
		}
			
		/// <summary>
		/// The result is always 0.
		/// </summary>
		private int ShowOverlay(ItemTypes type, string image, string text, object itemData)
		{
			lock (locker) {
				RunOnUiThread (() => {
					if (!string.IsNullOrEmpty (image)) {
						MapOverlay.Image = image;
					}
					MapOverlay.OverlayType = type;
					MapOverlay.OverlayItem = itemData;
					MapOverlay.BodyCode = text;
					// itemData must be non-null; its string form becomes the feature id.
					MapOverlay.FeatureId = itemData.ToString ();
					FragmentTransaction trans = FragmentManager.BeginTransaction();
					try {
						// Detach then Attach rebuilds the already-added fragment's view with the
						// new values; otherwise it is added into the map container.
						if (MapOverlay.IsAdded) {
							trans.Detach (MapOverlay);
							trans.Attach (MapOverlay);
							trans.Show (MapOverlay);
						} else {
							trans.Add (Resource.Id.mapmapcontainer, MapOverlay);
						}
						trans.Show (MapOverlay);
						trans.Commit ();
					} catch {
					}
				});
			}
			return 0;
		}
			
		protected override void OnPause() {
			try {
				base.OnPause ();
				if (timer != null) {
					// Infinite due time and period stop the timer without disposing it, so
					// OnResume can restart it with Change.
					timer.Change (Timeout.Infinite, Timeout.Infinite);
				}
				// Any exception here is swallowed, and the steps after it are skipped.
				_progressDialog.Dismiss ();
				if (MapLoaded && CalnoniaApp.Locator != null) {
					CalnoniaApp.Locator.Stop ();
				}
			} catch {}
		}

		protected override void OnResume()
		{
			try {
				base.OnResume ();
				// Before the page has loaded, timer is null and this throws into the catch;
				// MapLoaded is still false then, so nothing is skipped.
				timer.Change (0, 10000);
				if (MapLoaded) {
					if (CalnoniaApp.Locator == null)
					{
						CalnoniaApp.Locator = new GeoLocator ();
					}
					CalnoniaApp.Locator.Start ();
				}
			} catch {}
		}

		protected override void OnDestroy() {
			try {
				base.OnDestroy ();
				_progressDialog.Dismiss ();
				if (timer != null) {
					timer.Change (Timeout.Infinite, Timeout.Infinite);
				}
				if (MapLoaded && CalnoniaApp.Locator != null) {
					CalnoniaApp.Locator.Stop ();
				}
			} catch {}
		}

		protected override void OnStop() {
			try {
				base.OnStop ();
				_progressDialog.Dismiss ();
				if (timer != null) {
					timer.Change (Timeout.Infinite, Timeout.Infinite);
				}
				if (MapLoaded && CalnoniaApp.Locator != null) {
					CalnoniaApp.Locator.Stop ();
				}
			} catch {}
		}

		private void jsEventReceived(object sender, JSEventReceivedArgs e)
		{
			string flyoutTitle = string.Empty;

			switch (e.EventName) {
				case "hideprogress":
					RunOnUiThread(delegate() {
						HideProgress ();
					});
					break;
				case "routesOverlay":
					// A new overlay opens only when none is active; e.Id is the route id.
					if (!CalnoniaOverlay.IsActive) { 
						var route = RouteManager.GetRoute(e.Id);
						if (route != null) 
						{
							// For example, length 5000 gives "5" and 5000/1000/1.6 = 3.125 gives
							// "3.13"; duration 1.5 gives 90 minutes; filesize 2621440 gives "2.5".
							string routeDetails = string.Format("{0}\n{1}km \\ {2}m \\ {3} minutes\nRating:{4}\nDownload: {5}MB", BaseScreen.GetTranslation("category_" + route.category),
								(route.length / 1000.0).ToString("#.##"), (route.length / 1000.0 / 1.6).ToString("#.##"), route.duration * 60f, BaseScreen.GetTranslation("difficulty_" + route.difficulty.ToString()),
								(route.filesize / 1024f / 1024f).ToString("0.##"));
							flyoutTitle = "<strong>" + route.name + "</strong><br/><br/>" + routeDetails;
							ShowOverlay(ItemTypes.Route, route.cover_image + "?width=100", flyoutTitle, e.Id);
						}
					}
					break;
				case "closeOverlay":
					if (CalnoniaOverlay.IsActive) {
					}
					break;
			}
		}

	}	
}
