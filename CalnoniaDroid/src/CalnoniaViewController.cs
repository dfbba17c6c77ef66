/*
 * Base activity for the app's screens. OnCreate applies the locale, styles the action bar from
 * ClientConstants and creates a shared progress dialog. A screen that calls SetupDrawers after
 * setting its layout also gets a navigation drawer whose entries open one of two screen sets,
 * chosen by the drawer type. The progress, message, toast and prompt helpers post their work to
 * the UI thread so worker threads can call them, and Prompt blocks its caller until answered. The
 * chosen locale lives in App.CustomLocale and is reapplied on create, resume and configuration
 * change, restarting the activity when that changes the language.
 */
using System;
using System.Runtime;
using System.Text;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;
using Android.Net;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Calnonia.API;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Calnonia.DL;
using Calnonia.Droid.Adapters;
using Calnonia.Droid.Controls;
using Calnonia.Droid.UI.Screens;
using Android.Locations;


namespace Calnonia.Droid
{
	public class CalnoniaViewController :  Activity
	{
		/// <summary>
		/// Only stores the locale, which takes effect at the next processLocale call;
		/// applyNewLocale also restarts the activity.
		/// </summary>
		public void setCustomLocal(Java.Util.Locale locale) {
			App.CustomLocale = locale;
		}
		
		public Java.Util.Locale getCustomLocal() {
			
			return App.CustomLocale;
		}
		
		private DrawerLayout _drawer;
		private JalteniaActionBarDrawerToggle _drawerToggle;
		private ListView _drawerList;
		private string _drawerTitle;
		private string _title;
		/// <summary>
		/// Holds a DrawerTypes value cast to int; it picks both the item array and the switch that
		/// SelectItem uses.
		/// </summary>
		private int _drawerType;
		private string[] _drawerItems;
		
		/// <summary>
		/// Created in OnCreate, so the progress helpers and the pause, stop and destroy overrides
		/// need base.OnCreate to have run first.
		/// </summary>
		protected ProgressDialog _progressDialog;
		
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// Runs before the title is read so that GetString returns the text in the applied
			// locale.
			processLocale(Resources.Configuration);
			Title = this.Resources.GetString(Resource.String.ApplicationName);
			styleActionBar();
			
						
			if(_progressDialog == null)
			{
				_progressDialog = new ProgressDialog(this, Resource.Style.ThemeHoloLightDialogNoActionBar){Indeterminate = true};
				_progressDialog.SetCanceledOnTouchOutside(false);
			}
		}
		
