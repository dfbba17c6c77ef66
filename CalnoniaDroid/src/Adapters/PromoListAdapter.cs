/*
 * Supplies the rows of a promotion list. Each row shows the promo's name, its description with
 * tags stripped and cut to 100 characters, and an icon loaded from the selected route's resource
 * folder and scaled to 100 by 100 pixels. The adapter keeps the list it was given, and a position
 * indexes straight into it for the row, the item and the id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Widget;
using Android.Views;
using Calnonia.BL;
using Android.Graphics;
using System.Text.RegularExpressions;

namespace Calnonia.Droid.Adapters
{
	public class PromoListAdapter : BaseAdapter<PromoProperties>
	{
		protected Activity context;
		protected IList<PromoProperties> promos = new List<PromoProperties>();

		public PromoListAdapter(Activity context, IList<PromoProperties> promos) : base()
		{
			this.context = context;
			// The caller's list replaces the empty default, so later changes to that list show
			// through Count and the indexer.
			this.promos = promos;
		}

		public override PromoProperties this[int position]
		{
			get { return promos[position]; }
		}
		
		public override long GetItemId(int position)
		{
			// Ids are list positions, so the same id names a different promo once the list changes
			// order.
			return position;
		}
		
		public override int Count
		{
			get
			{
				return promos.Count;
			}
		}
		
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			PromoProperties item = promos[position];
			// A recycled row is reused as it is; a new ListItem row is inflated only when
			// convertView is null.
			LinearLayout view = (convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ListItem, parent, false)) as LinearLayout;
			TextView name = view.FindViewById<TextView>(Resource.Id.tvName);
			ImageView icon = view.FindViewById<ImageView>(Resource.Id.ivIcon);
			TextView description = view.FindViewById <TextView>(Resource.Id.tvDesc);
			
			//name
			name.SetText(item.name, TextView.BufferType.Normal);
			
			//description
			string plainDescription = item.commercial_feature_desc;
			// Tags are replaced by a space to keep neighbouring words separate, before the cut
			// to 100 characters, so none is split.
			plainDescription = Regex.Replace(plainDescription, "<.*?>", " ");
			// Example: a 150-character description becomes its first 100 characters plus "...",
			// 103 in all; 100 characters or fewer are left whole.
			if(plainDescription.Length > 100)
				plainDescription = plainDescription.Substring(0, 100) + "...";
			description.SetText(plainDescription, TextView.BufferType.Normal);
			
			try 
			{
				// Icons come from the selected route's resource folder; a failed load is caught,
				// logged and leaves the row without an icon.
				string iconFile = Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder, item.feature_icon);
				Bitmap bitmap = BitmapFactory.DecodeFile(iconFile);
				bitmap = Bitmap.CreateScaledBitmap(bitmap, 100, 100, true);
				icon.SetImageBitmap(bitmap);
			}
			catch(Exception ex)
			{
				App.Write("Cannot Load bitmap" + ex.Message);
				icon.SetImageBitmap(null);
			};
			
			// Only the managed wrappers are disposed; the views stay in the row, which is returned
			// for reuse.
			description.Dispose();
			icon.Dispose ();
			name.Dispose ();
			return view;
		}
	}
}
