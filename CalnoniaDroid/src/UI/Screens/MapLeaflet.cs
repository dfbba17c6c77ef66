/*
 * Shows the selected route on a local Leaflet page inside a WebView, and slides in an overlay
 * fragment describing a waypoint, chapter, feature or promotion. Three sources can open the
 * overlay: beacon scans that pass through NewBeaconsFound to NearbyBeacon, Nearby events from
 * LocationManager, and page events raised through the JStoCS bridge. When the page reports it has
 * loaded, MapViewReady pushes tile, language and route data into it as javascript: URLs, hooks the
 * location events and starts a five-second position timer. The lifecycle overrides pause and
 * resume that timer, those handlers and the shared locator. Beacon major and minor values arriving
 * through OnNewIntent are held until the next OnResume, which opens that beacon's overlay once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Calnonia.Droid;
using Calnonia.BL;
using Calnonia.BL.Managers;
using System.Threading;
using Android.Net;
using Android.Graphics.Drawables;
using Android.Runtime;
using System.Runtime.InteropServices;
using Android.Media;
using System.IO;
using EstimoteSdk;
using Xamarin;
using Android.Graphics;
using Java.IO;
using Calnonia.Core;
using System.Globalization;

namespace Calnonia.Droid.UI.Screens
{
	/// <summary>
	/// SingleTask launch mode means an intent aimed at a running instance reaches OnNewIntent
	/// instead of creating a second map screen.
	/// </summary>
	[Activity (Label = "Calnonia.MapScreen", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = true, LaunchMode = Android.Content.PM.LaunchMode.SingleTask)]			
	public class MapLeaflet : CalnoniaViewController
	{
		/// <summary>
		/// Held in ShowOverlay only while RunOnUiThread is called. When the caller is not on the UI
		/// thread, the posted lambda runs later, outside this lock.
		/// </summary>
		private static object locker = new object();
		/// <summary>
		/// Static, so beacon batches are handled one at a time across every instance of this
		/// activity.
		/// </summary>
		private static object beaconlocker = new object();
		private JStoCS jsCallback;
		private Android.OS.Vibrator vibrator;
		private CalnoniaWebClient _webClient;
		private WebView _map;
		private System.Threading.Timer timer;
		private OverlayFragment MapOverlay = new OverlayFragment();
		/// <summary>
		/// Beacon identifiers delivered by intent. Zero means no beacon is pending. OnResume resets
		/// both to zero after using them.
		/// </summary>
		private int _major;
		private int _minor;
		/// <summary>
		/// Copied from the settings value TrackMyPosition == 1 in OnCreate and again in OnResume.
		/// It reaches the page as the text "True" or "False".
		/// </summary>
		private Boolean TrackPosition = false;
		private Calnonia.BL.Settings sets;
		private static Action cv;
		private FindAllBeacons _findAllBeacons;
		public MapLeaflet () 
		{
		}

		/// <summary>
		/// Set only by MapViewReady. Guards InitMap against a second setup, and guards the
		/// lifecycle code that relies on the handlers and locator created there.
		/// </summary>
		private bool MapLoaded {
			get;
			set;
		}

		protected override void OnCreate (Bundle bundle)
		{
			// Any failure in this setup reports the error and sends the user to HomeScreen rather
			// than leaving a half-built map.
			try
			{
				// create our object jstocs callback variable
				this.jsCallback = new JStoCS(this);
				base.OnCreate (bundle);
				// get my settins
				sets = Calnonia.BL.Managers.SettingsManager.GetSettings();
				if (sets.TrackMyPosition == 1)
				{
					TrackPosition = true;
				} else {
					TrackPosition = false;
				}
				// Create your application here
				SetContentView(Resource.Layout.mapLeaflet);		
				SetupDrawers(bundle,(int)DrawerGroup.Map);
				// load in our map settings
				CalnoniaApp.SetAppMapTileSettings();
				_map = FindViewById<WebView>(Resource.Id.map);
				_webClient = new CalnoniaWebClient();
				MapLoaded = false;   
				InitMap(); 
				// Each trail beacon of the selected route becomes one Estimote region matched by
				// UUID, major and minor. All of them share the identifier "rid".
				IEnumerable<SeldebexBeacon> rb = SeldebexBeaconManager.GetAllTrailBeacons(Convert.ToInt32(App.SelectedRoute.id));
				// get a list of regions to look for
				List<EstimoteSdk.Region> rl = new List<EstimoteSdk.Region>();
				foreach (SeldebexBeacon bc in rb )
				{
					rl.Add(new EstimoteSdk.Region("rid",bc.proximity_uuid,new Java.Lang.Integer(bc.major),new Java.Lang.Integer(bc.minor)));
				}
				// Scanning does not start here. OnStart calls LookForBeacons, and results arrive
				// through NewBeaconsFound.
				_findAllBeacons = new FindAllBeacons(this,rl);
				_findAllBeacons.BeaconsFound += new EventHandler<BeaconsFoundEventArgs>(NewBeaconsFound);
				vibrator = (Android.OS.Vibrator)this.GetSystemService(Android.Content.Context.VibratorService);
			}
			catch (Exception exc) {
				Insights.Report(exc,Insights.Severity.Warning);
				App.Write("A problem occured with the map leaflet page " + exc.Message);
				StartActivity (typeof (HomeScreen));
				OverridePendingTransition(0, Resource.Animation.exit_fade);
			}
		}
		/// <summary>
		/// With SingleTask, a relaunch from a beacon notification lands here. Android calls
		/// OnResume after this, and that is where the stored values are used. A missing extra reads
		/// as 0, which means no beacon.
		/// </summary>
		protected override void OnNewIntent(Intent intent)
		{
			base.OnNewIntent(intent);
			_major = intent.GetIntExtra("major",0);
			_minor = intent.GetIntExtra("minor",0);
		}

		protected override void OnStart()
		{
			base.OnStart();
			LookForBeacons();
		}

        /// <summary>
        /// Picks the beacon with the smallest ComputeAccuracy distance in the batch, starting from
        /// a bound of 10000. For readings of 3.2, 1.5 and 7.0 it keeps 1.5, together with that
        /// beacon's major, minor and proximity. The route's record for that beacon then decides
        /// whether the reading is close enough to open an overlay.
        /// </summary>
        private void NewBeaconsFound(object sender,BeaconsFoundEventArgs e)
        {
			lock (beaconlocker)
			{
            try
            {
				Beacon[] beacons = e.Beacons;
				double bestAccuracy = 10000;
				EstimoteSdk.Utils.Proximity proximity = EstimoteSdk.Utils.Proximity.Unknown;
				SeldebexBeacon b = new SeldebexBeacon();
				// For each of the beacons 
				foreach (Beacon bc in beacons)
                {
					double dist = EstimoteSdk.Utils.ComputeAccuracy(bc);
					if (dist < bestAccuracy)
					{
						bestAccuracy = dist;
						b.major = bc.Major;
						b.minor = bc.Minor;
						proximity = EstimoteSdk.Utils.ComputeProximity(bc);
					}
                }
				// Both identifiers must be positive before the route database is queried.
				if (b.major > 0 && b.minor > 0)
				{
					// get the beacon corresponding to te nearest beacon data 
					b = SeldebexBeaconManager.GetBeacon(b.major,b.minor,Convert.ToInt32(App.SelectedRoute.id));
					
							if (b != null)
							{	
								// distance_to_fire sets how close the user must be. With 1, only
								// Immediate triggers. With 2, Near or Immediate triggers. With 3,
								// Far, Near or Immediate triggers. Other values, or Unknown
								// proximity, never trigger. The false argument leaves an open
								// overlay in place, so NearbyBeacon then shows nothing.
								switch (b.distance_to_fire)
								{
					            case 1:
					                if (proximity == EstimoteSdk.Utils.Proximity.Immediate)
					                {
					                    NearbyBeacon(b,false);
					                }
					                break;
					            case 2:
					                if (proximity == EstimoteSdk.Utils.Proximity.Near || proximity == EstimoteSdk.Utils.Proximity.Immediate)
					                {
					                    NearbyBeacon(b,false);
					                }
					                break;
					            case 3:
					                if (proximity == EstimoteSdk.Utils.Proximity.Far || proximity == EstimoteSdk.Utils.Proximity.Near || proximity == EstimoteSdk.Utils.Proximity.Immediate)
					                {
					                    NearbyBeacon(b,false);
					                }
					                break;
									
						}
							}
				}
            }
				catch (Exception nbf)
            {
            	Insights.Report(nbf,Insights.Severity.Warning);
                App.Write("error processing beacon found " + nbf.StackTrace);
            }
			}
        }
		
		/// <summary>
		/// When Bluetooth is off, no scan starts and no beacon events arrive for this session.
		/// </summary>
		private void LookForBeacons ()
		{
			if (_findAllBeacons.IsBluetoothEnabled)
	            _findAllBeacons.FindBeacons();
		}
		
		/// <summary>
		/// The page-loaded handler is attached and the JS bridge is exposed as "MTApp" before
		/// LoadUrl, so the page can call in and MapViewReady fires once loading completes.
		/// </summary>
		protected void InitMap()
		{
			if (!MapLoaded)
			{
				string url = System.IO.Path.Combine("file:///android_asset/", Constants.LeafletEntryPoint);
				_map.Settings.JavaScriptEnabled = true;
				_map.SetWebChromeClient (new WebChromeClient());
				// hook up the javascript interface to our JS events class J2CS in this case 
				_map.AddJavascriptInterface(jsCallback,"MTApp"); 
				_webClient.PageLoaded += new CalnoniaWebClient.PageLoadedEventHandler(MapViewReady);
				_map.HorizontalScrollBarEnabled = false;
				_map.VerticalScrollBarEnabled = false;
				_map.SetWebViewClient (_webClient);
				jsCallback.OnEventReceived += new JStoCS.JSEventHandler(jsEventReceived);
				//Load the map
				_map.LoadUrl(url); 	
			}
		}
		
		#region "Map Methods"
		/// <summary>
		/// Runs after the Leaflet page has loaded, so the page's JS functions exist. Tile settings
		/// and base tiles are sent before the trail, features, waypoints and promotions are drawn
		/// on them. It then loads waypoint and chapter data into LocationManager, subscribes to its
		/// events and starts the position timer.
		/// </summary>
		private void MapViewReady()
		{
			MapLoaded = true;
			Calnonia.BL.Route r = RouteManager.GetRouteData(App.SelectedRoute.id);
			_map.LoadUrl("javascript:addLocalTileAndImagePath('file://" + System.IO.Path.Combine(App.SelectedRoute.HomePath,Constants.ResourceFolder) + "');");
			// The route's own tile server is used only when its address is longer than 5
			// characters and it has an extension. For example, a server of "abc" (3 characters)
			// falls back to the app-wide App.MapServer settings.
			if (r.properties.map_tile_server != null && r.properties.map_tile_server.Length > 5 && r.properties.map_tile_extension != null)
			{
			_map.LoadUrl("javascript:setMapTileVariables('" +  r.properties.map_tile_server + "','" + r.properties.map_tile_extension + "','" + Constants.LeafletMapTileDirRoute + "');");							
				
			} else {
			_map.LoadUrl("javascript:setMapTileVariables('" +  App.MapServer + "','" + App.MapTileExtension + "','" + App.MapTileDir + "');");
			}
			// jsonOut yields a JSON object literal, which is passed straight in as the JS
			// argument.
			_map.LoadUrl("javascript:setLanguageVariables(" + MapLanguageStrings.jsonOut() + ")");
			_map.LoadUrl("javascript:addBaseTiles();");
			_map.LoadUrl("javascript:showTrail(" + App.SelectedRoute.GetJSON<Calnonia.BL.Route>() + ");");
			_map.LoadUrl("javascript:showFeatures(" + App.SelectedRoute.GetJSON<Calnonia.BL.Feature>() + ");");
			_map.LoadUrl("javascript:showWaypoints(" + App.SelectedRoute.GetJSON<Calnonia.BL.Waypoints>() + ");");
			_map.LoadUrl("javascript:showPromotions(" + App.SelectedRoute.GetJSON<Calnonia.BL.Promos>() + ");");
			_map.LoadUrl("javascript:setTrailName(" + Calnonia.DL.JSONSource.ToJSON(App.SelectedRoute) + ");");
			if (App.showMapKey == true)
			{
			// Skipped once the page has sent "closemapkey", because that clears App.showMapKey.
			_map.LoadUrl("javascript:mapkey();");
			}
			// The arrival point text has its parentheses swapped for brackets so it becomes a JS
			// array literal. For example, "(1.5,2.5)" becomes "[1.5,2.5]".
			_map.LoadUrl("javascript:addRouteMarkers("+ App.SelectedRoute.properties.start_pt + ", " + App.SelectedRoute.properties.end_pt + ", " + App.SelectedRoute.properties.arrival_point.Replace("(","[").Replace(")","]") + ");");
			LocationManager.Waypoints = WaypointManager.GetWaypointsFromJSON(System.IO.Path.Combine(App.SelectedRoute.JsonPath,Constants.JSONWaypoints));
			LocationManager.Chapters = ChapterManager.GetChapters(App.SelectedRoute.id).ToList();
			LocationManager.Nearby += new EventHandler(Nearby);
			LocationManager.WatchFeatures = true;
			LocationManager.LocationUpdated += new EventHandler(LocationUpdate);
			// The locator is created and started here only when AudioNotification is not 1.
			// OnPause stops it under the same test.
			if (sets.AudioNotification != 1)
			{
			CalnoniaApp.Locator = new GeoLocator();
			CalnoniaApp.Locator.Start();
			}
		    // Due time 0 and period 5000 ms: the first position is sent at once, then every five
		    // seconds on a thread-pool thread.
		    timer = new System.Threading.Timer(new System.Threading.TimerCallback (updateUserPosition), null, 0, 5000);
		}
		
		/// <summary>
		/// Timer callback on a pool thread. The WebView is only touched inside RunOnUiThread.
		/// Invariant culture keeps '.' as the decimal separator, so 55.95 cannot become "55,95" and
		/// split into two JS arguments. Longitude is sent before latitude. Each tick also appends
		/// "routeId, lon, lat" to App.GeoArray.
		/// </summary>
		private void updateUserPosition(Object obj)
		{
			try
			{
				RunOnUiThread(() => 
				{
					_map.LoadUrl("javascript:setUserPosition(" + LocationManager.Lon.ToString(CultureInfo.InvariantCulture) + ", " + LocationManager.Lat.ToString(CultureInfo.InvariantCulture) + ", '" + TrackPosition.ToString() + "');");
				});
			}
			catch {}
			try{
				// record geolocation information 
				App.GeoArray.Add(App.SelectedRoute.id.ToString() + ", " + LocationManager.Lon.ToString(CultureInfo.InvariantCulture)  + ", " + LocationManager.Lat.ToString(CultureInfo.InvariantCulture));
			}
			catch (Exception e)
			{
				Insights.Report(e,Insights.Severity.Warning);
				App.Write(e.Message);
			}
		}

		/// <summary>
		/// Fills the shared overlay fragment and shows it on the UI thread. A supplied image name
		/// is resolved under the route's resource folder. An empty or null image picks a bundled
		/// placeholder by item type, and Promotion uses the default feature placeholder. Always
		/// returns 0. If any step throws, the overlay is marked inactive again.
		/// </summary>
		private int ShowOverlay (ItemTypes type,string image,string text,object itemData)
		{
				lock (locker)
				{
			RunOnUiThread (() => {
				try {
				// set the values in the overlay fragment and unhide it
				if (!string.IsNullOrEmpty(image))
				{
					MapOverlay.Image = "file:///" + System.IO.Path.Combine(App.SelectedRoute.HomePath,Constants.ResourceFolder,image);
				} else {
					// use one of the defaults
					switch (type)
					{
						case ItemTypes.Chapter:
							MapOverlay.Image = "file:///android_asset/www/images/no_image_chapter.png";
							break;
						case ItemTypes.Feature:
							MapOverlay.Image = "file:///android_asset/www/images/no_image_feature.png";
							break;
						case ItemTypes.Waypoint:
							MapOverlay.Image = "file:///android_asset/www/images/no_image_waypoint.png";
							break;
						default:
							MapOverlay.Image = "file:///android_asset/www/images/no_image_feature.png";
							break;
					}
				}
				
				MapOverlay.OverlayType = type;
				MapOverlay.OverlayItem = itemData;
				MapOverlay.BodyCode = text;
				// itemData must be non-null. A null value throws here, and the catch below then
				// marks the overlay inactive.
				MapOverlay.FeatureId = itemData.ToString();
				// Callers test MapOverlay.IsActive before opening another overlay. HideOverlay and
				// the catch below clear the flag with setActive(false).
				MapOverlay.setActive(true);
				Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction ();
				ft.SetCustomAnimations (Resource.Animation.slidein_top, 0);
				// A fragment already added, possibly hidden by HideOverlay, is detached and
				// reattached so its view is rebuilt with the new values. Otherwise it is added
				// into the map container.
				if (MapOverlay.IsAdded)
					{
				ft.Detach(MapOverlay);
				ft.Attach(MapOverlay);
				ft.Show (MapOverlay);		
				} else {
				ft.Add (Resource.Id.map,MapOverlay);		
				}
				ft.Show (MapOverlay);
				ft.Commit ();
				App.Write("Overlay added");
			} 
			catch {
				App.Write("In here");
				MapOverlay.setActive(false);
			}
				});
				}
			return 0;
		}
		
		/// <summary>
		/// Stops any playing audio and hides the fragment without removing it, so the next
		/// ShowOverlay takes the IsAdded branch.
		/// </summary>
		private void HideOverlay()
		{
            try
            {
                CalnoniaApp.stopAudio();
				App.Write("Hiding Overlay");
				Android.App.FragmentTransaction ft = FragmentManager.BeginTransaction ();
				MapOverlay.setActive(false);
				ft.Hide(MapOverlay);	
				ft.Commit ();
			}
            catch (Exception exc)
			{
				Insights.Report(exc,Insights.Severity.Warning);
			 }
		}
		#endregion
		#region "Base Activity Events"
		/// <summary>
		/// Mirrors the hooks made in MapViewReady and OnResume. Removing with a new delegate works
		/// because C# delegates compare equal by target and method. Change(-1,-1) disables the
		/// timer until OnResume restarts it.
		/// </summary>
		protected override void OnPause ()
		{
            try
            {
                base.OnPause();   
				LocationManager.Nearby -= new EventHandler(Nearby);					// unhook from our location manager nearby event
				LocationManager.LocationUpdated -= new EventHandler(LocationUpdate);	// unhook from location udpate evennt
				timer.Change(-1,-1);
				// Uses the same AudioNotification test under which MapViewReady started the
				// locator.
				if (MapLoaded && CalnoniaApp.Locator != null && sets.AudioNotification != 1)
				{
				CalnoniaApp.Locator.Stop();							// kill off our geotracking 
				}
            }
			catch{}
		}
		
		/// <summary>
		/// Reapplies the app tile settings and, when App.MapRefresh is set, re-sends the default
		/// tile variables and redraws the base layer, clearing the flag so this happens once.
		/// Settings are re-read so TrackPosition follows changes made while the screen was away.
		/// Event hooks and the locator restart are done only after MapViewReady has run.
		/// </summary>
		protected override void OnResume ()
		{
            try
            {
                base.OnResume();
				CalnoniaApp.SetAppMapTileSettings();
				if (App.MapRefresh)
				{
					// need to reload the map tiles
					_map.LoadUrl("javascript:setMapTileVariables('" +  App.MapServer + "','" + App.MapTileExtension + "','" + App.MapTileDir + "');");
					_map.LoadUrl("javascript:refreshBaseLayer();");
					App.MapRefresh = false;
				}
                timer.Change(0, 5000);
				// check if our setting are correct
				sets = Calnonia.BL.Managers.SettingsManager.GetSettings();
				if (sets.TrackMyPosition == 1)
				{
					TrackPosition = true;
				} else {
					TrackPosition = false;
				}
				if (MapLoaded)
				{
				LocationManager.Nearby += new EventHandler(Nearby);					// hook up to our location manager nearby event
				LocationManager.LocationUpdated += new EventHandler(LocationUpdate);	// hook up to location udpate evennt
				if (CalnoniaApp.Locator == null && sets.TrackMyPosition != 1)
				{
					CalnoniaApp.Locator = new GeoLocator(); 
				}
				// check if our intent has come from a beacon then vibrate the beacon overlay
				if (_minor > 0 && _major > 0)
				{
					SeldebexBeacon b = SeldebexBeaconManager.GetBeacon(_major,_minor,Convert.ToInt32(App.SelectedRoute.id));
					if (b != null)
					{
						NearbyBeacon (b,true);
					}
					// Shown once: later resumes do not open it again.
					_major = _minor = 0;
					}
				CalnoniaApp.Locator.Start();					// make sure we star our geotracking 				
				}
            }
			catch {}
		}
		
		/// <summary>
		/// Stops the position timer, the locator when TrackMyPosition is not 1, and beacon
		/// scanning. Exceptions are swallowed.
		/// </summary>
		protected override void OnDestroy ()
		{
            try
            {
                base.OnDestroy();
				timer.Change(-1,-1);
				if (MapLoaded && CalnoniaApp.Locator != null && sets.TrackMyPosition != 1)
				{
					CalnoniaApp.Locator.Stop();
				}
				_findAllBeacons.Stop();
            }
			catch{}
		}
		
		/// <summary>
		/// Repeats OnPause's unhooking. Removing a handler that is no longer attached does nothing
		/// in a C# event, so calling both is harmless.
		/// </summary>
		protected override void OnStop ()
		{
            try
            {
            	base.OnStop();
				LocationManager.Nearby -= new EventHandler(Nearby);					// unhook from our location manager nearby event
				LocationManager.LocationUpdated -= new EventHandler(LocationUpdate);	// unhook from location udpate evennt
				timer.Change(-1,-1);
				if (MapLoaded && CalnoniaApp.Locator != null && sets.TrackMyPosition != 1)
				{
					CalnoniaApp.Locator.Stop();
				}
            }
			catch {}
		}

		#endregion
		#region "Location based events"
		private void LocationUpdate(object sender,EventArgs e)
		{
            try
            {
			RunOnUiThread(() =>
			{
			});
            }
			catch {}
		}

        /// <summary>
        /// Opens the overlay for a beacon's related item: relatedType 1 is a waypoint and 2 is a
        /// feature. Any other type shows nothing. Per-item counters in App.WaypointsShown and
        /// App.FeaturesShown rise on every trigger, even when no overlay is shown. An overlay
        /// appears only while the count is within the popup limit. For example, with a limit of 3
        /// the fourth trigger raises the count to 4 and shows nothing. Beacon waypoints use the
        /// outward photo and play the chapter audio.
        /// </summary>
        private void NearbyBeacon(SeldebexBeacon rbeacon,Boolean closeOverlay)
        {
            string strContent = string.Empty;
			// let's close down any overlays that have been opened
           	if (closeOverlay)
				HideOverlay();
			if (!MapOverlay.IsActive)
			{
			RunOnUiThread
                (() =>
            {
            switch (rbeacon.relatedType)
			{
				case 1:
				if (App.SelectedRoute.Waypoints.HasFeatures)
					{
				// create dictionary record so afer x number of visits we start turn off the notofications
				Calnonia.BL.WPFeature w = App.SelectedRoute.Waypoints.features.Where(wp => wp.id == rbeacon.relatedWaypointId).FirstOrDefault();
				if (w != null)
				{
				if (!App.WaypointsShown.ContainsKey(w.id))
				{
					App.WaypointsShown.Add(w.id,1);
				} else {
					App.WaypointsShown[w.id] =App.WaypointsShown[w.id] + 1;
				}
				if (App.WaypointsShown[w.id] <= ClientConstants.WaypointPopUpNumber)
				{
				// here beacon must have been fixed onto waypoint as the waypoint that has fired off this beacon
				Chapter c = null;
					//get the image 
					string imgname = w.properties.outward_photo;
					// Body text comes only from routes with chapters. Otherwise strContent stays
					// empty and the overlay shows just the title and the waypoint label.
					if (App.SelectedRoute.has_chapters)
					{
					// get the corresponding chapter data
					c = ChapterManager.GetChapter(w.properties.chapter_id);							
					strContent = w.properties.content_secondlang(App.SecondLanguageCode);
					// Falls back to the chapter text only when the waypoint's primary-language
					// content is empty, even though the second-language text is what gets shown.
					if (w.properties.content == string.Empty && c != null)
						{
							strContent = c.content_secondlang(App.SecondLanguageCode);
						}
					// play the chapter audio
						if (c != null) CalnoniaApp.playAudio(c.id,"chapter",false);
					}
					// Trims long text. A 250-character body keeps its first 100 characters, and
					// "........" is appended below.
					if (strContent.Length>100)
					{
						strContent = strContent.Substring(0,100);
					}
					if (w.properties.title == string.Empty)
					{
						// The fallback title is written into the shared route object, so it
						// persists for later popups of this waypoint.
						w.properties.title = this.Resources.GetString(Resource.String.GenericWaypointText);
					}
								strContent = "<strong>" + w.properties.title_secondlang(App.SecondLanguageCode) + "</strong><br/><i>" + this.Resources.GetString(Resource.String.WaypointLabel) + " " + (w.properties.sequence.ToString()) + "</i><br/>" + strContent + "........";
					// add the waypoint overlay with its content
					ShowOverlay (ItemTypes.Waypoint,imgname,strContent,w.properties.id);
					vibrator.Vibrate(1000);
				}
				else
				{
					App.Write("Waypoint was not loaded for route, cannot overlay");

				}
				}
					}
				break;
				case 2:
					//get the feature from the DB based on the hardware number selected in the client setup
					FeatureProperties f = FeaturesManager.GetFeature(rbeacon.relatedFeatureId);
					if (f != null)
					{
						if (!App.FeaturesShown.ContainsKey(f.id))
						{
							App.FeaturesShown.Add(f.id,1);
						} else {
							App.FeaturesShown[f.id] = App.FeaturesShown[f.id]+ 1;
						}	
						if (App.FeaturesShown[f.id] <= ClientConstants.FeaturePopUpNumber)
						{
					// instantiate our pop up and make sure we close any others that were already open
					if (f.feature_desc_secondlang(App.SecondLanguageCode).Length>100)
					{
						strContent = f.feature_desc_secondlang(App.SecondLanguageCode).Substring(0,100);
					} else {
						strContent = f.feature_desc_secondlang(App.SecondLanguageCode);
					}	
								strContent = "<strong>" + f.feature_name_secondlang(App.SecondLanguageCode) + "</strong><br/>" + strContent + "........";
					// add the feature overlay with its content
					ShowOverlay (ItemTypes.Feature,f.photo1,strContent,rbeacon.relatedFeatureId);
					// lets play the audio if there is any
						CalnoniaApp.playAudio(f.id,"feature",false);
					// turn on vibrate
					vibrator.Vibrate(1000);
						}
					}
					break;
			}
                });
            }
		}

		/// <summary>
		/// Occurs when nearby Calnonia items are found.
		/// This event function will instantiate popup panel for the corresponding Waypoint or Chapter and post it o the screen
		/// </summary>
		private void Nearby(object sender, EventArgs e)     
        {			
			// IsActive is tested before posting, and again for waypoints when the lambda runs on
			// the UI thread, because another overlay may have opened in between. ItemInfo is cast
			// to WPFeature or Chapter according to ItemType. Waypoints here use the inward photo
			// and play no audio. Chapter popups are counted in App.ChaptersShown against
			// WaypointPopUpNumber.
			if (!MapOverlay.IsActive)
			{
			RunOnUiThread
                (() =>
            {
			string strContent = string.Empty;
            switch( ((LocationNearbyEventArgs)e).ItemType )
            {
                case ItemTypes.Waypoint:
			if (!MapOverlay.IsActive)
			{
			if (App.SelectedRoute.Waypoints.HasFeatures)
			{
					WPFeature w = App.SelectedRoute.Waypoints.features.ToList().Where(feature => feature.id == ((WPFeature)((LocationNearbyEventArgs)e).ItemInfo).id).FirstOrDefault(); // find the waypoint from the system
					// here assumption is made on a flat waypoint file but needs to be verified
					Chapter c = null;
				if (w != null)
				{
					if (!App.WaypointsShown.ContainsKey(w.id))
					{
						App.WaypointsShown.Add(w.id,1);
					} else {
						App.WaypointsShown[w.id] =App.WaypointsShown[w.id] + 1;
					}
			
					if (App.WaypointsShown[w.id] <= ClientConstants.WaypointPopUpNumber)
					{
						//get the image 
					string imgname = w.properties.inward_photo;
					if (App.SelectedRoute.has_chapters)
					{
					// get the corresponding chapter data
					c = ChapterManager.GetChapter(w.properties.chapter_id);					
					strContent = w.properties.content_secondlang(App.SecondLanguageCode);
					if (w.properties.content == string.Empty && c != null)
						{
							strContent = c.content_secondlang(App.SecondLanguageCode);
						}
					}
					if (strContent.Length>100)
					{
						strContent = strContent.Substring(0,100);
					}
					if (w.properties.title == string.Empty)
					{
						w.properties.title = this.Resources.GetString(Resource.String.GenericWaypointText);
					}
					strContent = "<strong>" + w.properties.title_secondlang(App.SecondLanguageCode) + "</strong><br/><i>" + this.Resources.GetString(Resource.String.WaypointLabel) + " " + (w.properties.sequence).ToString() + "</i><br/>" + strContent + "........";
					// Logs the chapter id with its "chapter_" prefix removed.
					App.Write(w.properties.chapter_id.Replace("chapter_",string.Empty));
					vibrator.Vibrate(1000);
					// add the waypoint overlay with its content
					ShowOverlay (ItemTypes.Waypoint,imgname,strContent,w.properties.id);
					}
				}
			}
				else
				{
					// we need to let them know that the waypoint wasn't processed
					App.Write("Waypoint was not loaded for route, cannot overlay");

				}
			}
            break;
            case ItemTypes.Chapter:
					// The chapter is matched by the id of the Chapter object carried in the event.
					Chapter ch = App.SelectedRoute.GetChapters().Where(c => c.id == ((Chapter)((LocationNearbyEventArgs)e).ItemInfo).id).FirstOrDefault();
					if (!App.ChaptersShown.ContainsKey(ch.id))
					{
						App.ChaptersShown.Add(ch.id,1);
					} else {
						App.ChaptersShown[ch.id] = App.ChaptersShown[ch.id] + 1;
					}
			
					if (App.ChaptersShown[ch.id] <= ClientConstants.WaypointPopUpNumber)
					{
			strContent = ch.content_secondlang(App.SecondLanguageCode);
			if (strContent.Length>100)
			{
			 strContent = strContent.Substring(0,100);
			}
			strContent = "<strong>" + ch.name_secondlang(App.SecondLanguageCode) + "</strong><br/><i>" + this.Resources.GetString(Resource.String.WaypointLabel) + " " + ch.sequence + "</i><br/>" + strContent + "........";
			vibrator.Vibrate(1000);
			// A null image makes ShowOverlay use the bundled chapter placeholder.
			ShowOverlay(ItemTypes.Chapter,null,strContent,ch.id.ToString());
					}
			App.Write("We have found a chapter " + ch.name);
			break;
			}
			});
			App.Write("We are nearby, check if it's not same item");
			}
		}
		/// <summary>
		/// Event function reacting to events sent from our map layer (leaflet.js + javascript)
		/// </summary>
		private void jsEventReceived(object sender, JSEventReceivedArgs e)     
		{
		string strContent = string.Empty;
		// Event names come from the page through the MTApp bridge, and e.Id is converted to an int
		// where a lookup is needed. Unknown names are ignored. Unlike the beacon and location
		// paths, these popups are not counted against popup limits and do not vibrate.
		switch (e.EventName)
		{
			case "waypointPopup":
			// Waypoint taps use the outward photo and play the chapter audio when the route has
			// chapters, matching the beacon path.
			if (!MapOverlay.IsActive)
			{
			if (App.SelectedRoute.Waypoints.HasFeatures)
					{
					// here assumption is made on a flat waypoint file but needs to be verified
				WPFeature w = App.SelectedRoute.Waypoints.features.ToList().Where(feature => feature.id == Convert.ToInt32(e.Id)).FirstOrDefault(); // find the waypoint from the system
					Chapter c = null;
				if (w != null)
				{
					//get the image 
					string imgname = w.properties.outward_photo;
					if (App.SelectedRoute.has_chapters)
					{
					// get the corresponding chapter data
					c = ChapterManager.GetChapter(w.properties.chapter_id);					
					strContent = w.properties.content_secondlang(App.SecondLanguageCode);
					if (w.properties.content == string.Empty && c != null)
						{
							strContent = c.content_secondlang(App.SecondLanguageCode);
						}
					// play the chapter audio
						if (c != null) CalnoniaApp.playAudio(c.id,"chapter",false);
					}
					if (strContent.Length>100)
					{
						strContent = strContent.Substring(0,100);
					}
					if (w.properties.title == string.Empty)
					{
						w.properties.title = this.Resources.GetString(Resource.String.GenericWaypointText);
					}
					strContent = "<strong>" + w.properties.title_secondlang(App.SecondLanguageCode) + "</strong><br/><i>" + this.Resources.GetString(Resource.String.WaypointLabel) + " " + (w.properties.sequence).ToString() + "</i><br/>" + strContent + "........";
					App.Write(w.properties.chapter_id.Replace("chapter_",string.Empty));
					// add the waypoint overlay with its content
					ShowOverlay (ItemTypes.Waypoint,imgname,strContent,w.properties.id);
				}
				}
				else
				{
					// we need to let them know that the waypoint wasn't processed
					App.Write("Waypoint was not loaded for route, cannot overlay");

				}
			}
			break;
			case "closemapkey":
				// Clearing this stops MapViewReady from calling mapkey() the next time the page is
				// set up.
				App.showMapKey = false;	
			break;
			case "featurePopup":
				if (!MapOverlay.IsActive)
				{
				    App.Write(e.Id.ToString());
					FeatureProperties f = FeaturesManager.GetFeature(Convert.ToInt32((e.Id)));
					if (f != null)
					{
					// instantiate our pop up and make sure we close any others that were already open
					if (f.feature_desc_secondlang(App.SecondLanguageCode).Length>100)
					{
						strContent = f.feature_desc_secondlang(App.SecondLanguageCode).Substring(0,100);
					} else {
						strContent = f.feature_desc_secondlang(App.SecondLanguageCode);
					}	
								strContent = "<strong>" + f.feature_name_secondlang(App.SecondLanguageCode) + "</strong><br/>" + strContent + "........";
					// add the feature overlay with its content
					ShowOverlay (ItemTypes.Feature,f.photo1,strContent,e.Id);
					// lets play the audio if there is any
						CalnoniaApp.playAudio(f.id,"feature",false);
					}
					}
			break;
			case "promoPopup":
				if (!MapOverlay.IsActive)
				{
				PromoProperties p = PromoManager.GetPromo(Convert.ToInt32(e.Id));
					// Inactive promotions are ignored, so tapping their marker opens nothing.
					if (p != null && p.IsActive)
					{
					// instantiate our pop up and make sure we close any others that were already open
					if (p.commercial_feature_desc.Length>100)
					{
						strContent = p.commercial_feature_desc.Substring(0,100);
					} else {
						strContent = p.commercial_feature_desc;
					}
					    strContent = "<strong>" + p.commercial_feature_name + "</strong><br/>" + strContent + "........";
					// add the promotion overlay with its content
					ShowOverlay (ItemTypes.Promotion,p.photo1,strContent,e.Id);
					}
				}
			break;
			case "closeOverlay":
			// Lets the page's own close control hide the native overlay and stop its audio.
			HideOverlay();
			break;
			}
		}
		#endregion
	}
    /// <summary>
    /// Localized legend labels for the Leaflet page. Newtonsoft serializes public properties under
    /// their own names, so the lowercase names here become the JSON keys the page receives.
    /// </summary>
    public class MapLanguageStrings
    {
		/// <summary>
		/// Reads from the application context's resources, so the labels follow the device's
		/// current locale.
		/// </summary>
		public MapLanguageStrings()
		{
			this.mapkey = Android.App.Application.Context.Resources.GetString(Resource.String.LegendMapKey);
			this.arrivalpoint = Android.App.Application.Context.Resources.GetString(Resource.String.LegendArrivalPoint);
			this.currentposition = Android.App.Application.Context.Resources.GetString(Resource.String.LegendCurrentPosition);
			this.startpoint = Android.App.Application.Context.Resources.GetString(Resource.String.LegendStartPoint);
			// The cancel button label is reused as the legend's dismiss text.
			this.dismiss = Android.App.Application.Context.Resources.GetString(Resource.String.buttonlabelcancel);
		}
		public string mapkey
        {
            get;
            set;
        }
		
		public string arrivalpoint
        {
            get;
            set;
        }
		
		public string currentposition
        {
            get;
            set;
        }
		
		public string startpoint
        {
            get;
            set;
        }
		
		public string dismiss
        {
            get;
            set;
		}
		
		/// <summary>
        /// Gets a json string of this class instance.
        /// </summary>
        public static string jsonOut()
        {
            // A fresh instance is built on each call, so the strings are re-read every time
            // MapViewReady runs.
            var mapstrings = new MapLanguageStrings();
            return Newtonsoft.Json.JsonConvert.SerializeObject(mapstrings);
		}
	}
}
