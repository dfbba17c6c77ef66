using System;
using System.IO;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Calnonia.BL;
using System.Text.RegularExpressions;

namespace Calnonia.Droid.Adapters
{
	/// <summary>
	/// Adapter for the route's points of interest; each row shows the second-language name, a
	/// shortened description and a 100x100 icon.
	/// </summary>
	public class FeatureListAdapter : BaseAdapter<FeatureProperties>
	{
		protected Activity context;
		protected IList<FeatureProperties> features = new List<FeatureProperties>();

		public FeatureListAdapter(Activity context, IList<FeatureProperties> features) : base()
		{
			this.context = context;
			this.features = features;
		}

		public override FeatureProperties this[int position]
		{
			get { return features[position]; }
		}
		
		/// <summary>
		/// The row position doubles as the item id, so ids are only stable while the list is
		/// unchanged.
		/// </summary>
		public override long GetItemId(int position)
		{
			return position;
		}
		
		public override int Count
		{
			get
			{
				return features.Count;
			}
		}
		
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			FeatureProperties item = features[position];
			// Reuses the recycled row when Android supplies one; the ListItem layout must have a
			// LinearLayout root or the cast yields null.
			LinearLayout view = (convertView ?? context.LayoutInflater.Inflate(Resource.Layout.ListItem, parent, false)) as LinearLayout;
			TextView name = view.FindViewById<TextView>(Resource.Id.tvName);
			ImageView icon = view.FindViewById<ImageView>(Resource.Id.ivIcon);
			TextView description = view.FindViewById <TextView>(Resource.Id.tvDesc);
			
			//name
			name.SetText(item.feature_name_secondlang(App.SecondLanguageCode), TextView.BufferType.Normal);
			
			//description
			string plainDescription = item.feature_desc_secondlang(App.SecondLanguageCode);
			// Each tag becomes a space rather than nothing so words on either side of a tag stay
			// apart. Tags are stripped before the cut to 100 characters, so none is split.
			plainDescription = Regex.Replace(plainDescription, "<.*?>", " ");
			if(plainDescription.Length > 100)
				plainDescription = plainDescription.Substring(0, 100) + "...";
			description.SetText(plainDescription, TextView.BufferType.Normal);
			
			try 
			{
				// Icons are read from the selected route's resource folder, so a route must
				// already be selected when the list is shown.
				string iconFile = Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder, item.feature_icon);
				Bitmap bitmap = BitmapFactory.DecodeFile(iconFile);
				// A missing or unreadable file makes DecodeFile return null, which
				// CreateScaledBitmap rejects; the catch logs this and clears the row's icon.
				bitmap = Bitmap.CreateScaledBitmap(bitmap, 100, 100, true);
				icon.SetImageBitmap(bitmap);
			}
			catch(Exception ex)
			{
				App.Write("Cannot Load bitmap" + ex.Message);
				icon.SetImageBitmap(null);
			};
			// Disposes only the managed wrappers found by FindViewById; the row view itself is
			// returned and stays in use.
			description.Dispose();
			icon.Dispose ();
			name.Dispose ();
			return view;
		}
	}
}
