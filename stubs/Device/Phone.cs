// The device's engine: loads the app on the Android stand-in's host, starts its launcher
// activity on a data folder and carries out the device's commands. Used by Program.cs and,
// in-process, by the tests (one Phone at a time per process: the app keeps static state).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Host;

namespace Calnonia.Device
{
	public class Phone : IDisposable
	{
		public const string Commands = "screen [full], tap ID, type ID TEXT, select ID POS, item ID POS, js EVENT [ID], drawer POS, menu ID|home, back, dialog yes|no, gps LON LAT, beacon MAJOR MINOR RSSI, network on|off, start CLASS, wait MS, quit";
		readonly Assembly app;
		double[] fix; // a fix given before Start: the phone is already there when the app starts
		bool started;

		public Phone(string dataDir)
		{
			DataDir = Path.GetFullPath(dataDir ?? Path.Combine(Path.GetTempPath(), "calnonia-device-" + Guid.NewGuid().ToString("N")));
			Directory.CreateDirectory(DataDir);
			if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("CALNONIA_API_URL")))
				System.Environment.SetEnvironmentVariable("CALNONIA_API_URL", "http://127.0.0.1:5080");
			app = Assembly.Load("CalnoniaDroid");
		}

		public string DataDir { get; }

		/// <summary>Longest wait, after a command, for the app's UI and background work to settle.</summary>
		public int SettleCap { get; } = 30000;

		public void Start()
		{
			Android.OS.Environment.DataRoot = DataDir;
			Calnonia.DL.CalnoniaDatabase.DatabaseFilePath = Path.Combine(DataDir, "calnonia.db3");
			Java.Util.Locale.Default = new Java.Util.Locale("en", "GB");
			Os.Network(true);
			Os.Boot(app, DataDir);
			started = true;
			if (fix != null) Os.Gps(fix[0], fix[1]);
			var launcher = app.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true)
				?? throw new InvalidOperationException("the app has no MainLauncher activity");
			Os.Launch(launcher);
			Os.Settle(SettleCap);
		}

		/// <summary>Carries out one command line; returns what it prints ("" for none).</summary>
		public string Do(string command)
		{
			string[] w = (command ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#")) return "";
			string result;
			try { result = Run(w, command.Trim()); }
			catch (FormatException) { result = "bad arguments: " + command; }
			catch (IndexOutOfRangeException) { result = "missing arguments: " + command; }
			if (started && w[0] != "screen" && w[0] != "quit") Os.Settle(SettleCap);
			return result;
		}

		string Run(string[] w, string line)
		{
			switch (w[0])
			{
				case "screen": Os.Settle(SettleCap); return Os.Screen(w.Length > 1 && w[1] == "full");
				case "tap": return Os.Tap(w[1]);
				case "type": return Os.Type(w[1], line.Substring(line.IndexOf(w[1], 4, StringComparison.Ordinal) + w[1].Length).Trim());
				case "select": return Os.Select(w[1], int.Parse(w[2]));
				case "item": return Os.Item(w[1], int.Parse(w[2]));
				case "js": return Os.Js(w[1], w.Length > 2 ? w[2] : null, SettleCap);
				case "drawer": return Os.Drawer(int.Parse(w[1]));
				case "menu": return Os.Menu(w[1]);
				case "back": return Os.Back();
				case "dialog": return Os.Dialog(w[1] == "yes");
				case "gps": fix = new[] { Num(w[1]), Num(w[2]) }; if (started) Os.Gps(fix[0], fix[1]); return "";
				case "beacon": Os.Beacon(int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3])); return "";
				case "network": Os.Network(w[1] == "on"); return "";
				case "start":
					var type = app.GetTypes().FirstOrDefault(t => t.Name == w[1] && typeof(Activity).IsAssignableFrom(t));
					if (type == null) return "no activity " + w[1];
					Os.Launch(type);
					return "";
				case "wait": System.Threading.Thread.Sleep(int.Parse(w[1])); return "";
				case "quit": Os.Shutdown(); return "";
				default: return "unknown command: " + w[0] + " (commands: " + Commands + ")";
			}
		}

		static double Num(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

		public void Dispose() { Os.Shutdown(); }
	}
}
