/*
 * Registers this install with the remote service when the stored settings are missing or hold an
 * InstallId of 0 or 1. A new install GUID, the device model, the OS codename and a position from a
 * blocking lookup go to Calnonia.API.Calnonia.Register. The settings are saved only when that call
 * returns a positive id. The method returns 0 when nothing had to be done or the save happened,
 * and -1 otherwise.
 */
using System;
using Calnonia.Core;
using Xamarin.Geolocation;
using Android.Locations;
using Android.Content;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.DL;
using Android.App;

namespace Calnonia.Droid
{
	class API
	{
		/// <summary>
		/// Created on each registration attempt and told to stop listening once a fix arrives.
		/// </summary>
		Xamarin.Geolocation.Geolocator geolocator;
		
		public enum CurrentViewTypes
		{
			AppView,
			MapView,
		}

		public static CurrentViewTypes CurrentView
        {
            get; 
            set;
		}
		
		public API() {

		}
		
		/// <summary>
		/// Register this instance.
		/// </summary>
		/// <param name="src">Activity used as the context for locating the device</param>
		public int Register(Android.App.Activity src) {
			int returnvalue = 0;
			App.Write("Register.GetSettings");
			var Settings = SettingsManager.GetSettings();
			// A null result gets a new Settings object; an existing one is reused with only the
			// fields set below replaced.
			if (Settings == null || Settings.InstallId <= 1)
			{
				App.Write("No Settings found");
				if (Settings == null) {
					Settings = new Settings();
				}
				
				var api = new Calnonia.API.Calnonia();
				Settings.InstallGuid = Guid.NewGuid().ToString();
				
				
				double lon = 0;
				double lat = 0;
				
				string statusMessage = string.Empty;
				App.Write("GeoInit");
				geolocator = new Geolocator(src)
					{
				    	DesiredAccuracy = 50
					};
				
				// If geolocation is unavailable or disabled, or no fix comes within 10000 ms, 0,0
				// is sent as the position. Registration waits for the lookup.
				if (geolocator.IsGeolocationAvailable && geolocator.IsGeolocationEnabled) {
					try {
					// Reading t.Result in the continuation rethrows a failed lookup, and Wait
					// surfaces that as an AggregateException. The catch drops it, so lat and lon
					// stay 0.
					geolocator.GetPositionAsync (10000).ContinueWith (t => {
                                                           App.Write (string.Format ("Position Status: {0}", t.Result.Timestamp));
                                                           App.Write (string.Format ("Position Latitude: {0}", t.Result.Latitude));
                                                           App.Write (string.Format ("Position Longitude: {0}", t.Result.Longitude));
                                                           lon = t.Result.Longitude;
                                                           lat = t.Result.Latitude;
                                                           geolocator.StopListening();
                                                          }).Wait();
					}
					catch (AggregateException) { }
                                                                                     
				}
				Settings.InstallId = api.Register(Settings.InstallGuid, Android.OS.Build.Model, Android.OS.Build.VERSION.Codename, Convert.ToSingle(lat), Convert.ToSingle(lon), out statusMessage);
				Settings.PublisherId = ClientConstants.APIBasePublisherId;
				// PublisherId is assigned above on both paths, but the settings reach the database
				// only on this branch.
				if (Settings.InstallId > 0) {
					CalnoniaDatabase.SaveItem(Settings);
					returnvalue = 0;
				}
				else {
					returnvalue = -1;
				}
				
			}
			

			return returnvalue;

			
		}
	}

	
}
