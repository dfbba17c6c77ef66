/*
 * Shows Android alert dialogs with OK, OK/Cancel or Yes/No buttons. One Show reports the answer
 * through a callback, and another blocks its calling thread until a button is pressed. Two
 * shorthand overloads show a plain OK message with a no-op callback.
 */
using System;
using Android.Widget;
using Android.App;
using Android.Content;

namespace Calnonia.Droid.UI.Controls
{
	public static class MessageBox 
	{
        public static void Show(Context context, Action<bool> callback, string messageBoxText, string caption, MessageBoxButton buttonType)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder (context);
			builder.SetTitle(caption);
			builder.SetMessage(messageBoxText);
			
			// The positive button reports true and the negative button false. A buttonType outside
			// these three cases leaves the dialog without buttons, so the callback never runs.
			switch(buttonType)
			{
				case MessageBoxButton.OK:
					builder.SetPositiveButton(MessageBoxButtonText.Ok.ToString(), (sender, e) => { callback(true); });
					break;
				case MessageBoxButton.OKCancel:
					builder.SetPositiveButton(MessageBoxButtonText.Ok.ToString(), (sender, e) => { callback(true); });
					builder.SetNegativeButton(MessageBoxButtonText.Cancel.ToString(), (sender, e) => { callback(false); });
					break;
				case MessageBoxButton.YesNo:
					builder.SetPositiveButton(MessageBoxButtonText.Yes.ToString(), (sender, e) => { callback(true); });
					builder.SetNegativeButton(MessageBoxButtonText.No.ToString(), (sender, e) => { callback(false); });
					break;
			}
			
			// Returns at once; the answer arrives later through callback.
			builder.Show ();
		}
		
		/// <summary>
		/// Call from a worker thread: the dialog is shown on the UI thread and this waits for the
		/// button pressed.
		/// </summary>
		public static bool Show(Context context, string messageBoxText, string caption, MessageBoxButton buttonType)
		{
			bool bResult = false;
			// The context must be an Activity, since the next step casts it to run the dialog on
			// the UI thread.
			var answered = new System.Threading.ManualResetEventSlim();
			((Activity)context).RunOnUiThread(() => {
			AlertDialog.Builder builder = new AlertDialog.Builder (context);
			builder.SetTitle(caption);
			builder.SetMessage(messageBoxText);
			
			switch(buttonType)
			{
				case MessageBoxButton.OK:
					// Each handler stores the answer before calling Set, so the waiting thread
					// reads it once Wait returns.
					builder.SetPositiveButton(MessageBoxButtonText.Ok.ToString(), (sender, e) => { bResult = true; answered.Set(); });
					break;
				case MessageBoxButton.OKCancel:
					builder.SetPositiveButton(MessageBoxButtonText.Ok.ToString(), (sender, e) => { bResult = true; answered.Set(); });
					builder.SetNegativeButton(MessageBoxButtonText.Cancel.ToString(), (sender, e) => { bResult = false; answered.Set(); });
					break;
				case MessageBoxButton.YesNo:
					builder.SetPositiveButton(MessageBoxButtonText.Yes.ToString(), (sender, e) => { bResult = true; answered.Set(); });
					builder.SetNegativeButton(MessageBoxButtonText.No.ToString(), (sender, e) => { bResult = false; answered.Set(); }    );
					break;
			}
			
			builder.Show ();
			});
			// Only a button handler sets the event, so this thread stays blocked until a button is
			// pressed.
			answered.Wait();
			return bResult;
		}
		
		public static void Show(Context context, string messageBoxText)
		{
			// Uses an empty caption and an OK button, and ignores the answer.
			Show(context, (b) => {}, messageBoxText, string.Empty, MessageBoxButton.OK);
		}
		
		public static void Show(Context context, string messageBoxText, string caption)
		{
			Show(context, (b) => {}, messageBoxText, caption, MessageBoxButton.OK);
		}
	}
}
