// Stands in for Mono.Android's Android.OS, Android.Graphics, Android.Locations and Android.Media
// members the app calls: system services, vibration, bitmaps decoded from real image headers,
// location updates fed by the device's GPS fixes (a new listener gets the current position),
// the network switch and media playback shown on the screen log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.Host;

namespace Android.Host
{
	public static partial class Os
	{
		internal static Java.Lang.Object SystemService(string name)
		{
			switch (name)
			{
				case Context.LocationService: return new Android.Locations.LocationManager();
				case Context.VibratorService: return new Android.OS.Vibrator();
				case "window": return new Android.Views.WindowManager();
				default: return null;
			}
		}

		static System.Net.IWebProxy proxy, webProxy;

		/// <summary>The device's network: off, the app's checks see no network and HTTP fails.</summary>
		public static void Network(bool on)
		{
			if (on == Android.Net.ConnectivityManager.NetworkOn) return;
			Android.Net.ConnectivityManager.NetworkOn = on;
#pragma warning disable SYSLIB0014
			if (!on)
			{
				proxy = System.Net.Http.HttpClient.DefaultProxy;
				webProxy = System.Net.WebRequest.DefaultWebProxy;
				var dead = new System.Net.WebProxy("http://127.0.0.1:9");
				System.Net.Http.HttpClient.DefaultProxy = dead;
				System.Net.WebRequest.DefaultWebProxy = dead;
			}
			else
			{
				System.Net.Http.HttpClient.DefaultProxy = proxy;
				System.Net.WebRequest.DefaultWebProxy = webProxy;
			}
#pragma warning restore SYSLIB0014
		}
	}
}

namespace Android.OS
{
	public class Bundle : Java.Lang.Object { }

	public interface IBinder { }

	public static class Build
	{
		/// <summary>
		/// A fixed model name, where Android reports the device's own.
		/// </summary>
		public static readonly string Model = "Calnonia Device";

		public static class VERSION
		{
			public static readonly string Codename = "REL";
		}
	}

	[Flags]
	public enum WakeLockFlags { Partial = 1 }

	public class Vibrator : Java.Lang.Object
	{
		public void Vibrate(long milliseconds) { Os.Event("vibrate: " + milliseconds + " ms"); }
	}
}

namespace Android.Graphics
{
	public struct Color
	{
		Color(int argb) { Argb = argb; }
		internal int Argb { get; }

		public static Color ParseColor(string colorString)
		{
			string s = colorString ?? "";
			// Only #RRGGBB and #AARRGGBB are read; colour names such as red, which Android
			// accepts, throw here.
			if (s.StartsWith("#") && (s.Length == 7 || s.Length == 9))
			{
				uint v = Convert.ToUInt32(s.Substring(1), 16);
				return new Color((int)(s.Length == 7 ? v | 0xff000000 : v));
			}
			throw new ArgumentException("Unknown color");
		}
	}

	public class Point : Java.Lang.Object
	{
		public int X;
		public int Y;
	}

	public class Bitmap : Java.Lang.Object
	{
		internal Bitmap(int width, int height, string source) { Width = width; Height = height; Source = source; }

		internal int Width { get; }
		internal int Height { get; }
		internal string Source { get; }

		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
		{
			if (src == null) throw new NullReferenceException("Attempt to invoke virtual method on a null Bitmap");
			// Sizes of zero or below, which Android rejects, still give a bitmap here.
			return new Bitmap(dstWidth, dstHeight, src.Source);
		}

		public override string ToString() { return (Source != null ? Source + " " : "") + Width + "x" + Height; }
	}

	/// <summary>Reads the width and height from PNG, GIF and JPEG headers; anything else gives null.</summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFile(string pathName) { return DecodeFile(pathName, null); }

		public static Bitmap DecodeFile(string pathName, Options opts)
		{
			if (pathName == null || !File.Exists(pathName)) return null;
			return Decode(File.ReadAllBytes(pathName), opts, Path.GetFileName(pathName));
		}