		/// <summary>
		/// Needs a layout with drawer_layout and left_drawer already set by SetContentView. Any
		/// exception is only logged and leaves _drawerToggle null, a case that OnPostCreate and
		/// OnOptionsItemSelected allow for.
		/// </summary>
		protected void SetupDrawers(Bundle bundle, int drawerType)
		{
			try {
			_drawerType = drawerType;
			_drawer = FindViewById<DrawerLayout> (Resource.Id.drawer_layout);
            _drawerList = FindViewById<ListView> (Resource.Id.left_drawer);
			
            // Only MainMenu selects DrawerItems; every other value, such as FeatureMenu from the
            // chapter and promo screens, selects MapDrawerItems.
            if(_drawerType == (int)DrawerTypes.MainMenu)
            	_drawerItems = this.Resources.GetStringArray(Resource.Array.DrawerItems);
            else
            	_drawerItems = this.Resources.GetStringArray(Resource.Array.MapDrawerItems);
            
            // Both titles start as the activity title, so opening and closing show the same text
            // unless one of them is changed.
            _title = _drawerTitle = Title;
            // use this to set the shadow when the drawer opens
            _drawer.SetDrawerShadow(Resource.Drawable.drawer_shadow, (int)GravityFlags.Start);
            
            _drawerList.Adapter = new Calnonia.Droid.Adapters.DrawAdapter(this, _drawerItems);
            _drawerList.ItemClick += (object sender, Android.Widget.AdapterView.ItemClickEventArgs args) => {
                SelectItem (args.Position);
            };
            ActionBar.SetDisplayHomeAsUpEnabled(true);
            ActionBar.SetHomeButtonEnabled(true);
			
			_drawerToggle = new JalteniaActionBarDrawerToggle(
                this,                           /* host Activity */
                _drawer,                  /* DrawerLayout object */
                Resource.Drawable.hpnew,  /* nav drawer icon to replace 'Up' caret */
                Resource.String.drawer_open,  /* "open drawer" description */
				Resource.String.drawer_close  /* "close drawer" description */
            );
            
            // InvalidateOptionsMenu makes OnPrepareOptionsMenu run again, which hides menu_home
            // while the drawer is open.
            _drawerToggle.DrawerClosed += (b, c) =>
            {
                ActionBar.Title = _title;
                InvalidateOptionsMenu();
            };
            _drawerToggle.DrawerOpened += (b, c) =>
            {
                ActionBar.Title = _drawerTitle;
                InvalidateOptionsMenu();
            };
            // Registering the toggle as the drawer's listener is what lets the two handlers above
            // fire.
            _drawer.SetDrawerListener(_drawerToggle);
			}
			catch(Exception e) {
				App.Write("Error setting up drawers " + e.Message);
			}
		}
		/// <summary>
		/// Closes the drawer, then maps the clicked position to a screen. Main menu entries add
		/// ClearTop, which clears activities above an existing instance in the back stack. Map menu
		/// entries don't, so each tap pushes a new instance. Main menu position 1 opens HomeScreen
		/// with searchtext FAVOURITES, like the favourites menu item. Positions outside the cases
		/// only close the drawer.
		/// </summary>
		private void SelectItem (int position)
		{
		    Intent activity = new Intent ();			
		    _drawer.CloseDrawer (_drawerList);			
			
			if(_drawerType == (int)DrawerTypes.MainMenu) {
				switch (position) {
			    case 0:
			        activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.HomeScreen));
					activity.AddFlags(ActivityFlags.ClearTop);
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
		            break;
				case 1:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.HomeScreen));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.PutExtra("searchtext", "FAVOURITES");
					
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
		            break;
		        case 2:
		            activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.SearchScreen));
					activity.AddFlags(ActivityFlags.ClearTop);					
		            StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
		            break;
		        case 3:
		            activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.SettingsScreen));
					activity.AddFlags(ActivityFlags.ClearTop);					
		            StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					break;
		        case 4:
		            activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.InfoScreen));
					activity.AddFlags(ActivityFlags.ClearTop);					
		            StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
		            break;
		        default:break;
			}
			}
			else {
				switch (position) {
				case 0:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.RouteScreen));
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					break;
				case 1:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.ChaptersScreen));
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					break;
				case 2:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.FeaturesScreen));
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					break;
				case 3:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.PromosScreen));
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					break;
				case 4:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.MapLeaflet));
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
		            break;
				case 5:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.ReportScreen));
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
		            break;
		        default:
		            break;
		        }
				
				
				
			}
		}
		
		/// <summary>
		/// Any thread can call this, because the dialog is touched only inside RunOnUiThread. The
		/// title is a key translated through Utility.GetTranslation.
		/// </summary>
		public void ShowProgress(string TitleText)
		{
			RunOnUiThread(() => {
				_progressDialog.SetTitle(Calnonia.Core.Utility.GetTranslation(TitleText));
				_progressDialog.Show();
			});

		}
		
		
		public void SetProgress(float amount, string message){
			
			 this.RunOnUiThread(() =>
                               {
				_progressDialog.SetMessage(message);
				// Convert.ToInt32 rounds to the nearest integer with ties to even, so 0.2 gives 0,
				// 0.5 gives 0 and 0.7 gives 1.
				_progressDialog.Progress = Convert.ToInt32(amount);
				_progressDialog.Show();
                               });			
		}
		
		public void HideProgress() {
			 this.RunOnUiThread(() =>
                               {
				// Exceptions from Dismiss, such as when the window is already gone, are swallowed.
				try {
				_progressDialog.Dismiss();
                               } catch {
                               	
                               }
                               });
		}
		
		/// <summary>
		/// Call from a worker thread: the dialog is shown on the UI thread and this waits for the
		/// answer.
		/// </summary>
		protected bool Prompt(string message){
			// OK is set on the UI thread by a button handler and read only after answered is set,
			// which orders the two. Calling this on the UI thread would block the very thread that
			// has to show the dialog and run the handlers.
			var OK = false;
			var answered = new System.Threading.ManualResetEventSlim();
			RunOnUiThread(() =>  {
			var builder = new AlertDialog.Builder(this, Resource.Style.ThemeHoloLightDialogNoActionBar);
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
			answered.Wait();
			
			return OK;
		}
		
		/// <summary>
		/// Does not wait: the only button closes the dialog and does nothing else.
		/// </summary>
		protected void ShowMessage(string message){
			RunOnUiThread(() =>  {
				var builder = new AlertDialog.Builder(this, Resource.Style.ThemeHoloLightDialogNoActionBar);
	        builder.SetTitle(Android.Resource.String.DialogAlertTitle);
			builder.SetIcon(Android.Resource.Drawable.IcDialogAlert);
			
			builder.SetMessage(Calnonia.Core.Utility.GetTranslation(message));
			builder.SetPositiveButton(Resource.String.Yes, (sender, e) => {  });
			
			builder.Show();
			});
		}
		
		protected void ShowToastMessage(string message) {
			RunOnUiThread(() => {
				// Uses the application context and shows the message as given, without the
				// translation that ShowMessage applies.
				Toast.MakeText(Application.Context, message, ToastLength.Short).Show();
			});
		}
		
		protected override void OnPostCreate(Bundle savedInstanceState)
		{
		    base.OnPostCreate(savedInstanceState);
		    // SyncState matches the drawer icon to the restored drawer state. Screens that never
		    // called SetupDrawers have a null toggle, hence the try.
		    try { _drawerToggle.SyncState();} catch {}
		}
		
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
		    base.OnConfigurationChanged(newConfig);
			// The locale is reapplied to the incoming configuration before the toggle handles it.
			processLocale(newConfig);
		    _drawerToggle.OnConfigurationChanged(newConfig);
		}
		
		public override bool OnPrepareOptionsMenu(IMenu menu)
		{
			try {
		    // On screens without a drawer, or whose menu lacks menu_home, this throws and is only
		    // logged.
		    var drawerOpen = _drawer.IsDrawerOpen(_drawerList);
		    menu.FindItem(Resource.Id.menu_home).SetVisible(!drawerOpen);
			} catch (Exception e) {
				App.Write(e.Message);
			}
		    return base.OnPrepareOptionsMenu(menu);
		}
		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			base.OnCreateOptionsMenu(menu);
			// Clearing removes anything already in the menu before HomeMenu is inflated, so items
			// are not doubled.
			menu.Clear();
			MenuInflater inflater = new MenuInflater(this);
			inflater.Inflate(Resource.Menu.HomeMenu, menu);
			return true;
		}
		
		/// <summary>
		/// Colours are hex strings from ClientConstants, parsed by Color.ParseColor. The title view
		/// is found through the platform id action_bar_title. If any step throws, the rest is
		/// skipped and only a log line is written.
		/// </summary>
		public void styleActionBar() {
			try
			{
				// Set up ActionBar Styling
				if (ActionBar != null)
				{
					ActionBar.SetDisplayShowHomeEnabled(false);
					ActionBar.SetDisplayShowTitleEnabled(true);
					
					//Title text and Color
					ActionBar.Title = ClientConstants.appTitle;
	
					//Background Color
					ColorDrawable background = new ColorDrawable(Android.Graphics.Color.ParseColor(ClientConstants.headerbg));
					ActionBar.SetBackgroundDrawable(background);
					
					//Title Color
					int titleID = Resources.GetIdentifier("action_bar_title", "id", "android");
			        var titleView = (TextView)FindViewById(titleID);
					titleView.SetTextColor(Android.Graphics.Color.ParseColor(ClientConstants.titlecolor));
					
				}
			}
			catch {
				App.Write("Problem Styling ActionBar");
			}
		}
		
		/// <summary>
		/// The drawer toggle, where SetupDrawers made one, gets first chance, so the home icon opens
		/// and closes the drawer.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			Intent activity = new Intent ();
		    // Activate the navigation drawer toggle
			
		    if (_drawerToggle != null && _drawerToggle.OnOptionsItemSelected(item))
		       return true;
			

		    // Each entry starts its screen with ClearTop and NewTask and then finishes this
		    // activity, so the current screen is dropped rather than left under the new one.
		    // menu_favourites opens HomeScreen with searchtext FAVOURITES, and unknown ids go to
		    // the base class.
		    switch (item.ItemId)
		    {
				case Resource.Id.menu_home:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.HomepageActivity));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.AddFlags(ActivityFlags.NewTask);
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					Finish();
					return true;
			
		    	case Resource.Id.menu_trails:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.HomeScreen));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.AddFlags(ActivityFlags.NewTask);
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					Finish();
					return true;
		        case Resource.Id.menu_settings:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.SettingsScreen));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.AddFlags(ActivityFlags.NewTask);
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					Finish();
		            return true;
		        case Resource.Id.menu_favourites:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.HomeScreen));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.AddFlags(ActivityFlags.NewTask);
					activity.PutExtra("searchtext", "FAVOURITES");
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					Finish();
		            return true;
				case Resource.Id.menu_map:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.MapTrailList));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.AddFlags(ActivityFlags.NewTask);
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					Finish();
		            return true;
		        case Resource.Id.menu_search:
					activity.SetClass(this, typeof(Calnonia.Droid.UI.Screens.SearchScreen));
					activity.AddFlags(ActivityFlags.ClearTop);
					activity.AddFlags(ActivityFlags.NewTask);
					StartActivity (activity);
					OverridePendingTransition(0, Resource.Animation.animation);
					Finish();
		            return true;
		        default:
		            return base.OnOptionsItemSelected(item);
		    }
			
		}
		
		protected override void OnPause()
		{
			// Dismiss progress window if displayed
			base.OnPause();
			// Dismiss on a dialog that is not showing has no effect, so repeating it in pause,
			// stop and destroy changes nothing.
			_progressDialog.Dismiss();
		}
		
		protected override void OnDestroy()
		{
			// Dismiss progress window if displayed
			base.OnDestroy();
			_progressDialog.Dismiss();
		}
		
		protected override void OnStop()
		{
			// Dismiss progress window if displayed
			base.OnStop();
			_progressDialog.Dismiss();
		}
		
		protected override void OnResume()
		{
			base.OnResume();
			processLocale(Resources.Configuration);
			// Refreshed on resume so that BaseScreen.GetTranslation and other readers of
			// CalnoniaApp.AppContext have a context.
			CalnoniaApp.AppContext = this.Application.ApplicationContext;
		}
		
		protected override void OnRestart()
		{
			base.OnRestart();

			CalnoniaApp.AppContext = this.Application.ApplicationContext;
		}
		     
		/// <summary>
		/// When a custom locale is set, it is applied. If the JVM default differed from it before,
		/// the activity finishes and restarts with its own intent so that views inflate in the new
		/// language. In the restarted instance the default already matches, so the restart happens
		/// once. Otherwise App.CustomLocale is null, the Equals test is false, and the system
		/// locale is applied each time.
		/// </summary>
		private void processLocale(Android.Content.Res.Configuration config) {
			if(App.CustomLocale != null)
			    {
				    Java.Util.Locale orig = Java.Util.Locale.Default;
					applyCustomLocale(config, App.CustomLocale);
					if (!orig.Equals(App.CustomLocale)) {
						Finish();
						StartActivity(Intent);
					}
			    }
			    else {
					Java.Util.Locale systemLocale = Resources.System.Configuration.Locale;
					Java.Util.Locale currentLocale = Java.Util.Locale.Default;
					//If Android Locale != Language saved then change
					
					if (!currentLocale.Equals(App.CustomLocale)) {
						applyCustomLocale(config, systemLocale);	
					}	
			}
		}
	
		/// <summary>
		/// Sets both the JVM-wide default, which processLocale compares against, and this
		/// activity's resource configuration, which UpdateConfiguration makes later lookups use.
		/// </summary>
		private void applyCustomLocale(Android.Content.Res.Configuration config, Java.Util.Locale newLocale)
		{
			Java.Util.Locale.Default = newLocale;
		    config.Locale = newLocale;
		    Resources.UpdateConfiguration(config, Resources.DisplayMetrics);
		}
		
		/// <summary>
		/// Stores the locale and restarts the activity; the new instance's OnCreate applies it
		/// through processLocale.
		/// </summary>
		protected void applyNewLocale(Java.Util.Locale newLocale) {
			App.CustomLocale = newLocale;
			Finish();
			StartActivity(Intent);
		}
	}
	
}
