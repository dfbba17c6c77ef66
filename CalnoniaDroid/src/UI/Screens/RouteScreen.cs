/*
 * Shows App.SelectedRoute in a WebView page loaded from assets and reacts to events the page sends
 * back. OnCreate builds the view and precomputes the route JSON and image path; each PageLoaded
 * then injects them, with localized strings, through populate and sets the favourite badge.
 * OnResume starts or stops BackgroundLocationService and attaches jsEventReceived, which OnPause
 * detaches, so page events are handled only while the activity is in the foreground. Page events
 * open the map, share the route, toggle it as a favourite or open the rating screen. Two back
 * presses return to HomeScreen.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Calnonia.BL.Managers;
using Calnonia.BL;
using Android.Webkit;
using System.IO;
using Calnonia.Core;
using Calnonia.DL;
using Calnonia.Droid.Services;
using Android.Locations;
using System.Threading;
using Xamarin.Geolocation;
using Calnonia.Droid.Controls;
using Android.Content.PM;
using Android.Content;

namespace Calnonia.Droid.UI.Screens
{
	[Activity (Label = "Calnonia.RouteScreen", ScreenOrientation = ScreenOrientation.Portrait)]	
	public class RouteScreen : CalnoniaViewController
	{
		private string trailJSON = string.Empty;
		private string imagePath = string.Empty;
		/// <summary>
		/// Counts back presses since the last resume; OnResume resets it.
		/// </summary>
		int _backcount;
		
		private CalnoniaWebClient _webClient;

		private WebView routeContent;

		JStoCS jsCallback;
		
		public RouteScreen ()
		{			
		}

		protected override void OnCreate (Bundle bundle)
		{
            // Any failure during setup is logged and sends the user to HomeScreen instead.
            try
            {
                base.OnCreate(bundle);
                Utility.setLocale();
                // Set before SetupDrawers, which receives it as the current tab.
                CalnoniaApp.TabType = CalnoniaApp.TabTypes.Home;
                SetContentView(Resource.Layout.RouteScreen);

                jsCallback = new JStoCS(this);

                SetupDrawers(bundle, (int)CalnoniaApp.TabType);
                _backcount = 0;

                _webClient = new CalnoniaWebClient();

                styleActionBar();
                ShowRouteContent();
            }catch(Exception ex)
            {
                App.Write(ex.Message);     
                base.StartActivity(typeof(HomeScreen));
                OverridePendingTransition(0, Resource.Animation.fadeout);
                
            }

            }
		
		protected override void OnResume()
		{
            base.OnResume();
            var settings = SettingsManager.GetSettings();
            // The service runs only when AudioNotification is 1 and enableDirectionAudio is on;
            // otherwise it is stopped, so turning the setting off takes effect on the next resume.
            if (settings.AudioNotification == 1 && Constants.enableDirectionAudio)
            {
                this.StartService(new Intent(this, typeof(BackgroundLocationService)));
            }
            else
            {
                this.StopService(new Intent(this, typeof(BackgroundLocationService)));
            }
            CalnoniaApp.stopAudio();
            // Attached on every resume and detached on every pause, so the handler is never
            // attached twice.
            jsCallback.OnEventReceived += jsEventReceived;
            _backcount = 0;
		}

        protected override void OnPause()
        {
            base.OnPause();
            jsCallback.OnEventReceived -= jsEventReceived;
        }

		private void ShowRouteContent()
		{
            // With no route, the user is sent to HomeScreen and the WebView is never set up or
            // loaded.
            if (App.SelectedRoute == null)
            {
                base.StartActivity(typeof(HomeScreen));
                OverridePendingTransition(0, Resource.Animation.fadeout);
                return;
            }
			routeContent = FindViewById<WebView>(Resource.Id.RouteViewHolder);
			// Points at the route's resource folder as a file URL ending in "/", so file names can
			// be appended directly.
			imagePath = "file://" + Path.Combine (App.SelectedRoute.HomePath, Constants.ResourceFolder) + "/";			 

			_webClient.PageLoaded += PageReady;

			routeContent.SetWebChromeClient(new WebChromeClient());
			routeContent.SetWebViewClient(_webClient);

			routeContent.ClearView();
			routeContent.RequestFocusFromTouch();
			routeContent.AddJavascriptInterface(jsCallback, "MTApp");

			// Built before LoadUrl, so it is ready when PageReady fires.
			trailJSON = Calnonia.DL.JSONSource.ToJSON(App.SelectedRoute);

			routeContent.VerticalScrollBarEnabled = true;
			routeContent.Settings.JavaScriptEnabled = true;
			routeContent.Settings.UseWideViewPort = true;
			routeContent.Settings.LoadWithOverviewMode = true;

			routeContent.LoadUrl("file:///android_asset/" + Constants.RouteHomepage);
		}

		private void PageReady ()
		{
			// Runs on every PageLoaded and re-injects the data each time.
			RunOnUiThread(() => {
				routeContent.SetInitialScale(0);
				routeContent.LoadUrl("javascript:populate("+trailJSON+",'"+imagePath+"',"+ LanguageStrings.jsonOut()+");");
				// An id above 0 means the route is already a favourite: id 7 shows the badge,
				// while 0 hides it.
				int id = FavoritesManager.GetFaveID(ItemTypes.Route, App.SelectedRoute.id);
				if (id > 0) { routeContent.LoadUrl ("javascript:updateFavBadge(true);"); }
				else { routeContent.LoadUrl ("javascript:updateFavBadge(false);"); }
			});
		}

		/// <summary>
		/// Any failure from reading settings or sending is swallowed; the share events run this on
		/// a thread-pool thread.
		/// </summary>
		public void sendSocialAnalytics(string route_id, int social_type)
		{
			try 
			{
				var settings = SettingsManager.GetSettings ();
				RouteManager.AnalyticsSocial ( route_id, settings.InstallId.ToString(),social_type);
			} 
			catch {}
		}

		public override void OnBackPressed ()
		{
			// Press 1 shows a toast and press 2 opens HomeScreen with ClearTop and NewTask. Any
			// later press without a resume shows the toast again, because only a count of exactly
			// 2 navigates.
			_backcount++;
			if (_backcount == 2)
			{
				Intent i = new Intent();
				i.SetClass(this, typeof(HomeScreen));
				i.AddFlags(ActivityFlags.ClearTop);
				i.AddFlags(ActivityFlags.NewTask);
				StartActivity(i);
				OverridePendingTransition(0, Resource.Animation.fadeout);
			}
			else 
			{
				Toast.MakeText(this, this.Resources.GetString(Resource.String.RouteHomeScreenOnBackPressedMessage), ToastLength.Short).Show();				
			}
		}
		
		private void jsEventReceived(object sender, JSEventReceivedArgs e)
		{		

			// Each event name is tested with a separate if, and any name matches at most one
			// block.
			if (e.EventName == "startTrail") 
			{				
				try 
				{
					Intent intent = new Intent ();
					intent.SetClass (this, typeof(MapLeaflet));
					intent.AddFlags(ActivityFlags.ClearTop);
					StartActivity (intent);
		 			OverridePendingTransition(0, Resource.Animation.fadeout);
					
				} 
				catch (Exception ex) 
				{
					App.Write("Error occured trying to get correct feature " + ex.Message);
				}
			}

			if (e.EventName == "facebook") 
			{
				try
				{
					// With SocialUseOpenURLs set, the fixed page is opened; otherwise a share URL
					// is built from FacebookPOST with the encoded page and translated text naming
					// the route.
					if (Constants.SocialUseOpenURLs)
					{
						var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (Constants.AboutFacebook));
						this.StartActivity (intent);
					}
					else
					{
						var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (string.Format (Constants.FacebookPOST, Android.Net.Uri.Encode (Constants.AboutFacebook), Android.Net.Uri.Encode (string.Format (BaseScreen.GetTranslation ("facebook_post"), App.SelectedRoute.name)))));
						this.StartActivity (intent);
					}
					// Analytics run on a thread-pool thread after the intent starts; an exception
					// from StartActivity skips them.
					System.Threading.ThreadPool.QueueUserWorkItem (o => this.sendSocialAnalytics (App.SelectedRoute.id, Constants.AnalyticsSocial.fb.GetHashCode()));
				}
				catch{}
			}

			if (e.EventName == "twitter") 
			{
				try
				{
					if (Constants.SocialUseOpenURLs)
					{
						var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (Constants.AboutTwitterURL));
						this.StartActivity (intent);
					}
					else
					{
						// Follows the same choice as above, with TwitterPOST filled with
						// translated text naming the route.
						var intent = new Intent (Intent.ActionView, Android.Net.Uri.Parse (string.Format (Constants.TwitterPOST, string.Format (BaseScreen.GetTranslation("twitter_post"),App.SelectedRoute.name))));
						this.StartActivity (intent);

					}
					System.Threading.ThreadPool.QueueUserWorkItem (o => this.sendSocialAnalytics (App.SelectedRoute.id, Constants.AnalyticsSocial.tw.GetHashCode()));
				}
				catch
				{
					
				}
			}

			if (e.EventName == "favourite") {
				try
				{
					// Toggles the favourite: an existing one is deleted, otherwise one is added,
					// and the badge is set to match. UI updates are posted with RunOnUiThread.
					int id = FavoritesManager.GetFaveID(ItemTypes.Route, App.SelectedRoute.id);
					if (id > 0) { 
						FavoritesManager.DeleteFavourite (id);
						RunOnUiThread (() => {
							Toast.MakeText(this, this.Resources.GetString (Resource.String.RouteRemovedFromFavourites), ToastLength.Short).Show();
							routeContent.LoadUrl ("javascript:updateFavBadge(false);");
						});
					}
					else { 
						FavoritesManager.AddFavouite(ItemTypes.Route, App.SelectedRoute.id); 
						RunOnUiThread (() => {
							Toast.MakeText(this, this.Resources.GetString (Resource.String.RouteAddedToFavourites), ToastLength.Short).Show();
							routeContent.LoadUrl ("javascript:updateFavBadge(true);");
						});
					}
				}catch{}
			}

			if (e.EventName == "rate")
			{
				try
				{
					// Opens RateTrail; any failure is swallowed.
					var intent = new Intent (this, typeof(RateTrail));
					this.StartActivity (intent);
					OverridePendingTransition (0, Resource.Animation.fadeout);
				}catch
				{
					
				}

			}
		}
	}
}
