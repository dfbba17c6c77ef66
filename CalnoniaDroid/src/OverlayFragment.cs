/*
 * Shows a map overlay panel as a fragment: an HTML card with an image column and a body column, a
 * close button, and an info area that opens details for the item. Image and BodyCode are read only
 * when the view is created, while OverlayType and FeatureId are read when the info area is
 * clicked. Closing hides the fragment, clears IsActive and stops audio.
 */
using Android.OS;
using Android.App;
using Android.Views;
using Calnonia.BL.Managers;
using Android.Widget;
using Calnonia.Droid.UI.Controls;
using Calnonia.Droid.UI.Screens;
using Android.Content;
using Calnonia.BL;

namespace Calnonia.Droid
{
	public class OverlayFragment : Fragment
	{
		private Android.Views.View _view;
		public ItemTypes OverlayType {get; set;}
			
		public object OverlayItem {get; set;}
		
		public string Image{get;set;}
		
		public string BodyCode{get;set;}
		
		public string FeatureId { get; set; }
		
		/// <summary>
		/// A per-fragment flag, unlike the static flag on CalnoniaOverlay.
		/// </summary>
		public bool IsActive;
		
		public string Text { get; set; }
		
		public bool AllowClose
		{
			get
			{
				// Before OnCreateView has run there is no button, so the getter reports true and
				// the setter does nothing.
				if(this._view != null)
				{
					Android.Widget.ImageButton icon = this._view.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnClose);
					return icon.Enabled;
				}
				return true;
			}
			
			set
			{
				if(this._view != null)
				{
					Android.Widget.ImageButton icon = this._view.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnClose);
					icon.Enabled = value;
					// A disabled button is also made invisible, but it keeps its space in the
					// layout.
					icon.Visibility= value? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
				}
			}
		}
		
		public void setActive(bool blnActive)
		{
			IsActive = blnActive;
		}
		
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);	
		}
		
		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			this._view = inflater.Inflate(Resource.Layout.MapOverlay, container, false);
			
			Android.Util.DisplayMetrics dimensions = this.Resources.DisplayMetrics;
			// Puts the panel's top 100 pixels above the bottom of the screen and 5 pixels from the
			// left.
			this._view.Top = dimensions.HeightPixels - 100;
			this._view.Left = 5;
			
			Android.Webkit.WebView content = this._view.FindViewById<Android.Webkit.WebView>(Resource.Id.tvOverlayDesc);
			Android.Widget.ImageButton image = this._view.FindViewById <Android.Widget.ImageButton> (Resource.Id.btnOverlayImage);
			
			Android.Widget.ImageButton icon = this._view.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnClose);
			RelativeLayout infoButton = this._view.FindViewById<RelativeLayout>(Resource.Id.map_overlay_buttom_outer);
			infoButton.Click +=   (sender, e) => {
				Intent detailIntent = new Intent(base.Activity, typeof(FeatureDetail));
				   detailIntent.AddFlags (ActivityFlags.ClearTop);
				   // Switches on the enum's name. The type sent for each case matches a branch in
				   // FeatureDetail: Feature goes to mapfeature, Chapter to mapchapter, Waypoint to
				   // waypoint and Promotion to mappromo. Route opens HomeScreen instead, and any
				   // other value starts nothing.
				   switch(OverlayType.ToString()){
				   case "Feature":
					   detailIntent.PutExtra("id", this.FeatureId);
					   detailIntent.PutExtra("type", "mapfeature");
					   detailIntent.AddFlags (ActivityFlags.ClearTop);
					   // Unlike the other detail cases, no transition animation is set here.
					   StartActivity(detailIntent);
					   break;
				   case "Chapter":
					   detailIntent.PutExtra("id", this.FeatureId);
					   detailIntent.PutExtra("type", "mapchapter");
					   detailIntent.AddFlags (ActivityFlags.ClearTop);
					   StartActivity(detailIntent);
					   this.Activity.OverridePendingTransition(0, Resource.Animation.slideout_left);
					   break;
				   case "Waypoint":
					   detailIntent.PutExtra("id", this.FeatureId);
					   detailIntent.PutExtra("type", "waypoint");
					   detailIntent.AddFlags (ActivityFlags.ClearTop);
					   StartActivity(detailIntent);
					   this.Activity.OverridePendingTransition(0, Resource.Animation.slideout_left);
					   break;
				   case "Promotion":
					   detailIntent.PutExtra("id", this.FeatureId);
					   detailIntent.PutExtra("type", "mappromo");
					   detailIntent.AddFlags (ActivityFlags.ClearTop);
					   StartActivity(detailIntent);
					   this.Activity.OverridePendingTransition(0, Resource.Animation.slideout_left);
					   break;
                              case "Route":
				        // The route id goes in selectedRouteId for HomeScreen, and NewTask is
				        // added on top of ClearTop.
				        Intent intent = new Intent(this.Activity, typeof(HomeScreen));   
				        intent.AddFlags (ActivityFlags.ClearTop);
					   intent.AddFlags(ActivityFlags.NewTask);
				        intent.PutExtra ("selectedRouteId", FeatureId);
				        StartActivity (intent);
				        this.Activity.OverridePendingTransition (0, Resource.Animation.slideout_left);
				   break;
			   }
			};
			icon.Click +=  (sender, e) => {
				// Hiding keeps the fragment in the manager, so it can be shown again with its view
				// intact.
				FragmentTransaction ft = FragmentManager.BeginTransaction();
				setActive(false);
				ft.Hide(this);
				ft.Commit();
				CalnoniaApp.stopAudio();
			};
			// Image is inserted as a CSS background URL in the left 35% column, and BodyCode goes
			// unescaped into the right 63% column, so BodyCode may carry its own markup.
			string codes = "<div id=\"wrap\"><div style=\"float:left;width:35%;height:100%;background: #c0c0c0 url('" + this.Image + "');background-size:auto 110%; background-position:center center; background-repeat:no-repeat\"><p>&#160;</p></div><div style=\"float:right; width:63%;font-size:9pt;\">" + this.BodyCode + "</div></div>";
			// Relative URLs in Image and BodyCode resolve against the base URL given here.
			content.LoadDataWithBaseURL("fake://seeJavaDocForExplanation/", codes, "text/html", "UTF-8", string.Empty );
			content.VerticalScrollBarEnabled = false; 
			content.HorizontalScrollBarEnabled = false; 
			
			return this._view;
		}
	}
}
