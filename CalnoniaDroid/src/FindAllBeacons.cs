/*
 * Wraps the beacon SDK's manager. FindBeacons connects to the SDK service, and each ranging result
 * is forwarded as BeaconsFound, with its beacons copied into an array. Stop ends ranging for the
 * regions given to the constructor and then disconnects, so the same list is used both to start
 * and to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using EstimoteSdk;

namespace Calnonia.Droid
{
	/// <summary>
	/// Ranges the given regions through the beacon SDK once its service is ready, and raises
	/// BeaconsFound with each batch of beacons seen.
	/// </summary>
	public class FindAllBeacons : Java.Lang.Object, BeaconManager.IServiceReadyCallback
	{
		public event EventHandler<BeaconsFoundEventArgs> BeaconsFound;

		private BeaconManager _beaconManager;
		private List<Region> _regions;

		public FindAllBeacons(Context context, List<Region> regions)
		{
			_regions = regions;
			_beaconManager = new BeaconManager(context);
			_beaconManager.Ranging += (sender, e) => {
				if (BeaconsFound != null)
					BeaconsFound(this, new BeaconsFoundEventArgs(e.Beacons.ToArray()));
			};
		}

		public bool IsBluetoothEnabled
		{
			get { return _beaconManager.IsBluetoothEnabled; }
		}

		public void FindBeacons()
		{
			_beaconManager.Connect(this);
		}

		/// <summary>
		/// This runs as the callback passed to Connect, so ranging starts only once the service is
		/// ready rather than in FindBeacons itself.
		/// </summary>
		public void OnServiceReady()
		{
			foreach (Region region in _regions)
				_beaconManager.StartRanging(region);
		}

		public void Stop()
		{
			foreach (Region region in _regions)
				_beaconManager.StopRanging(region);
			_beaconManager.Disconnect();
		}
	}

	public class BeaconsFoundEventArgs : EventArgs
	{
		public BeaconsFoundEventArgs(Beacon[] beacons)
		{
			Beacons = beacons;
		}

		public Beacon[] Beacons { get; private set; }
	}
}
