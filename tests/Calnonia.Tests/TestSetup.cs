using System;
using System.Globalization;
using System.IO;
using Calnonia.DL;
using Calnonia.Device;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Calnonia.Tests
{
	/// <summary>
	/// Shared setup: each call gives a new data folder with an empty store; all are removed at exit.
	/// </summary>
	public static class TestSetup
	{
		static readonly string root = Path.Combine(Path.GetTempPath(), "calnonia-tests-" + System.Environment.ProcessId);

		// Constants reads CALNONIA_API_URL once, so the server starts before any test runs.
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void StartServer()
		{
			_ = PublisherServer.Url;
		}

		static TestSetup()
		{
			AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { Directory.Delete(root, true); } catch { } };
		}

		public static string FreshStore()
		{
			string dir = Path.Combine(root, Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Android.OS.Environment.DataRoot = dir;
			CalnoniaDatabase.DatabaseFilePath = Path.Combine(dir, "calnonia.db3");
			CalnoniaDatabase.CreateNew(true);
			return dir;
		}

		public const string Elan = "-3.575 52.27"; // route 1's start

		/// <summary>The app started as the device starts it, on a fresh phone standing at lonLat (or on the data folder given).</summary>
		public static Phone Start(string lonLat = Elan, string dir = null)
		{
			var phone = new Phone(dir ?? Path.Combine(FreshStore(), "phone"));
			phone.Do("gps " + lonLat);
			phone.Start();
			return phone;
		}

		/// <summary>Past the terms, on the trail list.</summary>
		public static Phone TrailList(string lonLat = Elan)
		{
			var phone = Start(lonLat);
			Assert.StartsWith("activity: HomeScreen", Screen(phone, "js termsAgreed 0", "js trailList 0"));
			return phone;
		}

		/// <summary>Route 1 downloaded, its trail map open.</summary>
		public static Phone TrailMap(string lonLat = Elan)
		{
			var phone = TrailList(lonLat);
			Assert.StartsWith("activity: MapLeaflet", Screen(phone, "item routeListView 0", "js startTrail 1"));
			return phone;
		}

		/// <summary>Screen, with the app's threads in a culture whose decimal separator is a comma.</summary>
		public static string ScreenInDecimalCommaCulture(Phone phone, params string[] commands)
		{
			var culture = CultureInfo.DefaultThreadCurrentCulture;
			CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
			try { return Screen(phone, commands); }
			finally { CultureInfo.DefaultThreadCurrentCulture = culture; }
		}

		/// <summary>Carries out the commands, then gives the screen.</summary>
		public static string Screen(Phone phone, params string[] commands)
		{
			foreach (string c in commands) Assert.Equal("", phone.Do(c));
			return phone.Do("screen full");
		}
	}
}
