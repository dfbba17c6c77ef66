// Stands in for Xamarin.Geolocation (Xamarin.Mobile): positions come from the device's GPS fixes.
// A request answers with the last fix, or waits for the next one up to its timeout and is then
// cancelled.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Host;

namespace Xamarin.Geolocation
{
	public class Position
	{
		public DateTimeOffset Timestamp { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
	}

	public class Geolocator
	{
		public Geolocator(Android.Content.Context context) { }

		public double DesiredAccuracy { get; set; }
		public bool IsGeolocationAvailable { get { return true; } }
		public bool IsGeolocationEnabled { get { return true; } }

		static Position From(Android.Locations.Location l)
		{
			return new Position { Latitude = l.Latitude, Longitude = l.Longitude, Timestamp = DateTimeOffset.FromUnixTimeMilliseconds(l.Time) };
		}

		public Task<Position> GetPositionAsync(int timeout)
		{
			var tcs = new TaskCompletionSource<Position>(TaskCreationOptions.RunContinuationsAsynchronously);
			if (Os.LastFix != null)
			{
				tcs.SetResult(From(Os.LastFix));
				return tcs.Task;
			}
			Os.BeginWork();
			int done = 0;
			Timer timer = null;
			Action<Android.Locations.Location> onFix = null;
			void End(Action result)
			{
				if (Interlocked.Exchange(ref done, 1) == 1) return;
				Os.GpsFix -= onFix;
				timer.Dispose();
				result();
				Os.EndWork();
			}
			onFix = l => End(() => tcs.TrySetResult(From(l)));
			timer = new Timer(_ => End(() => tcs.TrySetCanceled()));
			Os.GpsFix += onFix;
			timer.Change(timeout, Timeout.Infinite);
			return tcs.Task;
		}

		public void StopListening() { }
	}
}
