// Stands in for Mono.Android's Android.Webkit: a WebView that loads bundled pages only when they
// exist, tells its client when a page has finished (not for javascript: loads), keeps the script
// calls made into the page and lets the device call the page's JavaScript interface.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Android.Content;
using Android.Host;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class JavascriptInterfaceAttribute : Attribute { }

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }
		public bool UseWideViewPort { get; set; }
		public bool LoadWithOverviewMode { get; set; }
	}

	public class WebViewClient : Java.Lang.Object
	{
		public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
		public virtual void OnPageFinished(WebView view, string url) { }
	}

	public class WebChromeClient : Java.Lang.Object { }

	public class WebView : ViewGroup
	{
		const string AssetPrefix = "file:///android_asset/";
		WebViewClient client;
		internal readonly Dictionary<string, Java.Lang.Object> Interfaces = new Dictionary<string, Java.Lang.Object>();
		internal readonly List<string> Scripts = new List<string>();
		internal string Page;
		internal bool Loaded;

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public WebSettings Settings { get; } = new WebSettings();
		public bool VerticalScrollBarEnabled { get; set; }
		public bool HorizontalScrollBarEnabled { get; set; }

		public void SetWebViewClient(WebViewClient client) { this.client = client; }
		/// <summary>
		/// The chrome client is ignored here, and so are the initial scale and ClearView below.
		/// </summary>
		public void SetWebChromeClient(WebChromeClient client) { }
		public void SetInitialScale(int scaleInPercent) { }
		public void ClearView() { }
		public bool RequestFocusFromTouch() { return true; }
		public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { Interfaces[interfaceName] = obj; }

		public void LoadUrl(string url)
		{
			if (url.StartsWith("javascript:"))
			{
				// Scripts are only recorded, never run, and they are dropped while no page is
				// loaded, while Android runs them in the current page.
				lock (Scripts) if (Loaded) Scripts.Add(url.Substring(11));
				return;
			}
			string file = url.StartsWith(AssetPrefix) ? Path.Combine(Os.AppDir, "Assets", Uri.UnescapeDataString(url.Substring(AssetPrefix.Length)))
				: url.StartsWith("file://") ? Uri.UnescapeDataString(url.Substring(7)) : null;
			// A missing local file gets no OnPageFinished call here, while Android still loads its
			// error page and calls it.
			Open(url, file == null || File.Exists(file));
		}

		public void LoadData(string data, string mimeType, string encoding) { Open("data:" + Text(data), true); }

		public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { LoadData(data, mimeType, encoding); }

		void Open(string url, bool found)
		{
			string page = found ? url : url + " (not found)";
			lock (Scripts) { Scripts.Clear(); Page = page; Loaded = found; }
			if (found) Os.Post(() => { if (client != null && Page == page) client.OnPageFinished(this, url); });
		}

		static string Text(string html) { return Regex.Replace(Regex.Replace(html, "<br/?>", " / "), "<[^>]*>", "").Replace("&#160;", " ").Trim(); }

		internal override string Describe()
		{
			lock (Scripts) return "page=" + Page;
		}

		/// <summary>The page calling name.method(args) on a registered interface, as script does.</summary>
		internal bool CallInterface(string method, string[] args)
		{
			if (!Loaded) return false;
			foreach (var obj in Interfaces.Values)
			{
				var m = obj.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x =>
					x.GetCustomAttribute<JavascriptInterfaceAttribute>() != null &&
					(x.GetCustomAttributes().OfType<Java.Interop.ExportAttribute>().FirstOrDefault()?.Name ?? x.Name) == method);
				if (m == null) continue;
				var ps = m.GetParameters();
				var values = ps.Select((p, i) =>
				{
					string a = i < args.Length ? args[i] : "";
					return p.ParameterType == typeof(Java.Lang.String) ? (object)new Java.Lang.String(a) : a;
				}).ToArray();
				m.Invoke(obj, values);
				return true;
			}
			return false;
		}
	}
}
