/*
 * Rates the selected route. The rating spinner takes its choices from a string array, and the
 * email box is prefilled from settings. The button reads the form on the UI thread and sends the
 * rating with the install id on a worker task. Back on the UI thread, it hides the progress, shows
 * a toast and closes the screen.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Content.PM;
using Calnonia.BL.Managers;

namespace Calnonia.Droid.UI.Screens
{
	/// <summary>
	/// Rates the selected route: rating 1 to 3, duration in hours, email (from settings) and
	/// comments go to the server, then the screen closes.
	/// </summary>
	[Activity(Label = "Calnonia.RateTrail", ScreenOrientation = ScreenOrientation.Portrait)]
	public class RateTrail : CalnoniaViewController
	{
		private Spinner ratingSpinner;
		private EditText txtDuration;
		private EditText txtEmail;
		private EditText txtComments;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.RateTrail);
			SetupDrawers(bundle, (int)DrawerTypes.FeatureMenu);

			ratingSpinner = FindViewById<Spinner>(Resource.Id.rateRatingSpinner);
			txtDuration = FindViewById<EditText>(Resource.Id.rateDuration);
			txtEmail = FindViewById<EditText>(Resource.Id.rateEmail);
			txtComments = FindViewById<EditText>(Resource.Id.rateComments);
			ArrayAdapter ratingAdapter = ArrayAdapter.CreateFromResource(this, Resource.Array.ratingarray, Android.Resource.Layout.SimpleSpinnerItem);
			ratingAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			ratingSpinner.Adapter = ratingAdapter;
			txtEmail.Text = SettingsManager.GetSettings().Email;

			FindViewById<Button>(Resource.Id.btnRate).Click += rateButtonClicked;
		}

		private void rateButtonClicked(object sender, EventArgs e)
		{
			// The form is read here, before the task starts, because the views must be touched on
			// the UI thread.
			string routeId = App.SelectedRoute.id;
			string email = txtEmail.Text;
			string comments = txtComments.Text;
			// The spinner position is zero-based, so the first entry sends rating 1 and the third
			// sends 3.
			int rating = ratingSpinner.SelectedItemPosition + 1;
			float duration;
			// When the text is empty or not a number, TryParse leaves duration at 0, and that
			// value is sent.
			float.TryParse(txtDuration.Text, out duration);

			ShowProgress(Resources.GetString(Resource.String.LoadingMessage));
			Task.Factory.StartNew(() => {
				RouteManager.RateRoute(routeId, email, comments, duration, rating, SettingsManager.GetSettings().InstallId.ToString());
			}).ContinueWith(t => {
				HideProgress();
				Toast.MakeText(this, Resources.GetString(Resource.String.RatingSent), ToastLength.Short).Show();
				Finish();
			}, TaskScheduler.FromCurrentSynchronizationContext());
		}
	}
}
