/*
 * Shows the selected route on a map page loaded from app assets in a WebView, and pops up details
 * as the user moves or taps. OnCreate reads the settings and calls InitMap, which loads the page
 * and exposes a bridge object to its script. When the web client raises PageLoaded, MapViewReady
 * pushes the route data into the page through javascript: URLs, subscribes to LocationManager
 * events and starts a one-minute position timer. Location events and page events both build short
 * HTML snippets and pass them to ShowOverlay, which reuses the single MapOverlay fragment. The
 * lifecycle methods detach and reattach the handlers, and stop and restart the timer and the
 * locator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.OS;
using Android.Webkit;
using Android.Graphics;
using Android.Widget;
using System.Threading;
using Android.Util;
using System.Linq;
using System.Globalization;
using Calnonia.Droid;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Android.Media;
using Android.Content.PM;

namespace Calnonia.Droid.UI.Screens
{
    [Activity(Label = "Calnonia.MapScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MapScreen : CalnoniaViewController
    {
        #region Attributes
        /// <summary>
        /// Exposed to the page script as "MTApp"; its OnEventReceived event is what drives
        /// jsEventReceived.
        /// </summary>
        private JStoCS jsCallback;

        /// <summary>
        /// One fragment instance serves every popup; ShowOverlay overwrites its fields each time
        /// instead of creating a new fragment.
        /// </summary>
        private OverlayFragment MapOverlay = new OverlayFragment();

		/// <summary>
		/// Its PageLoaded event is the trigger for MapViewReady, so no route data is sent before
		/// the page can receive it.
		/// </summary>
		private CalnoniaWebClient _webClient; 

        private WebView _map;

        /// <summary>
        /// Created only in MapViewReady; the lifecycle methods pause it with Timeout.Infinite and
        /// resume it with Change(0, 60000).
        /// </summary>
        private Timer timer;
        private InfoRequestedEventArgs _segueData;
        /// <summary>
        /// Set true once the page has loaded; InitMap and the lifecycle methods check it before
        /// loading the page, touching the locator or resubscribing.
        /// </summary>
        private bool MapLoaded { get; set; }
        /// <summary>
        /// True only when the TrackMyPosition setting equals 1; sent to the page as the string
        /// 'True' or 'False' with each position.
        /// </summary>
        private bool TrackPosition { get; set; }

        /// <summary>
        /// Settings snapshot from OnCreate. OnResume reads fresh settings into a local variable
        /// only, so OnPause, OnStop and OnDestroy still test these values.
        /// </summary>
        private Settings sets;

        private MediaPlayer _player;

        #endregion

        #region Initialization

        /// <summary>
        /// Any exception during setup sends the user back to HomeScreen and finishes this activity,
        /// so a half-built map screen is not left open.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            try
            {
                this.jsCallback = new JStoCS(this);

                base.OnCreate(bundle);

                // Counts how often each chapter has triggered a nearby popup. Resetting it here
                // and in OnResume makes the ChapterPopUpNumber limit apply per visit to the
                // screen.
                App.ChaptersShown = new Dictionary<int, int>();
                this.sets = SettingsManager.GetSettings();

                // The setting is stored as an int, and any value other than 1 turns tracking off.
                if (this.sets.TrackMyPosition == 1)
                    this.TrackPosition = true;
                else
                    this.TrackPosition = false;

                SetContentView(Resource.Layout.MapScreen);
                SetupDrawers(bundle, 2);

                this._map = this.FindViewById<WebView>(Resource.Id.map);

                this._webClient = new CalnoniaWebClient();
                
                // Must be false before InitMap, which does nothing once the map is marked loaded.
                this.MapLoaded = false;
                this.InitMap();
            }
            catch (System.Exception)
            {
                StartActivity(typeof(HomeScreen));
                OverridePendingTransition(0, Resource.Animation.abc_slide_out_bottom);	
                Finish();
            }
        }

        /// <summary>
        /// Loads the map page once. A second call after the page has loaded does nothing, so the
        /// handlers and the bridge are not registered twice.
        /// </summary>
        protected void InitMap()
        {
            if (!this.MapLoaded)
            {
                // The asset base already ends in '/', so Path.Combine joins the relative entry
                // point without adding another separator.
                string url = System.IO.Path.Combine("file:///android_asset/", Constants.OpenlayersEntryPoint);
                // Without JavaScript, neither the page nor the later javascript: URLs passed to
                // LoadUrl would run.
                this._map.Settings.JavaScriptEnabled = true;
                this._map.SetWebChromeClient(new WebChromeClient());
                this._map.AddJavascriptInterface(this.jsCallback, "MTApp");
                
                // Subscribed before the client is attached and before LoadUrl, so the
                // load-complete event cannot fire before anyone listens for it.
                this._webClient.PageLoaded += MapViewReady;
                this._map.SetWebViewClient(this._webClient);
                this.jsCallback.OnEventReceived += this.jsEventReceived;
                this._map.LoadUrl(url);

            }
        }

        /// <summary>
        /// The order matters: the tile path is set first, then the route, waypoints, features and
        /// promotions are sent as JSON, then selectors, the optional key and the route markers are
        /// added. Only after that are the location feeds, the locator and the timer started.
        /// </summary>
        private void MapViewReady()
        {
            this.MapLoaded = true;

            App.Write(System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder));
            
            // The folder path is inserted inside single quotes as a JS string literal, with no
            // escaping.
            this._map.LoadUrl("javascript:calnoniaMap.addLocalTilePath('file:///" + System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder) + "');");
            this._map.LoadUrl("javascript:calnoniaMap.route(" + App.SelectedRoute.GetJSON<Route>() + ");");
            this._map.LoadUrl("javascript:calnoniaMap.waypoints(" + App.SelectedRoute.GetJSON<Waypoints>() + ");");
            this._map.LoadUrl("javascript:calnoniaMap.features(" + App.SelectedRoute.GetJSON<Feature>() + ");");
            this._map.LoadUrl("javascript:calnoniaMap.promotions(" + App.SelectedRoute.GetJSON<Promos>() + ");");
            this._map.LoadUrl("javascript:calnoniaMap.addSelectors();");

            if (App.showMapKey)
            {
                this._map.LoadUrl("javascript:mapkey();");
            }

            // start_pt and end_pt are inserted as they are, so they must already be valid JS
            // values. arrival_point has its parentheses swapped, so "(x, y)" becomes the JS array
            // "[x, y]".
            this._map.LoadUrl("javascript:calnoniaMap.addRouteMarkers(" + App.SelectedRoute.properties.start_pt + ", " + App.SelectedRoute.properties.end_pt + ", " + App.SelectedRoute.properties.arrival_point.Replace("(", "[").Replace(")", "]") + ");");

            // These lists feed LocationManager; Nearby later casts the event's ItemInfo to
            // WPFeature or Chapter.
            LocationManager.Waypoints = WaypointManager.GetWaypointsFromJSON(System.IO.Path.Combine(App.SelectedRoute.JsonPath, Constants.JSONWaypoints));
            LocationManager.Chapters = ChapterManager.GetChapters(App.SelectedRoute.id).ToList();

            // First subscription. OnPause and OnStop remove the handlers, and OnResume adds them
            // again only when MapLoaded is true.
            LocationManager.Nearby += new EventHandler(this.Nearby);
            LocationManager.WatchFeatures = true;
            LocationManager.LocationUpdated += new EventHandler(this.LocationUpdate);

            // The locator is created and started here only when AudioNotification is not 1;
            // OnPause stops it under the same condition.
            if (this.sets.AudioNotification != 1)
            {
                CalnoniaApp.Locator = new GeoLocator();
                CalnoniaApp.Locator.Start();
            }

            // A due time of 0 fires the first update at once, then every 60000 ms (one minute) on
            // a thread-pool thread.
            this.timer = new Timer(updateUserPosition, null, 0, 60000);

        }

        /// <summary>
        /// Runs on the timer thread, so the WebView call is posted to the UI thread. Exceptions are
        /// swallowed there, and the GeoArray append runs regardless.
        /// </summary>
        private void updateUserPosition(object obj)
        {
            try
            {
                this.RunOnUiThread(() =>
                 {
                     // InvariantCulture keeps '.' as the decimal mark. A culture producing "55,9"
                     // would split one coordinate into two JS arguments.
                     this._map.LoadUrl("javascript:calnoniaMap.addPosition(" + LocationManager.Lon.ToString(CultureInfo.InvariantCulture) + ", " + LocationManager.Lat.ToString(CultureInfo.InvariantCulture) + ", '" + this.TrackPosition.ToString() + "');");
                 });
            }
            catch (System.Exception)
            {
            }

            try
            {
                // Appends one "routeId, lon, lat" string per tick, for example "7, -3.2, 55.9";
                // failures are only logged.
                App.GeoArray.Add(App.SelectedRoute.id.ToString() + ", " + LocationManager.Lon.ToString(CultureInfo.InvariantCulture) + ", " + LocationManager.Lat.ToString(CultureInfo.InvariantCulture));
            }
            catch (System.Exception ex)
            {
                App.Write(ex.Message);
            }
        }

        #endregion

        #region Overlay
        /// <summary>
        /// Static, so the lock is shared by every MapScreen instance. It guards only the
        /// RunOnUiThread call, which runs the lambda at once when already on the UI thread and
        /// otherwise queues it.
        /// </summary>
        private static readonly object locker = new object();

        /// <summary>
        /// Always returns 0. itemData must be non-null because its ToString becomes FeatureId.
        /// </summary>
        private int ShowOverlay(ItemTypes type, string image, string text, object itemData)
        {
            lock (MapScreen.locker)
            {
                RunOnUiThread(() =>
                {
                    if (!String.IsNullOrEmpty(image))
                    {
                        MapOverlay.Image = "file:///" + System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder, image);
                    }
                    else
                    {
                        // With no image name, each type falls back to a placeholder; Promotion and
                        // any other type share the feature placeholder.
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
                    MapOverlay.FeatureId = itemData.ToString();
                    // Marks the overlay active; Nearby skips waypoint popups while it stays
                    // active.
                    MapOverlay.setActive(true);

                    Android.App.FragmentTransaction transaction = FragmentManager.BeginTransaction();
                    transaction.SetCustomAnimations(Resource.Animation.abc_popup_enter, 0);
                    
                    try
                    {
                        // When the fragment is already added, detach followed by attach rebuilds
                        // its view so the new fields are shown. Otherwise it is added into the map
                        // container.
                        if (MapOverlay.IsAdded)
                        {
                            transaction.Detach(MapOverlay);
                            transaction.Attach(MapOverlay);
                            transaction.Show(MapOverlay);
                        }
                        else
                        {
                            transaction.Add(Resource.Id.map, MapOverlay);
                        }

                        transaction.Show(MapOverlay);

                        // Any exception from building or committing the transaction is logged and
                        // the popup is simply not shown.
                        transaction.Commit();

						App.Write("Overlay added");

                    }
                    catch
                    {
                        App.Write("In here");
                    }
                });
            }
            

            return 0;
        }

        /// <summary>
        /// Stops audio first, then marks the overlay inactive so nearby waypoints can pop up again.
        /// Hide keeps the fragment added, so the next ShowOverlay takes the detach and attach path.
        /// Errors are swallowed.
        /// </summary>
        private void HideOverlay()
        {
            try
            {
                CalnoniaApp.stopAudio();
                App.Write("Hiding Overlay");
                Android.App.FragmentTransaction transaction = this.FragmentManager.BeginTransaction();

                MapOverlay.setActive(false);
                transaction.Hide(MapOverlay);

                transaction.Commit();
            }
            catch (System.Exception)
            {
            }
        }

        #endregion

        #region Lifecycle

        /// <summary>
        /// Removes the location handlers and parks the timer. The locator is stopped under the same
        /// AudioNotification test that started it in MapViewReady.
        /// </summary>
        protected override void OnPause()
        {
            try
            {
                base.OnPause();

                LocationManager.Nearby -= this.Nearby;
                LocationManager.LocationUpdated -= this.LocationUpdate;

                this.timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

                if (this.MapLoaded && CalnoniaApp.Locator != null && this.sets.AudioNotification != 1)
                {
                    CalnoniaApp.Locator.Stop();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Restarts the timer with an immediate tick and resets the chapter counters. Handlers are
        /// re-added only after the page has loaded, since MapViewReady performs the first
        /// subscription.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
				base.OnResume();

                App.ChaptersShown = new Dictionary<int, int>();

                this.timer.Change(0, 60000);
                Settings sets = SettingsManager.GetSettings();

                if (sets.TrackMyPosition == 1)
                    this.TrackPosition = true;
                else
                    this.TrackPosition = false;

                if (this.MapLoaded)
                {
                    LocationManager.Nearby += new EventHandler(this.Nearby);
                    LocationManager.LocationUpdated += new EventHandler(this.LocationUpdate);
                    // A new locator is created only when none exists and position tracking is off;
                    // an existing one is restarted.
                    if (CalnoniaApp.Locator == null && sets.TrackMyPosition != 1)
                    {
                        CalnoniaApp.Locator = new GeoLocator();
                    }
                    CalnoniaApp.Locator.Start();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Unlike OnPause, stops the locator based on TrackMyPosition rather than
        /// AudioNotification.
        /// </summary>
        protected override void OnDestroy()
        {
            try
            {
                base.OnDestroy();

                timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                

                if (this.MapLoaded && CalnoniaApp.Locator != null && this.sets.TrackMyPosition != 1)
                {
                    CalnoniaApp.Locator.Stop();
                }
            }
            catch
            {
            }
        }

        protected override void OnStop()
        {
            try
            {
                base.OnStop();

                // OnPause usually runs before this and has already removed these handlers;
                // removing an absent handler with -= does nothing.
                LocationManager.Nearby -= this.Nearby;
                LocationManager.LocationUpdated -= this.LocationUpdate;

                timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
                
                // Uses the same TrackMyPosition test as OnDestroy.
                if (this.MapLoaded && CalnoniaApp.Locator != null && this.sets.TrackMyPosition != 1)
                {
                    CalnoniaApp.Locator.Stop();
                }
            }
            catch
            {
            }
        }

        #endregion

        #region Custom GPS

        /// <summary>
        /// Pushes each location fix to the page straight away, between timer ticks, in the same
        /// format as updateUserPosition.
        /// </summary>
        private void LocationUpdate(object sender, EventArgs e)
        {
            try
            {
                this.RunOnUiThread(() =>
                    {
                        this._map.LoadUrl("javascript:calnoniaMap.addPosition(" + ((LocationUpdatedEventArgs)e).Lon.ToString(CultureInfo.InvariantCulture) + ", " + ((LocationUpdatedEventArgs)e).Lat.ToString(CultureInfo.InvariantCulture) + ", '" + this.TrackPosition.ToString() + "');");
                    });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignored while CalnoniaOverlay is active. Otherwise the work is posted to the UI thread,
        /// where ShowOverlay's own RunOnUiThread runs synchronously.
        /// </summary>
        private void Nearby(object sender, EventArgs e)
        {
            if (!CalnoniaOverlay.IsActive)
            {
                RunOnUiThread(() =>
                {
                    string overlayCode = string.Empty;

                    switch (((LocationNearbyEventArgs)e).ItemType)
                    {
                        case ItemTypes.Waypoint:
                            // Waypoint popups are also suppressed while MapOverlay is showing;
                            // chapter popups are limited by a counter instead.
                            if (!MapOverlay.IsActive)
                            {
                                if (App.SelectedRoute.Waypoints.HasFeatures)
                                {
                                    WPFeature wp = App.SelectedRoute.Waypoints.features.Where(feature => feature.id == ((WPFeature)((LocationNearbyEventArgs)e).ItemInfo).id).FirstOrDefault();
                                    Chapter chapter = null;

                                    if (wp != null)
                                    {
                                        // Nearby popups use the inward photo; tapped waypoints in
                                        // jsEventReceived use the outward one.
                                        string img = wp.properties.inward_photo;

                                        if (App.SelectedRoute.has_chapters)
                                        {
                                            chapter = ChapterManager.GetChapter(wp.properties.chapter_id);

                                            // Text is filled only for routes with chapters;
                                            // otherwise the popup shows just the title.
                                            overlayCode = wp.properties.content_secondlang(App.SecondLanguageCode);

                                            // When the waypoint has no content of its own, the
                                            // chapter's localised content is used instead.
                                            if (wp.properties.content == String.Empty && chapter != null)
                                            {
                                                overlayCode = chapter.content_secondlang(App.SecondLanguageCode);
                                            }

                                        }

                                        // Limits the preview to 100 UTF-16 characters; for
                                        // example, 250 characters of content become the first 100,
                                        // followed by "... ".
                                        if (overlayCode.Length > 100)
                                        {
                                            overlayCode = overlayCode.Substring(0, 100);
                                        }

                                        if (wp.properties.title == string.Empty)
                                        {
                                            // Writes into the shared route data, so later popups
                                            // for this waypoint also get the default title.
                                            wp.properties.title = "Waypoint";
                                        }

                                        overlayCode = "<strong style='font-size: 16px !important;'>" + wp.properties.title_secondlang(App.SecondLanguageCode) + "</strong><br/><br/><span style='color: #999999;'>" + overlayCode + "... </span>";
                                        App.Write(wp.properties.chapter_id.Replace("chapter_", String.Empty));
                                        // When a chapter is linked, the overlay is typed as a
                                        // Chapter and carries the chapter id instead of the
                                        // waypoint id.
                                        if (chapter != null)
                                        {
                                            ShowOverlay(ItemTypes.Chapter, img, overlayCode, chapter.id.ToString());
                                        }
                                        else
                                        {
                                            ShowOverlay(ItemTypes.Waypoint, img, overlayCode, wp.properties.id);
                                        }
                                    }
                                }
                                else
                                {
                                    App.Write("Waypoint was not loaded for route, cannot overlay");
                                }
                            }
                            break;
                        case ItemTypes.Chapter:
                            // Each nearby event for a chapter raises its count by one. With a
                            // ChapterPopUpNumber of 2, the third event only logs and shows no
                            // popup.
                            Chapter c = App.SelectedRoute.GetChapters().Where(chap => chap.id == ((Chapter)((LocationNearbyEventArgs)e).ItemInfo).id).FirstOrDefault();

                            if (!App.ChaptersShown.ContainsKey(c.id))
                            {
                                App.ChaptersShown.Add(c.id, 1);
                            }
                            else
                            {
                                App.ChaptersShown[c.id] = App.ChaptersShown[c.id] + 1;
                            }

                            overlayCode = c.content_secondlang(App.SecondLanguageCode);

                            if (overlayCode.Length > 100)
                            {
                                overlayCode = overlayCode.Substring(0, 100);
                            }

                            overlayCode = "<strong>" + c.name_secondlang(App.SecondLanguageCode) + "</strong><br/><i>Sequence " + c.sequence + "</i><br/>" + overlayCode + "........";

                            if (App.ChaptersShown[c.id] <= Constants.ChapterPopUpNumber)
                            {
                                // A null image selects the chapter placeholder picture in
                                // ShowOverlay.
                                ShowOverlay(ItemTypes.Chapter, null, overlayCode, c.id.ToString());
                            }

                            App.Write("We have found a chapter " + c.name);
                            break;
                    }
                });

                App.Write("We are nearby, check if it's not same item");
            }
        }


        #endregion


        #region EventHandlers
        /// <summary>
        /// Handles messages sent from the page through the MTApp bridge. Ids arrive as strings and
        /// are parsed with Convert.ToInt32. Every popup case is skipped while CalnoniaOverlay is
        /// active.
        /// </summary>
        private void jsEventReceived(object sender, JSEventReceivedArgs e)
        {
            var overlayCode = string.Empty;

            switch (e.EventName)
            {
                case "waypointPopup":
                    if (!CalnoniaOverlay.IsActive)
                    {
                        if (App.SelectedRoute.Waypoints.HasFeatures)
                        {
                            WPFeature wp = App.SelectedRoute.Waypoints.features.Where(feature => feature.id == Convert.ToInt32(e.Id)).FirstOrDefault();
                            Chapter chapter = null;

                            if (wp != null)
                            {
                                string img = wp.properties.outward_photo;

                                if (App.SelectedRoute.has_chapters)
                                {
                                    chapter = ChapterManager.GetChapter(wp.properties.chapter_id);

                                    overlayCode = wp.properties.content_secondlang(App.SecondLanguageCode);

                                    if (wp.properties.content == String.Empty && chapter != null)
                                    {
                                        overlayCode = chapter.content_secondlang(App.SecondLanguageCode);
                                    }

                                    if (chapter != null)
                                    {
                                        // A tapped waypoint with a chapter also starts the
                                        // chapter's audio; HideOverlay stops it.
                                        CalnoniaApp.playAudio(chapter.id, "chapter", false);
                                    }
                                }

                                if (overlayCode.Length > 100)
                                {
                                    overlayCode = overlayCode.Substring(0, 100);
                                }

                                if (wp.properties.title == string.Empty)
                                {
                                    wp.properties.title = "Waypoint";
                                }

                                // Tapped waypoints show their sequence number, unlike the nearby
                                // popup header.
                                overlayCode = "<strong>" + wp.properties.title_secondlang(App.SecondLanguageCode) + "</strong><br/><i>Sequence " + wp.properties.sequence.ToString() + "</i><br/>" + overlayCode + "........";
                                App.Write(wp.properties.chapter_id.Replace("chapter_", String.Empty));
                                if (chapter != null)
                                {
                                    ShowOverlay(ItemTypes.Waypoint, img, overlayCode, wp.properties.id);
                                }
                                else
                                {
                                    ShowOverlay(ItemTypes.Waypoint, img, overlayCode, wp.properties.id);
                                }
                            }
                        }
                        else
                        {
                            App.Write("Waypoint was not loaded for route, cannot overlay");
                        }
                    }
                    break;
                case "closemapkey":
                    // MapViewReady checks this flag, so the key is not drawn again the next time
                    // the page loads.
                    App.showMapKey = false;
                    break;
                case "featurePopup":
                    if (!CalnoniaOverlay.IsActive)
                    {
                        App.Write(e.Id.ToString());
                        FeatureProperties feature = FeaturesManager.GetFeature(Convert.ToInt32(e.Id));

                        if (feature != null)
                        {
                            if (feature.feature_desc_secondlang(App.SecondLanguageCode).Length > 100)
                            {
                                overlayCode = feature.feature_desc_secondlang(App.SecondLanguageCode).Substring(0, 100);
                            }
                            else
                            {
                                overlayCode = feature.feature_desc_secondlang(App.SecondLanguageCode);
                            }

                            overlayCode = "<strong>" + feature.feature_name_secondlang(App.SecondLanguageCode) + "</strong><br/>" + overlayCode + "........";

                            ShowOverlay(ItemTypes.Feature, feature.photo1, overlayCode, e.Id);

                            // Feature audio starts right after the overlay request is posted.
                            CalnoniaApp.playAudio(feature.id, "feature", false);
                        }
                    }
                    break;
                case "promoPopup":
                    if (!CalnoniaOverlay.IsActive)
                    {
                        PromoProperties promo = PromoManager.GetPromo(Convert.ToInt32(e.Id));

                        if (promo != null)
                        {
                            // Inactive promotions are ignored. Promotion text uses the plain
                            // fields, with no second-language variant.
                            if (promo.IsActive)
                            {
                                if (promo.commercial_feature_desc.Length > 100)
                                {
                                    overlayCode = promo.commercial_feature_desc.Substring(0, 100);
                                }
                                else
                                {
                                    overlayCode = promo.commercial_feature_desc;
                                }

                                overlayCode = "<strong>" + promo.commercial_feature_name + "</strong><br/>" + overlayCode + "........";

                                ShowOverlay(ItemTypes.Promotion, promo.photo1, overlayCode, e.Id);
                            }
                        }
                    }
                    break;
                case "closeOverlay":
                    // Sent by the page's close control; HideOverlay also stops any audio started
                    // by the popup.
                    HideOverlay();
                    break;
            }
        }

        #endregion
    }
}
