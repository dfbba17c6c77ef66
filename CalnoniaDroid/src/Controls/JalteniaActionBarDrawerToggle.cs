/*
 * Extends the support drawer toggle so that, once the base class has handled a drawer opening or
 * closing, subscribers learn which drawer view it was.
 */
using System;
using Android.App;
using Android.Support.V4.App;
using Android.Support.V4.Widget;
using Android.Views;

namespace Calnonia.Droid.Controls
{
	/// <summary>
	/// Drawer toggle that raises DrawerOpened and DrawerClosed, so a screen can retitle itself.
	/// </summary>
	public class JalteniaActionBarDrawerToggle : ActionBarDrawerToggle
	{
		public event EventHandler<ActionBarDrawerEventArgs> DrawerOpened;
		public event EventHandler<ActionBarDrawerEventArgs> DrawerClosed;

		public JalteniaActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
			: base(activity, drawerLayout, drawerImageRes, openDrawerContentDescRes, closeDrawerContentDescRes)
		{
		}

		public override void OnDrawerOpened(View drawerView)
		{
			// The base handling runs before subscribers are told; with no subscriber attached, the
			// event is skipped.
			base.OnDrawerOpened(drawerView);
			if (DrawerOpened != null)
				DrawerOpened(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
		}

		public override void OnDrawerClosed(View drawerView)
		{
			base.OnDrawerClosed(drawerView);
			if (DrawerClosed != null)
				DrawerClosed(this, new ActionBarDrawerEventArgs { DrawerView = drawerView });
		}
	}
}
