/*
 * Presents a map overlay as its own activity, with an HTML body and a close button. A static
 * IsActive flag, shared across instances, is true while any instance is resumed and false after a
 * pause or destroy. Pressing close only raises OnClose; the activity does not close itself.
 */
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Graphics.Drawables;
using System;
using Android.Runtime;
using Android.Content.PM;
using Calnonia.Droid.UI.Controls;
using Calnonia.BL.Managers;
using Calnonia.BL;

namespace Calnonia.Droid.UI.Screens
{
	[Activity (Label = "Calnonia.Overlay")]			
	public class CalnoniaOverlay : BaseScreen
	{
		/// <summary>
		/// Both events start with an empty handler, so raising them never meets null.
		/// </summary>
		public event EventHandler OnClose = delegate {};
		public event EventHandler OnInfoClicked = delegate {};
		public CalnoniaOverlay ()
		{}
		
		public static bool	IsActive {get;set;}

		public ItemTypes OverlayType {get; set;}
		
		public object OverlayItem {get; set;}
		
		
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.MapOverlay);
			Android.Widget.ImageButton icon = this.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnClose);
			
			icon.Click+= new EventHandler(closeClick);
		}
		
		public string BodyCode{get;set;}
		
		public string Text
		{
			set
			{	
				// Works only after OnCreate has set the content view, because the WebView is
				// looked up on each set.
				Android.Webkit.WebView content = this.FindViewById<Android.Webkit.WebView>(Resource.Id.tvOverlayDesc);
				if(!string.IsNullOrEmpty(BodyCode))
				{
					// BodyCode is a format string with {0} as the slot: "<b>{0}</b>" with the
					// value "Hi" loads "<b>Hi</b>". Braces meant literally in BodyCode must be
					// doubled.
					content.LoadData(string.Format(this.BodyCode, value), "text/html", null);
				}
				else
					content.LoadData(value, "text/html", null);
			}
		}
		
		public bool AllowClose
		{
			get
			{
				Android.Widget.ImageButton icon = this.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnClose);
				return icon.Enabled;
			}
			
			set
			{
				Android.Widget.ImageButton icon = this.FindViewById<Android.Widget.ImageButton>(Resource.Id.btnClose);
				icon.Enabled = value;
				icon.Visibility= value? Android.Views.ViewStates.Visible : Android.Views.ViewStates.Invisible;
			}
		}
		
		protected override void OnResume ()
		{
			base.OnResume ();
			
			// Set again on every resume, so a flag cleared by setActive(false) comes back here.
			IsActive = true;
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
			IsActive = false;
		}
		
		protected override void OnPause ()
		{
			base.OnPause ();
			IsActive = false;
		}
		
		public void setActive(bool blnActive)
		{
			IsActive = blnActive;
		}
		
		void closeClick (object sender, System.EventArgs e)
		{
			if(this.OnClose != null)
				this.OnClose(this, new EventArgs());
		}
		
		/// <summary>
		/// The event is raised with an InfoRequestedEventArgs carrying the overlay type and item.
		/// </summary>
		void overlayClick (object sender, EventArgs e)
		{
			if(this.OnInfoClicked != null)
			{
				InfoRequestedEventArgs args = new InfoRequestedEventArgs(this.OverlayType, this.OverlayItem);
				this.OnInfoClicked(this, args);
			}
		}
	}
}
