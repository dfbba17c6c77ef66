/*
 * Forwards device position fixes to the business-layer LocationManager. The constructor stores the
 * system location service in a static field shared by all instances. Start subscribes this object
 * to the best enabled fine-accuracy provider, and Stop unsubscribes it. Both log any failure
 * instead of throwing.
 */
using System;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Calnonia.BL.Managers;
using Location = Android.Locations.Location;

namespace Calnonia.Droid
{
	public class GeoLocator : Activity, ILocationListener
	{
		public static Android.Locations.LocationManager _locMgr;

		public GeoLocator ()
		{
			_locMgr = CalnoniaApp.AppContext.GetSystemService (Context.LocationService) as Android.Locations.LocationManager;
		}

		public void Stop ()
		{
			try 
			{
				_locMgr.RemoveUpdates (this);
			}
			catch(Exception ex)
			{
				App.Write ("Problem Stopping location manager" + ex.Message);
			}
		}     

		public void Start ()
		{
			try 
			{
				Criteria locationCriteria = new Criteria ();
				locationCriteria.Accuracy = Accuracy.Fine;
				locationCriteria.PowerRequirement = Power.NoRequirement;

				string locationProvider = _locMgr.GetBestProvider (locationCriteria, true);
				// Updates arrive at most every 2000 ms, and only after a move of at least 1 metre.
				_locMgr.RequestLocationUpdates(locationProvider, 2000, 1, this);
			}
			catch (Exception ex) 
			{
				App.Write ("Problem starying location manager" + ex.Message);
			}
		}

		public void OnLocationChanged(global::Android.Locations.Location location)
		{
			// Longitude is passed before latitude.
			Calnonia.BL.Managers.LocationManager.Moved(location.Longitude, location.Latitude, location.Altitude);
		}
		
		public void OnProviderDisabled(string provider) { }

		public void OnProviderEnabled(string provider) { }

		public void OnStatusChanged(string provider, Availability status, Bundle extras) { }
	}
}
