/*
 * Lists the promos of App.SelectedRoute, reusing the generic list layout and the map drawer.
 * Tapping one opens FeatureDetail with the promo id and type promo. Unlike the chapter screen,
 * setup has no exception handling and the adapter is set even for an empty list. Back is ignored.
 */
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
	[Activity(Label = "Calnonia.PromosScreen",ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]			
    public class PromosScreen : CalnoniaViewController
    {
		private ListView promoListView;			
		private PromoListAdapter promosAdapter;
		public IList<PromoProperties> PromoList;

		
		protected override void OnCreate(Bundle bundle)
		{	
			base.OnCreate(bundle);
			var settings = Calnonia.BL.Managers.SettingsManager.GetSettings();
			// Only logs the time of the last route refresh.
			App.Write(settings.LastRefresh.ToString());
			SetContentView (Resource.Layout.CalnoniaGenericList);
			SetupDrawers(bundle,(int) DrawerTypes.FeatureMenu);
			// The shared layout names its list chapter_list, so the same id is used here.
			promoListView = FindViewById<ListView> (Resource.Id.chapter_list);
			
			if (promoListView != null) {
				promoListView.ItemClick += PromoSelected;
			}
			// App.SelectedRoute must be set before this screen opens.
			PromoList = PromoManager.GetPromos(App.SelectedRoute.id).ToList();
			
			PopulateData();
		}
		
		private void PopulateData()
		{
			promosAdapter = new PromoListAdapter(this,PromoList);
			promoListView.Adapter = promosAdapter;
		}
		
		private void PromoSelected(object sender, Android.Widget.AdapterView.ItemClickEventArgs e) {
			var promo = promosAdapter[e.Position];
			Intent activity = new Intent (this, typeof(FeatureDetail));
			activity.AddFlags(ActivityFlags.ClearTop);
			activity.PutExtra("id",promo.id.ToString());
			activity.PutExtra("type","promo");
			StartActivity (activity);
			OverridePendingTransition(0, Resource.Animation.animation);
		}
		
		public override void OnBackPressed() {
	    		//do nothing
	        return;
	    }
	}
}
