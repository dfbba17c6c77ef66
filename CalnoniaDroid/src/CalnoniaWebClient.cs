/*
 * Keeps file: links inside the WebView, hands every other link to whatever activity views it, and
 * raises PageLoaded after each page finishes.
 */
using Android.Content;
using Android.Webkit;

namespace Calnonia.Droid
{
	class CalnoniaWebClient : WebViewClient
	{
		public delegate void PageLoadedEventHandler();
		public event PageLoadedEventHandler PageLoaded;
		
		public CalnoniaWebClient()
		{
		}

		public override bool ShouldOverrideUrlLoading (WebView view, string url) 
		{
			Android.Net.Uri uri = Android.Net.Uri.Parse(url);
			string scheme = uri.Scheme;
			// A link with no scheme gives a null Scheme and takes the intent path.
			if(scheme != null && scheme.Equals("file", System.StringComparison.OrdinalIgnoreCase))
			{
				view.LoadUrl(url);
				return true;
			}

			try
			{
				Intent intent = new Intent(Intent.ActionView, uri);
				intent.AddFlags(ActivityFlags.NewTask);
				view.Context.StartActivity(intent);
			}
			catch(ActivityNotFoundException)
			{
			}
			// Returns true in every case, so the WebView never follows a link itself; with no
			// matching app the link is dropped.
			return true;
		}
		
		public override void OnPageFinished (WebView view, string url)
		{
			base.OnPageFinished (view, url);

			if(PageLoaded != null)
				PageLoaded();
		}
	}		
}
