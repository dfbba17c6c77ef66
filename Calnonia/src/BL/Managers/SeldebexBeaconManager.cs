/*
 * Static pass-throughs to DataManager for beacons: the beacons of a trail, or the beacon matching
 * a major, minor and trail id.
 */
using System.Collections.Generic;

using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class SeldebexBeaconManager
    {
        public static IEnumerable<SeldebexBeacon> GetAllTrailBeacons(int trail_id)
        {
            return DataManager.GetBeaconsForTrail(trail_id);
        }

        public static SeldebexBeacon GetBeacon(int major, int minor, int trail_id)
        {
            return DataManager.GetBeacon(major, minor, trail_id);
        }
    }
}
