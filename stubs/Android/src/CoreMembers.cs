// Stand-in for the parts of Mono.Android that the core library calls: external storage, the
// context's system services, connectivity, the system configuration's locale, Java's Locale and
// the resource id manager. The device program and the tests set the data folder.
using System;
using System.IO;

namespace Android.OS
{
	public static class Environment
	{
		// The device's data folder; external storage lives below it.
		public static string DataRoot { get; set; } = Path.Combine(Path.GetTempPath(), "calnonia-device");

		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				string path = Path.Combine(DataRoot, "sdcard");
				Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }
		public string AbsolutePath { get; private set; }
		public string Path { get { return AbsolutePath; } }
		public override string ToString() { return AbsolutePath; }
	}
}

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public virtual void Dispose() { }
	}
}

namespace Java.Util
{
	public class Locale : Java.Lang.Object
	{
		public Locale(string language) : this(language, "") { }
		public Locale(string language, string country) { Language = language; Country = country ?? ""; }
		public string Language { get; private set; }
		public string Country { get; private set; }
		public static Locale Default { get; set; } = new Locale("en", "GB");
		public override string ToString() { return Country.Length > 0 ? Language + "_" + Country : Language; }
		public override bool Equals(object obj) { return obj is Locale l && l.Language == Language && l.Country == Country; }
		public override int GetHashCode() { return ToString().GetHashCode(); }
	}
}

namespace Android.Content.Res
{
	public class Configuration : Java.Lang.Object
	{
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
	}

	public partial class Resources : Java.Lang.Object
	{
		public static Resources System { get; } = new Resources();
		public Configuration Configuration { get; } = new Configuration();
	}
}

namespace Android.Net
{
	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected { get; set; } = true;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		// The network state the device command `network on|off` sets.
		public static bool NetworkOn { get; set; } = true;
		public NetworkInfo ActiveNetworkInfo { get { return NetworkOn ? new NetworkInfo() : null; } }
	}
}

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string ConnectivityService = "connectivity";

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			if (name == ConnectivityService)
				return new Android.Net.ConnectivityManager();
			return Android.Host.Os.SystemService(name);
		}
	}
}

namespace Android.Runtime
{
	public static class ResourceIdManager
	{
		public static void UpdateIdValues() { }
	}
}
