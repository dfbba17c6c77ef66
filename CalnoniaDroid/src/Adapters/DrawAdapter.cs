/*
 * Builds the rows of a navigation drawer list from an array of titles. Each title becomes one row
 * in the same order, and GetView shows the title text and picks an icon by matching the lowercased
 * title against a fixed set of names. Rows are reached only by position, since GetItem returns no
 * object and the item id is the position itself.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Locations;
using Android.OS;
using Android.Views;
using Android.Widget;
using Calnonia.BL.Managers;
using Android.Runtime;

namespace Calnonia.Droid.Adapters
{
	public class DrawAdapter : BaseAdapter
	{

		/// <summary>
		/// Row data: the constructor sets only title, and GetView reads only title.
		/// </summary>
		class DrawItem
		{
			public string title{ get; set; }

			public string icon{ get; set; }
		}

		List<DrawItem> _drawItems;
		protected Activity context;
		private static Dictionary <String, int> cz;

		/// <summary>
		/// Copies each title into a new row in array order, so row n shows drawitems[n]; a null
		/// array throws at Length.
		/// </summary>
		public DrawAdapter (Activity context, string[] drawitems) 
		{
			this.context = context;
			_drawItems = new List<DrawItem> ();

			for (int n = 0; n < drawitems.Length; n++) {
				var item = new DrawItem ();
				item.title = drawitems [n];
				_drawItems.Add (item);
			}
		}

		public override int Count {
			get {
				return _drawItems.Count;
			}
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return null;
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			var item = _drawItems [position];

			// Reuses convertView when the list recycles a row.
			var view = (convertView != null) ? convertView : context.LayoutInflater.Inflate(Resource.Layout.Draw_Item, parent, false);

			TextView drawTextview=	view.FindViewById<TextView>(Resource.Id.drawText);
			ImageView drawImageView= view.FindViewById<ImageView> (Resource.Id.drawImage);	

			drawTextview.Text = item.title;
			 
			// Lowercasing makes the match case-insensitive, so "Settings" becomes "settings" and
			// gets the gears icon. Any title not listed, including one with a stray trailing
			// space, falls to default and shows the same icon as "home". A null title throws here.
			switch (item.title.ToLower ()) {
				case "home":
				case "hafan":
					drawImageView.SetImageResource(Resource.Drawable.map_highlight);
					break;
				case "chapters":
				case "penodau":
					drawImageView.SetImageResource(Resource.Drawable.location_highlight);
					break;
				case "features":
				case "nodweddion":
					drawImageView.SetImageResource(Resource.Drawable.heart_highlight);
					break;
				case "promos":
					drawImageView.SetImageResource(Resource.Drawable.pictures_highlight);
					break;

				case "map":
					drawImageView.SetImageResource(Resource.Drawable.drop_highlight);
					break;
				case "report obstacle":
				case "adroddiad rhwystr":
					drawImageView.SetImageResource(Resource.Drawable.warning_highlight);
					break;

				case "favourites":
				case "ffefrynnau":
					drawImageView.SetImageResource(Resource.Drawable.home_highlight);
					break;

				case "search":
				case "chwilio":
					drawImageView.SetImageResource(Resource.Drawable.search_highlight);
					break;
				case "settings":
				case "gosodiadau":
					drawImageView.SetImageResource(Resource.Drawable.gears_highlight);
					break;
				default:
				drawImageView.SetImageResource (Resource.Drawable.map_highlight);
					break;

			}

			return view;
		}
	}
}
