// Stands in for the Estimote beacon SDK (EstimoteSdk): regions, beacons, accuracy and proximity
// estimated from the signal strength, and ranging fed by the device's `beacon MAJOR MINOR RSSI`
// sightings (each sighting in a ranged region is reported once, on the UI thread).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Host;

namespace EstimoteSdk
{
	public class Region : Java.Lang.Object
	{
		/// <summary>
		/// The identifier and UUID are dropped in this stub, so regions match on major and minor
		/// only; the SDK's Region keeps them.
		/// </summary>
		public Region(string identifier, string proximityUUID, Java.Lang.Integer major, Java.Lang.Integer minor)
		{
			Major = major;
			Minor = minor;
		}

		internal Java.Lang.Integer Major { get; }
		internal Java.Lang.Integer Minor { get; }
	}

	public class Beacon : Java.Lang.Object
	{
		internal Beacon(int major, int minor, int measuredPower, int rssi)
		{
			Major = major;
			Minor = minor;
			MeasuredPower = measuredPower;
			Rssi = rssi;
		}

		public int Major { get; }
		public int Minor { get; }
		internal int MeasuredPower { get; }
		internal int Rssi { get; }
	}

	public static class Utils
	{
		public enum Proximity { Unknown, Immediate, Near, Far }

		/// <summary>Metres by the log-distance path loss model (exponent 2); -1 when unknown.</summary>
		public static double ComputeAccuracy(Beacon beacon)
		{
			if (beacon.Rssi >= 0) return -1;
			return Math.Pow(10, (beacon.MeasuredPower - beacon.Rssi) / 20.0);
		}

		public static Proximity ComputeProximity(Beacon beacon)
		{
			double d = ComputeAccuracy(beacon);
			if (d < 0) return Proximity.Unknown;
			return d < 0.5 ? Proximity.Immediate : d <= 3.0 ? Proximity.Near : Proximity.Far;
		}
	}

	public class BeaconManager : Java.Lang.Object
	{
		const int MeasuredPower = -74;
		readonly List<Region> ranged = new List<Region>();
		bool connected;

		public BeaconManager(Android.Content.Context context) { }

		public interface IServiceReadyCallback
		{
			void OnServiceReady();
		}

		public class RangingEventArgs : EventArgs
		{
			internal RangingEventArgs(IList<Beacon> beacons) { Beacons = beacons; }
			public IList<Beacon> Beacons { get; }
		}

		public event EventHandler<RangingEventArgs> Ranging;

		/// <summary>
		/// Always true in this stub, whereas the SDK reports whether the device's Bluetooth is on.
		/// </summary>
		public bool IsBluetoothEnabled { get { return true; } }

		public void Connect(IServiceReadyCallback callback)
		{
			if (!connected) Os.BeaconSighted += Sighted;
			connected = true;
			Os.Post(callback.OnServiceReady);
		}

		public void Disconnect()
		{
			Os.BeaconSighted -= Sighted;
			connected = false;
			lock (ranged) ranged.Clear();
		}

		public void StartRanging(Region region) { lock (ranged) ranged.Add(region); }

		public void StopRanging(Region region) { lock (ranged) ranged.Remove(region); }

		void Sighted(int major, int minor, int rssi)
		{
			List<Region> hits;
			lock (ranged) hits = ranged.Where(r => (r.Major == null || r.Major.IntValue() == major) && (r.Minor == null || r.Minor.IntValue() == minor)).ToList();
			foreach (var r in hits)
			{
				var b = new Beacon(major, minor, MeasuredPower, rssi);
				Os.Post(() => Ranging?.Invoke(this, new RangingEventArgs(new List<Beacon> { b })));
			}
		}
	}
}
