// Stands in for Mono.Android's Android.Content, Android.Content.PM, Android.Preferences and
// Android.Net.Uri: contexts, intents and their flags, app files and shared preferences kept in
// the device's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Host;

namespace Android.Content
{
	public abstract partial class Context
	{
		public const string LocationService = "location";
		public const string VibratorService = "vibrator";

		public virtual Android.Content.Res.Resources Resources { get { return Os.Res; } }
		public virtual Android.Content.Res.AssetManager Assets { get; } = new Android.Content.Res.AssetManager();
		public virtual string PackageName { get { return Os.PackageName; } }
		public virtual Context ApplicationContext { get { return Os.App; } }

		public virtual void StartActivity(Intent intent) { Os.StartActivity(this, intent); }
		public void StartActivity(Type type) { StartActivity(new Intent(this, type)); }
		public virtual void StartService(Intent service) { Os.StartService(service); }
		public virtual bool StopService(Intent service) { return Os.StopService(service); }

		static string FilesDir { get { string d = Path.Combine(Android.OS.Environment.DataRoot, "files"); Directory.CreateDirectory(d); return d; } }

		public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
		{
			// As on Android 7 and later.
			if (mode == FileCreationMode.WorldReadable) throw new System.Security.SecurityException("MODE_WORLD_READABLE no longer supported");
			// Unlike Android, which throws for a name holding a path separator, this stub joins
			// any name onto the files folder.
			return new FileStream(Path.Combine(FilesDir, name), FileMode.Create);
		}

		public virtual Java.IO.File GetFileStreamPath(string name) { return new Java.IO.File(Path.Combine(FilesDir, name)); }
	}

	public class ContextWrapper : Context
	{
		/// <summary>
		/// Always the application here, unlike Android, which returns the context the wrapper
		/// wraps.
		/// </summary>
		public Context BaseContext { get { return Os.App; } }
	}

	public enum FileCreationMode { Private = 0, WorldReadable = 1 }

	[Flags]
	public enum ActivityFlags
	{
		ClearTop = 0x04000000,
		NewTask = 0x10000000,
		NoHistory = 0x40000000,
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		readonly Dictionary<string, object> extras = new Dictionary<string, object>();

		public Intent() { }
		public Intent(Context packageContext, Type type) { Component = type; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

		internal Type Component { get; private set; }
		internal string Action { get; }
		internal Android.Net.Uri Data { get; }
		public ActivityFlags Flags { get; set; }

		public Intent SetClass(Context packageContext, Type type) { Component = type; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

		public Intent PutExtra(string name, string value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
		public Intent PutExtra(string name, bool value) { extras[name] = value; return this; }

		public string GetStringExtra(string name) { return extras.TryGetValue(name, out object v) ? v as string : null; }
		public int GetIntExtra(string name, int defaultValue) { return extras.TryGetValue(name, out object v) && v is int i ? i : defaultValue; }
		public bool GetBooleanExtra(string name, bool defaultValue) { return extras.TryGetValue(name, out object v) && v is bool b ? b : defaultValue; }

		public override string ToString()
		{
			return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "") + (Component != null ? "cmp=" + Component.Name + " " : "") + "}";
		}
	}

	public class ActivityNotFoundException : Exception
	{
		public ActivityNotFoundException(string message) : base(message) { }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public interface ISharedPreferences
	{
		long GetLong(string key, long defValue);
		ISharedPreferencesEditor Edit();
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutLong(string key, long value);
		bool Commit();
	}

	/// <summary>Preferences file in the data folder, in Android's xml form.</summary>
	class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
	{
		readonly string file;
		readonly Dictionary<string, long> longs = new Dictionary<string, long>();
		Dictionary<string, long> pending;

		public SharedPreferences(string file)
		{
			this.file = file;
			if (File.Exists(file))
				foreach (var e in XElement.Load(file).Elements("long"))
					longs[(string)e.Attribute("name")] = (long)e.Attribute("value");
		}

		public long GetLong(string key, long defValue) { lock (longs) return longs.TryGetValue(key, out long v) ? v : defValue; }
		/// <summary>
		/// Android gives a new editor on each call; here the object is its own editor, and each
		/// call drops any puts not yet committed.
		/// </summary>
		public ISharedPreferencesEditor Edit() { pending = new Dictionary<string, long>(); return this; }
		public ISharedPreferencesEditor PutLong(string key, long value) { pending[key] = value; return this; }

		public bool Commit()
		{
			lock (longs)
			{
				foreach (var p in pending) longs[p.Key] = p.Value;
				Directory.CreateDirectory(Path.GetDirectoryName(file));
				new XElement("map", longs.Select(p => new XElement("long", new XAttribute("name", p.Key), new XAttribute("value", p.Value)))).Save(file);
			}
			// Always true: a failed write throws here, while Android's commit returns false.
			return true;
		}
	}
}

namespace Android.Preferences
{
	public static class PreferenceManager
	{
		public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
		{
			// Android caches one object per file; here each call loads a new one, so an older
			// instance misses later commits made through another.
			return new Android.Content.SharedPreferences(Path.Combine(Android.OS.Environment.DataRoot, "shared_prefs", context.PackageName + "_preferences.xml"));
		}
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Portrait = 1 }

	public enum LaunchMode { Multiple = 0, SingleTask = 2 }
}

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string text;
		Uri(string text) { this.text = text; }

		public static Uri Parse(string uriString) { return new Uri(uriString); }

		public string Scheme
		{
			get
			{
				int i = text.IndexOf(':');
				return i > 0 && text.Take(i).All(c => char.IsLetterOrDigit(c) || c == '+' || c == '-' || c == '.') ? text.Substring(0, i) : null;
			}
		}

		/// <summary>Percent-encodes all but letters, digits and _-!.~'()*.</summary>
		public static string Encode(string s)
		{
			return System.Uri.EscapeDataString(s).Replace("%21", "!").Replace("%27", "'").Replace("%28", "(").Replace("%29", ")").Replace("%2A", "*");
		}

		public override string ToString() { return text; }
	}
}
