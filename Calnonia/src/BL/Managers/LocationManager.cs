using System;
using System.Collections.Generic;
using System.Linq;

using Calnonia.Core;

namespace Calnonia.BL.Managers
{
    /// <summary>
    /// Takes the GPS fixes and tells the screens and the service what the walker is near.
    /// A fix raises at most one Nearby event, when it brings another waypoint nearest within the
    /// alert distance: the first arrival at a waypoint raises the Waypoint event, later ones the
    /// Chapter event of the chapter it names (the Waypoint event again when it names none), for
    /// ClientConstants.WaypointPopUpNumber arrivals in all; after that the waypoint raises nothing.
    /// Setting Waypoints starts the arrivals afresh.
    /// </summary>
    public static class LocationManager
    {
        // Metres within which the nearest waypoint raises Nearby.
        const double AlertDistance = 50;

        static int nearbyWaypointId;
        static Waypoints waypoints;
        static Dictionary<int, int> arrivals = new Dictionary<int, int>();

        public static event EventHandler LocationUpdated;
        public static event EventHandler Nearby;
        public static event EventHandler NearbyAudio;

        public static double Lon { get; private set; }
        public static double Lat { get; private set; }

        public static Waypoints Waypoints
        {
            get { return waypoints; }
            set { waypoints = value; arrivals.Clear(); }
        }
        public static List<Chapter> Chapters { get; set; }
        public static bool WatchFeatures { get; set; }
        public static bool WatchWaypointsAudio { get; set; }

        public static void Moved(double lon, double lat, double alt)
        {
            Lon = lon;
            Lat = lat;
            LocationUpdated?.Invoke(null, new LocationUpdatedEventArgs { Lon = lon, Lat = lat });

            WPFeature nearest = null;
            double nearestDistance = double.MaxValue;
            if (Waypoints != null && Waypoints.features != null)
            {
                foreach (WPFeature waypoint in Waypoints.features)
                {
                    double distance = DistanceMetres(waypoint.geometry.coordinates[0], waypoint.geometry.coordinates[1], lon, lat);
                    if (distance < nearestDistance)
                    {
                        nearest = waypoint;
                        nearestDistance = distance;
                    }
                }
            }

            if (nearest == null || nearestDistance > AlertDistance)
                nearbyWaypointId = 0;
            else if (WatchFeatures && nearest.id != nearbyWaypointId)
            {
                nearbyWaypointId = nearest.id;
                int arrival;
                arrivals.TryGetValue(nearest.id, out arrival);
                arrivals[nearest.id] = ++arrival;
                if (arrival <= ClientConstants.WaypointPopUpNumber)
                {
                    Chapter chapter = (Chapters == null || arrival == 1) ? null : Chapters.Where(c => c.chapter_id == nearest.properties.chapter_id).FirstOrDefault();
                    if (chapter == null)
                        Nearby?.Invoke(null, new LocationNearbyEventArgs { ItemType = ItemTypes.Waypoint, ItemInfo = nearest });
                    else
                        Nearby?.Invoke(null, new LocationNearbyEventArgs { ItemType = ItemTypes.Chapter, ItemInfo = chapter });
                }
            }

            if (WatchWaypointsAudio && nearest != null && nearestDistance < ClientConstants.AudioAlertDistance1)
                NearbyAudio?.Invoke(null, new LocationNearbyAudioEventArgs { ItemType = ItemTypes.Waypoint, ItemInfo = nearest, distance = nearestDistance });
        }

        // Great-circle distance in metres, as Routes.GetDistanceMetres works it out.
        static double DistanceMetres(double lon1, double lat1, double lon2, double lat2)
        {
            double dlat = (lat2 - lat1) * Math.PI / 180;
            double dlon = (lon2 - lon1) * Math.PI / 180;
            double a = Math.Pow(Math.Sin(dlat / 2), 2) + Math.Cos(lat1 * Math.PI / 180) * Math.Cos(lat2 * Math.PI / 180) * Math.Pow(Math.Sin(dlon / 2), 2);
            return 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
        }
    }

    public class LocationUpdatedEventArgs : EventArgs
    {
        public double Lon { get; set; }
        public double Lat { get; set; }
    }

    public class LocationNearbyEventArgs : EventArgs
    {
        public ItemTypes ItemType { get; set; }
        public object ItemInfo { get; set; }
    }

    public class LocationNearbyAudioEventArgs : LocationNearbyEventArgs
    {
        public double distance { get; set; }
    }
}
