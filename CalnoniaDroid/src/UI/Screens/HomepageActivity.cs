/*
 * Shows a homepage held as a local HTML asset in a WebView and fills it with the publisher
 * homepage nearest the user. The first PageLoaded from CalnoniaWebClient triggers a position
 * request, falling back to 0,0 when no position is available. Populate then calls the page's
 * populate function with the homepage and localized strings as JSON. The page reports back through
 * the "MTApp" JavaScript interface, where a "trailList" event opens HomeScreen.
 */
using System;
using Android.App;
using Android.OS;
using Calnonia.Droid;
using Android.Webkit;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Calnonia.BL;
using Calnonia.Core;
using Calnonia.BL.Managers;
using Calnonia.Droid.Services;
using Android.Locations;
using Calnonia.Droid.UI.Controls;
using Android.Content.PM;
using Android.Content;
using Xamarin.Geolocation;
using Newtonsoft.Json;

namespace Calnonia.Droid.UI.Screens
{
    [Activity(Label = "HomepageActivity", ScreenOrientation = ScreenOrientation.Portrait)]		
	public class HomepageActivity : CalnoniaViewController
	{

		CalnoniaWebClient _webClient;
		WebView _homepageContent;
		JStoCS jsCallback;

		bool pageLoaded;

		public HomepageActivity()
		{			
		}

		protected override void OnCreate(Bundle bundle) 
		{
			base.OnCreate (bundle);

			// These redirects neither return nor finish, so the rest of OnCreate still builds this
			// screen underneath them.
			if(!Utility.SettingsAgreed())
			{
				base.StartActivity (typeof(Terms));
				OverridePendingTransition(0, Resource.Animation.fadeout);
			} 
			else if (!Utility.HomePageExists())
			{
				base.StartActivity (typeof(HomeScreen));
				OverridePendingTransition(0, Resource.Animation.fadeout);
			}

			jsCallback = new JStoCS(this);
			pageLoaded = false;

			SetContentView(Resource.Layout.Homepage);			

			SetupDrawers(bundle, (int)CalnoniaApp.TabTypes.Home);

			_homepageContent = FindViewById<WebView>(Resource.Id.HomepageContent);
			_homepageContent.LoadUrl("file:///android_asset/"+Constants.Homepage);

			_webClient = new CalnoniaWebClient();
			_webClient.PageLoaded += PageReady;

			_homepageContent.SetWebChromeClient(new WebChromeClient());
			_homepageContent.SetWebViewClient(_webClient);
			
			_homepageContent.VerticalScrollBarEnabled = true;
			_homepageContent.Settings.JavaScriptEnabled = true;
			_homepageContent.Settings.UseWideViewPort = true;
			_homepageContent.Settings.LoadWithOverviewMode = true;

			_homepageContent.AddJavascriptInterface(jsCallback, "MTApp");

			jsCallback.OnEventReceived += jsEventReceived;
		}

		

		private void PageReady()
		{
			if (!pageLoaded)
			{
				// Set before the position lookup so any later PageLoaded event is skipped.
				pageLoaded = true;
				ShowProgress(this.Resources.GetString(Resource.String.LoadingMessage));
				var locator = new Geolocator(this) { DesiredAccuracy = 500 };
				if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
				{
					// A fault or cancel, such as no fix within 5000 ms, falls back to 0,0; either
					// way listening is stopped afterwards.
					locator.GetPositionAsync(5000).ContinueWith(t =>
					{
						
						if (t.IsFaulted || t.IsCanceled)
						{
							Populate(0, 0);							
						}
						else
						{
							// Longitude comes first, to match Populate's (lng, lat) order.
							Populate(t.Result.Longitude, t.Result.Latitude);
						}		
						locator.StopListening();
					});
				}
				else
				{
					Populate(0, 0);
				}
			}
		}

		private void Populate(double lng, double lat)
		{
			// When no homepage is found, the progress indicator is still hidden but the page keeps
			// its unfilled content.
			var homePage = PublisherHomepageManager.GetNearestHomepage(lng, lat);

			HideProgress();

			if (homePage != null)
			{
				// Populate can be reached from the task continuation, so the WebView calls are
				// posted to the UI thread.
				RunOnUiThread(() => {
					_homepageContent.SetInitialScale(0);
					_homepageContent.LoadUrl("javascript:populate("+ JsonConvert.SerializeObject(homePage) +"," + LanguageStrings.jsonOut() +");");
				});
			}
		}

		private void jsEventReceived(object sender, JSEventReceivedArgs e)
		{
			if (e.EventName == "trailList") 
			{
				base.StartActivity (typeof(HomeScreen));
			}
			
		}


		/// <summary>
		/// Serializes to a JSON object with a single trailList field taken from string resources,
		/// which is passed to populate as its second argument.
		/// </summary>
		private class LanguageStrings
		{
			public LanguageStrings()
			{
				trailList = Application.Context.Resources.GetString(Resource.String.TrailList);
			}

			public string trailList { get; set; }

			public static string jsonOut() {return JsonConvert.SerializeObject(new LanguageStrings());}
		}

	}
}
