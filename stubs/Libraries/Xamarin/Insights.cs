// Stands in for Xamarin.Insights: reports go to the device's log instead of the vendor's service.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;

namespace Xamarin
{
	public static class Insights
	{
		public enum Severity { Warning, Error, Critical }

		/// <summary>
		/// Key and crash-reporting flag are ignored here; the real library uses both.
		/// </summary>
		public static void Initialize(string apiKey, Android.Content.Context appContext, bool startCrashReporting)
		{
			Os.Event("insights: initialized");
		}

		public static void Identify(string uid, IDictionary<string, string> table)
		{
			Os.Event("insights: identify " + uid + " " + string.Join(", ", table.Select(p => p.Key + "=" + p.Value)));
		}

		public static void Report(Exception exception, Severity warningLevel = Severity.Error)
		{
			Os.Event("insights: " + warningLevel + " " + exception.GetType().Name + ": " + exception.Message);
		}
	}
}
