/*
 * Launcher screen that runs the start-up work. OnCreate shows the splash and a progress dialog and
 * starts CalnoniaInit on a background task. A continuation on the UI thread then opens
 * HomepageActivity when Utility.HomePageExists is true and HomeScreen otherwise, unless the
 * Register button has been made visible. CalnoniaInit registers through API.Register, retrying
 * while the user answers yes to a blocking prompt. It then recreates the database on a version
 * change, identifies the install to Insights and, when the network is up, fetches home pages and
 * routes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;

using Calnonia.API;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.DL;

using Xamarin.Geolocation;

using Calnonia.Core;

namespace Calnonia.Droid
{
	/// <summary>
	/// NoHistory keeps the splash off the back stack, so leaving it never returns to it.
	/// </summary>
	[Activity (Label = "Trails Mid Wales", AlwaysRetainTaskState = true, ClearTaskOnLaunch = true, MainLauncher = true,Theme = "@style/Theme.Splash", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]			
	public class SplashActivity : Activity
	{
		
		/// <summary>
		/// Made visible only when the user declines to register; the start-up continuation reads
		/// its visibility to decide whether to stay on the splash.
		/// </summary>
		private Button btnRegister;
		
		protected ProgressDialog _progressDialog;
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			// Window features must be requested before SetContentView.
			RequestWindowFeature(WindowFeatures.NoTitle);
			SetContentView(Resource.Layout.Splash);
			btnRegister = FindViewById<Button>(Resource.Id.btnRegister);
			// Tapping Register starts the splash, and so the registration, again.
			btnRegister.Click += (sender, e) => StartActivity(typeof(SplashActivity));
		    
			// Stored before any background work starts, because CalnoniaApp.AppContext is read
			// later for resource lookups such as BaseScreen.GetTranslation.
			CalnoniaApp.AppContext = this.Application.ApplicationContext;
			// The map key shows until the user closes it, for the rest of the session.
			App.showMapKey = true;
			
			if(_progressDialog == null)
			{
				_progressDialog = new ProgressDialog(this){Indeterminate = true};
				_progressDialog.SetCanceledOnTouchOutside(false);
			}
			
			
			// Initialized before CalnoniaInit calls Identify and before other screens report
			// exceptions.
			Xamarin.Insights.Initialize("YOUR_INSIGHTS_API_KEY", Android.App.Application.Context, false);
			
			ShowProgress("init");
			
			// Update the UI when CalnoniaInit completes
			Task.Factory.StartNew (() =>
			                       {
			                       	App.Write("CalnoniaInit Thread started");
			                       	CalnoniaInit();
			                       	Utility.setLocale();
			                       	}).ContinueWith (t =>
			                                        	{
			                                        		// This continuation runs on the UI thread captured
			                                        		// above. It runs whether CalnoniaInit finished,
			                                        		// returned early or threw; the splash stays when
			                                        		// the user declined to register, with the Register
			                                        		// button shown.
			                                        		if(btnRegister.Visibility == ViewStates.Visible){
			                                        			return;
			                                        		}
			                                        		if(Utility.HomePageExists()){
			                                        			StartActivity(typeof(Calnonia.Droid.UI.Screens.HomepageActivity));
			                                        		}
			                                        		else{
			                                        			StartActivity(typeof(Calnonia.Droid.UI.Screens.HomeScreen));
			                                        		}
			                                        		
			                                        		App.Write("Init complete");
			                                        	}
			                                        , TaskScheduler.FromCurrentSynchronizationContext ()); 
		}
		
		/// <summary>
		/// Runs on the background task started in OnCreate. Progress steps go 0, 0.2, 0.5, 0.7 and
		/// 0.9, each with a status message.
		/// </summary>
		void CalnoniaInit() {
			ShowProgress(this.Resources.GetString(Resource.String.LoadingTrails));
			App.Write("In Calnonia.Init");
			
			SetProgress(0.0f,this.Resources.GetString(Resource.String.CheckingConnectivity));

			App.Write("Check DB Exists");
			// A missing database is only logged here.
			if (!CalnoniaDatabase.Exists()){
				App.Write("NOT exist");
			}
			SetProgress(0.2f, this.Resources.GetString(Resource.String.Registering));
			
			// Register returns 0 both after a successful registration and when the install was
			// already registered.
			bool bResult = new API().Register(this) == 0;
			if (!bResult) {
				SetProgress(0.5f, this.Resources.GetString(Resource.String.FailedRegister));
			}
			else {
				SetProgress(0.5f, this.Resources.GetString(Resource.String.SuccessRegister));
			}
			
			// Each yes retries registration. A no shows NeedsRegistration, hides the progress,
			// shows the Register button and returns, and the continuation in OnCreate then stays
			// on the splash.
			while (!bResult)
			{
				if (Prompt("RegRetry")) {
					bResult = new API().Register(this) == 0;
				}
				else {
					ShowMessage(this.Resources.GetString(Resource.String.NeedsRegistration));
					HideProgress();
					RunOnUiThread(() => btnRegister.Visibility = ViewStates.Visible);
					return;
				}
			}
			
			SetProgress(0.7f, this.Resources.GetString(Resource.String.LoadingSettings));
			
			var settings = SettingsManager.GetSettings();
			// On a version change the database is recreated and the new version saved, so the next
			// start skips this.
			if(settings.DatabaseVersion != Constants.DBVersion)
			{
				CalnoniaDatabase.CreateNew(true);			
				settings.DatabaseVersion = Constants.DBVersion;			
				settings.Save();
			}
			// Identifies this install to Insights by its GUID, with the numeric install id as the
			// name attribute.
			if(settings.InstallGuid != string.Empty)
			{
				var attributes = new Dictionary<string, string>(){
										{ "name", settings.InstallId.ToString() },
				};
				Xamarin.Insights.Identify(settings.InstallGuid,attributes);	
			}
			
			if(Calnonia.Core.Utility.isNetworkAvailable(this)) {
				var api = new Calnonia.API.Calnonia();
				api.GetPublisherHomePages();
				
				List<Calnonia.BL.Routes> routes = new List<Calnonia.BL.Routes>();
				
				
				// Stored routes for the region are used first; only when none are stored are
				// languages and routes downloaded. If there are still none, the stored list is
				// read again and NoTrailsFound is shown. LastRefresh is saved only when routes
				// were found.
				routes =  RouteManager.GetRoutes("All", Calnonia.Core.Utility.GetISORegionCode()).ToList();
				if (routes.Count == 0 && Calnonia.Core.Utility.isNetworkAvailable(this.BaseContext)) {
					api.GetPublisherLanguages(true);
					routes = api.GetRoutes(true);
				}
				if (routes.Count == 0){
					routes =  RouteManager.GetRoutes("All", Calnonia.Core.Utility.GetISORegionCode()).ToList();
					ShowMessage(this.Resources.GetString(Resource.String.NoTrailsFound));
				}
				else {
					settings.LastRefresh = DateTime.Now;
					settings.Save();
				}
			}
			
			
			// Both steps pass 0.9, which Convert.ToInt32 rounds to 1.
			SetProgress(0.9f, this.Resources.GetString(Resource.String.TestingConnectivity));
			SetProgress(0.9f, this.Resources.GetString(Resource.String.SplashFinish));
			HideProgress();
			Console.WriteLine ("Finished, hiding our loading overlay from the UI thread.");
			_progressDialog.Dismiss ();
		}
		
		/// <summary>
		/// Called from the CalnoniaInit worker: the dialog is shown on the UI thread and the worker
		/// waits for the answer.
		/// </summary>
		protected bool Prompt(string message){
			var OK = false;
			var answered = new System.Threading.ManualResetEventSlim();
			RunOnUiThread(() =>  {
			var builder = new AlertDialog.Builder(this);
	        builder.SetTitle(Android.Resource.String.DialogAlertTitle);
			builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
					
			builder.SetMessage(Calnonia.Core.Utility.GetTranslation(message));
			builder.SetPositiveButton(Resource.String.Yes, (sender, e) => { 
				OK = true; 
				App.Write(OK.ToString());
				answered.Set();
			});
			builder.SetNegativeButton(Resource.String.No, (sender, e) => { OK = false; answered.Set(); });
			builder.Show();
			});
			// Blocks the worker until a button handler sets answered, while the UI thread stays
			// free to run the dialog.
			answered.Wait();
			
			return OK;
		}
		
		protected void ShowMessage(string message){
			// The dialog is built on the UI thread, as CalnoniaInit calls this from its worker.
			RunOnUiThread(() =>  {
			var builder = new AlertDialog.Builder(this);
	        builder.SetTitle(Android.Resource.String.DialogAlertTitle);
			builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
			
			builder.SetMessage(Calnonia.Core.Utility.GetTranslation(message));
			// The only button just closes the dialog; the worker carries on without waiting.
			builder.SetPositiveButton(Resource.String.Yes, (sender, e) => {  });
			
			builder.Show();
			});
		}
		
		public void ShowProgress(string TitleText)
		{
			 // Posted to the UI thread because this is called from the CalnoniaInit worker.
			 this.RunOnUiThread(() =>
                               {
				_progressDialog.SetTitle(Calnonia.Core.Utility.GetTranslation(TitleText));
				_progressDialog.Show();
                               });
		}
		
		
		public void SetProgress(float amount, string message){
			 this.RunOnUiThread(() =>
                               {
		            				_progressDialog.SetMessage(message);
		            				// Convert.ToInt32 rounds the fraction: 0.2 gives 0, 0.5 gives
		            				// 0 by rounding to even, and 0.7 and 0.9 give 1.
		            				_progressDialog.Progress = Convert.ToInt32(amount);
									_progressDialog.Show();
                               });
		}
		
		public void HideProgress() {
			 this.RunOnUiThread(() =>
                               {
		            				 try {
		            				// Exceptions from Dismiss are swallowed.
		            				_progressDialog.Dismiss();
		                               } catch {
		                               	
		                               }
                               });
		}
	}
}
