/*
 * Shows the terms page from a bundled HTML file in a WebView and records the user's agreement.
 * Once the page loads, PageReady passes localized button text to the page as JSON. When the page
 * sends "termsAgreed", the flag is saved in settings and the user is sent to HomepageActivity if a
 * home page exists, or to HomeScreen otherwise. AgreeClick runs the same steps as a native click
 * handler.
 */
using System;
using Android.App;
using Android.Content;
using Android.Webkit;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Calnonia.Core;
using Calnonia.Droid.UI.Screens;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Newtonsoft.Json;







namespace Calnonia.Droid.UI.Screens
{

	[Activity (Label = "Calnonia.Terms", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light" )]
	public class Terms : Activity
	{
		private Button _btnAgree;			
		private JStoCS _jsCallback;
		private CalnoniaWebClient _webClient;
		private WebView _termsContent;
		/// <summary>
		/// Loaded in OnCreate; saved with TermsAgreed set once the user agrees.
		/// </summary>
		private Settings sets;


		public Terms() : base()
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView(Resource.Layout.Terms);
			if (ActionBar != null) 
			{
				ActionBar.SetDisplayShowHomeEnabled (false);
				ActionBar.SetDisplayShowTitleEnabled (true);
				ActionBar.Title = Resources.GetString (Resource.String.titleTerms);
				ColorDrawable colorDrawable = new ColorDrawable (Color.ParseColor(ClientConstants.headerbg));
				ActionBar.SetBackgroundDrawable (colorDrawable);

				// Looks up the platform's action bar title view by resource name so that its text
				// colour can be set.
				int titleId = Resources.GetIdentifier ("action_bar_title", "id", "android");
				TextView titleView = (TextView)FindViewById (titleId);
				titleView.SetTextColor (Color.ParseColor (ClientConstants.titlecolor));
			}

			sets = SettingsManager.GetSettings ();
			_webClient = new CalnoniaWebClient(); 
			_jsCallback = new JStoCS (this);
			_termsContent = FindViewById<WebView> (Resource.Id.termsContent);
			_termsContent.Settings.JavaScriptEnabled = true;
			_termsContent.SetWebChromeClient (new WebChromeClient ());
			_termsContent.AddJavascriptInterface (_jsCallback, "MTApp");
			// Subscribed before SetWebViewClient and LoadUrl so that the first page load is
			// observed.
			_webClient.PageLoaded += new CalnoniaWebClient.PageLoadedEventHandler(PageReady);
			_termsContent.HorizontalScrollBarEnabled = false;
			_termsContent.VerticalScrollBarEnabled = false;
			_termsContent.SetWebViewClient(_webClient);
			_jsCallback.OnEventReceived += jsEventReceived;
			_termsContent.LoadUrl ("file:///android_asset/www/terms.html");

		}

		private void jsEventReceived(object sender, JSEventReceivedArgs e)
		{
			switch (e.EventName) {
				case "termsAgreed":
					// Posted to the UI thread, where the settings are saved and the next activity
					// is started.
					RunOnUiThread(delegate() {
						sets.TermsAgreed = true;
						sets.Save();
						var homePageIntent = new Intent();
						if (Calnonia.Core.Utility.HomePageExists())
						{
							homePageIntent.SetClass (this, typeof(HomepageActivity));
						}
						else
						{
							homePageIntent.SetClass(this, typeof(HomeScreen));
						}
						// ClearTop together with NewTask starts the home activity as a fresh entry
						// point.
						homePageIntent.AddFlags(ActivityFlags.ClearTop);
						homePageIntent.AddFlags(ActivityFlags.NewTask);
						this.StartActivity(homePageIntent);
						this.OverridePendingTransition(0, Calnonia.Droid.Resource.Animation.no_animation);
					});
			break;
			}
		}


		private void PageReady()
		{
			// For example, jsonOut yields {"iAgree":"…"}, so the call becomes
			// setLanguageVariables({...}) with an object literal as its argument.
			_termsContent.LoadUrl (string.Format("javascript:setLanguageVariables({0})", LanguageStrings.jsonOut()));
		}


		/// <summary>
		/// Mirrors the termsAgreed branch step for step; a change to one should also be made to the
		/// other.
		/// </summary>
		protected void AgreeClick(object sender, System.EventArgs e)
		{
			sets.TermsAgreed = true;
			sets.Save();
			var homePageIntent = new Intent();
			if (Calnonia.Core.Utility.HomePageExists())
			{
				homePageIntent.SetClass (this, typeof(HomepageActivity));
			}
			else
			{
				homePageIntent.SetClass(this, typeof(HomeScreen));
			}
			homePageIntent.AddFlags(ActivityFlags.ClearTop);
			homePageIntent.AddFlags(ActivityFlags.NewTask);
			this.StartActivity(homePageIntent);
			this.OverridePendingTransition(0, Calnonia.Droid.Resource.Animation.no_animation);
		}

		/// <summary>
		/// Json.NET serializes public properties, so each property added here becomes another key
		/// sent to setLanguageVariables.
		/// </summary>
		private class LanguageStrings
		{
			public LanguageStrings(){
				iAgree = Android.App.Application.Context.Resources.GetString(Calnonia.Droid.Resource.String.term_iAgreeBtn);
			}

			public string iAgree {get;set;}

			public static string jsonOut()
			{
				// A new instance is built on each call, so the text is read from the current
				// resources.
				return Newtonsoft.Json.JsonConvert.SerializeObject(new LanguageStrings ());
			}
		}

	}
}
