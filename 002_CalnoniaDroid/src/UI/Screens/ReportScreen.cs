using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Android.Content.PM;

namespace Calnonia.Droid.UI.Screens
{
    /// <summary>
    /// Portrait-only screen that currently only loads settings and logs the last refresh time.
    /// </summary>
    [Activity(Label = "Calnonia.ReportScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ReportScreen : CalnoniaViewController
    {
        /// <summary>
        /// Initialize new object
        /// </summary>
        public ReportScreen()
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
            App.Write(settings.LastRefresh.ToString());
        }
    }
}
