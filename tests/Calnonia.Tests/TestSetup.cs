using System;
using System.IO;
using Calnonia.DL;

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
	}
}
