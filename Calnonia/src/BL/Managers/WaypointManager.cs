/*
 * Static front for a route's waypoints: reads come from DataManager or from a JSON file named by
 * the caller. Clearing deletes each stored WPProperties row one by one through CalnoniaDatabase,
 * and saving hands a list of rows to DataManager in one call.
 */
using System.Collections.Generic;

using Calnonia.BL;
using Calnonia.BL.Contracts;
using Calnonia.Core;
using Calnonia.DAL;
using Calnonia.DL;

namespace Calnonia.BL.Managers
{
    public static class WaypointManager
    {
        public static Waypoints GetWaypoints(string route_id)
        {
            return DataManager.GetWaypoints(route_id);
        }

        public static Waypoints GetWaypointsFromJSON(string filename)
        {
            // The file is read through DataManager.JSONObject, and the stored rows are not
            // touched.
            return DataManager.JSONObject<Waypoints>(filename);
        }

        public static WPProperties GetWaypoint(int id)
        {
            return DataManager.GetWaypoint(id);
        }

        public static System.Collections.Generic.IEnumerable<WPProperties> GetAllWaypointProperties(string route_id)
        {
            return DataManager.GetAllWaypointProperties(route_id);
        }

        public static void ClearWaypoints(string route_id)
        {
            System.Collections.Generic.IEnumerable<WPProperties> props = GetAllWaypointProperties(route_id);

            // Deletes every property row found for the route, one at a time by DBID.
            foreach (WPProperties prop in props)
                DL.CalnoniaDatabase.DeleteItem<WPProperties>(prop.DBID);
        }

        public static int SaveWaypoints(List<WPProperties> properties)
        {
            // An empty list returns -1 without calling DataManager. Otherwise the method returns
            // SaveRows' result. A null list throws at Count.
            if (properties.Count > 0)
                return DataManager.SaveRows<WPProperties>(properties);

            return -1;
        }
    }
}
