/*
 * Bridges page script to C#. FeatureDetail registers it under the name MTApp, and a script call to
 * fireEvent raises OnEventReceived with the event name and id as .NET strings.
 */
using Android.Content;
using Android.Webkit;
using Java.Lang;
using Java.Interop;
using System;
using Calnonia.BL.Managers;

namespace Calnonia.Droid
{
	class JStoCS : global::Java.Lang.Object, IRunnable
	{
		private Context context;
		public delegate void JSEventHandler(object sender, JSEventReceivedArgs e);
		
		public event JSEventHandler OnEventReceived;
		public JStoCS(Context context) : base()
		{
			this.context= context;
		}
		
		[Export("fireEvent")]
		[JavascriptInterface]
		public void fireEvent(Java.Lang.String eventName, Java.Lang.String id)
		{
			if(this.OnEventReceived != null)
			{
				// Both arguments are converted with ToString, so a null from script throws here.
				JSEventReceivedArgs args = new JSEventReceivedArgs(eventName.ToString(), id.ToString());
				// The sender is always null; with no subscriber the call is dropped.
				OnEventReceived(null, args);
			}
		}
		
		public void Run ()
		{}
	}
}
