/*
 * Collects a report about a problem on the selected route and sends it without blocking the
 * screen. OnCreate fills name and email from the stored settings and binds the keep-informed
 * spinner to the on/off array. The Report button reads every field on the UI thread and shows a
 * progress message. A background task then calls RouteManager.RouteProblem, and a continuation on
 * the UI thread hides the progress and tells the user whether the report was sent.
 */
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
using System;
using System.Threading.Tasks;

namespace Calnonia.Droid.UI.Screens
{
    /// <summary>
    /// Portrait-only screen that reports an obstacle on the selected route: name and email (from
    /// settings), comments and a keep-informed choice go to the server with the last GPS fix.
    /// </summary>
    [Activity(Label = "Calnonia.ReportScreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ReportScreen : CalnoniaViewController
    {
        private EditText txtName;
        private EditText txtEmail;
        private EditText txtComments;
        private Spinner keepInformedSpinner;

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
            SetContentView(Resource.Layout.ReportScreen);
            SetupDrawers(bundle, (int)DrawerTypes.FeatureMenu);

            txtName = FindViewById<EditText>(Resource.Id.reportName);
            txtEmail = FindViewById<EditText>(Resource.Id.reportEmail);
            txtComments = FindViewById<EditText>(Resource.Id.reportComments);
            keepInformedSpinner = FindViewById<Spinner>(Resource.Id.reportKeepInformedSpinner);
            ArrayAdapter keepInformedAdapter = ArrayAdapter.CreateFromResource(this, Resource.Array.onoffarray, Android.Resource.Layout.SimpleSpinnerItem);
            keepInformedAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            keepInformedSpinner.Adapter = keepInformedAdapter;
            // Name and email only start from the saved settings; edits made here are sent with the
            // report but not written back.
            txtName.Text = settings.Name;
            txtEmail.Text = settings.Email;

            FindViewById<Button>(Resource.Id.btnReport).Click += reportButtonClicked;
        }

        /// <summary>
        /// The server answers 201 Created when it took the report; the user is told either way.
        /// </summary>
        private void reportButtonClicked(object sender, EventArgs e)
        {
            // All widget values are read here on the UI thread, because Android views must not be
            // touched from the background task.
            string routeId = App.SelectedRoute.id;
            string name = txtName.Text;
            string email = txtEmail.Text;
            string comments = txtComments.Text;
            // Position 1 of the on/off array counts as yes; any other position sends false.
            bool keepInformed = keepInformedSpinner.SelectedItemPosition == 1;
            // Starts at 1 so that a RouteProblem call that throws still ends in the failure
            // message, since the continuation runs for a faulted task too.
            int result = 1;

            ShowProgress(Resources.GetString(Resource.String.LoadingMessage));
            Task.Factory.StartNew(() =>
            {
                // The latitude and longitude are read when the task runs, not when the button was
                // pressed.
                result = RouteManager.RouteProblem(routeId, email, name, comments, LocationManager.Lat, LocationManager.Lon, string.Empty, keepInformed);
            }).ContinueWith(t =>
            {
                HideProgress();
                // Only a result of 0 shows the sent message.
                ShowMessage(Resources.GetString(result == 0 ? Resource.String.ReportSent : Resource.String.ReportFailed));
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
