/*
 * Shows the about page: OnCreate sets the InfoScreen layout, attaches the main-menu drawers and
 * loads a bundled asset into its WebView.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Calnonia.BL.Managers;
using Android.Content.PM;
using Calnonia.Droid.Adapters;

namespace Calnonia.Droid.UI.Screens
{
    /// <summary>
    /// Portrait-only screen showing the bundled about page.
    /// </summary>
    [Activity(Label = "Calnonia.Infocreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class InfoScreen : BaseScreen
    {
        /// <summary>
        /// Initialize new object
        /// </summary>
        public InfoScreen()
            : base()
        {
        }
        /// <summary>
        /// On create
        /// </summary>
        /// <param name="bundle"></param>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Calnonia.BL.Settings settings = SettingsManager.GetSettings();
            // Logs the last refresh time; no other setting is read here.
            App.Write(settings.LastRefresh.ToString());
            SetContentView(Resource.Layout.InfoScreen);
            SetupDrawers(bundle, (int)DrawerTypes.MainMenu);
            Android.Webkit.WebView infoContent = FindViewById<Android.Webkit.WebView>(Resource.Id.infoContent);
            infoContent.LoadUrl("file:///android_asset/" + Constants.InfoAbout);
        }
    }
}
