/*
 * Collects search text and an on/off nearby choice, then passes both to the trail list screen as
 * intent extras; that screen runs the search.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Android.Content.PM;

namespace Calnonia.Droid.UI.Screens
{
	/// <summary>
	/// Search text and a nearby choice; the button opens the trail list with the server's answer.
	/// </summary>
	[Activity(Label = "Calnonia.SearchScreen", ScreenOrientation = ScreenOrientation.Portrait)]
	public class SearchScreen : CalnoniaViewController
	{
		private EditText searchText;
		private Spinner nearbySpinner;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.SearchScreen);
			SetupDrawers(bundle, (int)DrawerTypes.MainMenu);

			searchText = FindViewById<EditText>(Resource.Id.searchText);
			nearbySpinner = FindViewById<Spinner>(Resource.Id.searchNearbySpinner);
			ArrayAdapter nearbyAdapter = ArrayAdapter.CreateFromResource(this, Resource.Array.onoffarray, Android.Resource.Layout.SimpleSpinnerItem);
			nearbyAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
			nearbySpinner.Adapter = nearbyAdapter;

			FindViewById<Button>(Resource.Id.btnSearch).Click += searchButtonClicked;
		}

		private void searchButtonClicked(object sender, EventArgs e)
		{
			Intent intent = new Intent(this, typeof(HomeScreen));
			// ClearTop closes any screens above an existing trail list in the task, so a search
			// does not stack another list on top.
			intent.AddFlags(ActivityFlags.ClearTop);
			intent.PutExtra("searchtext", searchText.Text);
			// Nearby is true only for position 1 of the on/off array; position 0 gives false.
			intent.PutExtra("nearby", nearbySpinner.SelectedItemPosition == 1);
			StartActivity(intent);
			OverridePendingTransition(0, Resource.Animation.animation);
		}
	}
}