		public static Bitmap DecodeStream(Stream stream)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Decode(ms.ToArray(), null, null);
		}

		static Bitmap Decode(byte[] b, Options opts, string source)
		{
			int w = 0, h = 0;
			if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
			{
				w = Be(b, 16, 4); h = Be(b, 20, 4);
			}
			else if (b.Length >= 10 && b[0] == 'G' && b[1] == 'I' && b[2] == 'F')
			{
				w = b[6] | b[7] << 8; h = b[8] | b[9] << 8;
			}
			else if (b.Length > 4 && b[0] == 0xff && b[1] == 0xd8)
			{
				for (int i = 2; i + 9 < b.Length;)
				{
					if (b[i] != 0xff) return null;
					int m = b[i + 1];
					if (m >= 0xc0 && m <= 0xcf && m != 0xc4 && m != 0xc8 && m != 0xcc) { h = Be(b, i + 5, 2); w = Be(b, i + 7, 2); break; }
					i += 2 + Be(b, i + 2, 2);
				}
			}
			// On a failed decode Android sets OutWidth to -1; here the options are left untouched.
			if (w <= 0 || h <= 0) return null;
			if (opts != null)
			{
				// Any sample size is used as it is, rounding up: 100 pixels at 3 give (100+2)/3 =
				// 34, while Android rounds the sample size down to a power of two and gives 50.
				int s = Math.Max(1, opts.InSampleSize);
				opts.OutWidth = (w + s - 1) / s;
				opts.OutHeight = (h + s - 1) / s;
				if (opts.InJustDecodeBounds) return null;
				return new Bitmap(opts.OutWidth, opts.OutHeight, source);
			}
			return new Bitmap(w, h, source);
		}

		static int Be(byte[] b, int at, int n)
		{
			int v = 0;
			for (int i = 0; i < n; i++) v = v << 8 | b[at + i];
			return v;
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object { }

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Android.Graphics.Color color) { }
	}
}

namespace Android.Locations
{
	public enum Accuracy { Fine = 1 }

	public enum Power { NoRequirement = 0 }

	public enum Availability { }

	public class Criteria : Java.Lang.Object
	{
		public Accuracy Accuracy { get; set; }
		public Power PowerRequirement { get; set; }
	}

	public class Location : Java.Lang.Object
	{
		public Location(string provider) { }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public double Altitude { get; set; }
		public long Time { get; set; }
	}

	public interface ILocationListener
	{
		void OnLocationChanged(Location location);
		void OnProviderDisabled(string provider);
		void OnProviderEnabled(string provider);
		void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
	}

	/// <summary>One provider, "gps", fed by the device's fixes.</summary>
	public class LocationManager : Java.Lang.Object
	{
		public string GetBestProvider(Criteria criteria, bool enabledOnly) { return "gps"; }

		public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
		{
			if (provider != "gps") throw new ArgumentException("invalid provider: " + provider);
			lock (Os.LocationListeners)
			{
				if (Os.LocationListeners.Contains(listener)) return;
				Os.LocationListeners.Add(listener);
			}
			var fix = Os.LastFix;
			// Unlike Android, a new listener is handed the last fix at once; minTime and
			// minDistance are ignored, so every fix reaches every listener.
			if (fix != null) Os.Post(() => { if (Os.LocationListeners.Contains(listener)) listener.OnLocationChanged(fix); });
		}

		public void RemoveUpdates(ILocationListener listener)
		{
			lock (Os.LocationListeners) Os.LocationListeners.Remove(listener);
		}
	}
}

namespace Android.Media
{
	/// <summary>Playback is shown on the screen log; a clip plays until stopped or reset.</summary>
	public class MediaPlayer : Java.Lang.Object
	{
		string source;
		bool prepared;

		public bool IsPlaying { get; private set; }

		public void SetDataSource(Java.IO.FileDescriptor fd) { source = fd.Path; }
		/// <summary>
		/// Offset and length are ignored, and the whole file becomes the source.
		/// </summary>
		public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) { source = fd.Path; }
		public void SetWakeMode(Context context, Android.OS.WakeLockFlags mode) { }

		public void Prepare()
		{
			if (source == null || !File.Exists(source)) throw new IOException("Prepare failed.: status=0x1");
			prepared = true;
		}

		public void Start()
		{
			if (!prepared || IsPlaying) return;
			IsPlaying = true;
			Os.Event("audio started: " + Os.Short(source));
		}

		public void Stop()
		{
			if (IsPlaying) Os.Event("audio stopped: " + Os.Short(source));
			IsPlaying = false;
			prepared = false;
		}

		public void Reset()
		{
			Stop();
			source = null;
		}

		public void Release() { Reset(); }
	}
}
