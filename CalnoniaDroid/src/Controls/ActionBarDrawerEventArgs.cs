/*
 * Event data for a drawer: its view, slide offset and new state, all set through properties after
 * the empty constructor.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Calnonia.Droid.Controls
{
	public class ActionBarDrawerEventArgs : EventArgs
	{
		public ActionBarDrawerEventArgs ()
		{
		}

		public View DrawerView { get; set; }

		public float SlideOffset { get; set; }

		public int NewState { get; set; }
	}
}
