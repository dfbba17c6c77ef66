/*
 * Lists the chapters of App.SelectedRoute in the shared generic list layout with the map drawer.
 * Tapping one opens FeatureDetail with the chapter id and type chapter. Any exception during setup
 * is reported to Insights and sends the user to HomeScreen. Back is ignored, so the drawer and the
 * menu are the ways out.
 */
using System;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Views;
using Android.Widget;
using Calnonia.Droid.Adapters;
using System.Collections.Generic;
using Calnonia.BL;
using Calnonia.DL;
using Calnonia.BL.Managers;
using System.Linq;

namespace Calnonia.Droid.UI.Screens
{
	[Activity(Label = "Calnonia.ChaptersScreen",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
    public class ChaptersScreen : CalnoniaViewController
    {
		private ListView chapterListView;	
		private ChapterListAdapter chaptersAdapter;
		public IList<Chapter> ChapterList;

		protected override void OnCreate(Bundle bundle)
		{	
			base.OnCreate(bundle);
			try {
			SetContentView (Resource.Layout.CalnoniaGenericList);
			SetupDrawers(bundle,(int) DrawerTypes.FeatureMenu);
			chapterListView = FindViewById<ListView> (Resource.Id.chapter_list);
			if (chapterListView != null) {
				chapterListView.ItemClick += ChapterSelected;
			}
			// Needs App.SelectedRoute to have been set by the screen that opened this one; if it
			// is null, the exception goes to the catch below.
			ChapterList = ChapterManager.GetChapters(App.SelectedRoute.id).ToList();
		
			App.Write("Number of chapters = " + ChapterList.Count.ToString());
			// With no chapters the adapter is never set, which leaves the list empty.
			if (ChapterList.Count > 0) {
				PopulateData();
			}
			}
			catch (Exception e) {
				Xamarin.Insights.Report(e);
				
				App.Write("A Probl;em with the chapters page" + e.Message);
				StartActivity(typeof(HomeScreen));
				OverridePendingTransition(0, Resource.Animation.animation);
			}
		}
		
		private void PopulateData()
		{
			chaptersAdapter = new ChapterListAdapter(this,ChapterList );
			chapterListView.Adapter = chaptersAdapter;
		}
		
		private void ChapterSelected(object sender, Android.Widget.AdapterView.ItemClickEventArgs e) {
			var chapter = chaptersAdapter[e.Position];
			Intent activity = new Intent (this, typeof(FeatureDetail));
			activity.AddFlags(ActivityFlags.ClearTop);
			// The type extra is chapter here and promo in PromosScreen, and the id is sent as a
			// string.
			activity.PutExtra("id",chapter.id.ToString());
			activity.PutExtra("type","chapter");
			StartActivity (activity);
			OverridePendingTransition(0, Resource.Animation.animation);
		}
		
		public override void OnBackPressed() {
	    		//do nothing
	        return;
	    }
	}
}
