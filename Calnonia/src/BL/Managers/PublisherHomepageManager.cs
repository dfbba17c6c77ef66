/*
 * Reads and clears the stored publisher homepages through DataManager, and picks the homepage
 * whose GeoJSON area lies nearest a point. GetNearestHomepage parses each area text with
 * NetTopologySuite and keeps the smallest distance.
 */
using System.Collections.Generic;

using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class PublisherHomepageManager
    {
        public static IEnumerable<PublisherHomepage> GetPublisherHomepages()
        {
            return DataManager.GetPublisherHomepages();
        }

        public static int ClearPublisherHomepages()
        {
            return DataManager.ClearPublisherHomepages();
        }

        /// <summary>
        /// The homepage whose area is nearest the point (0 when the point is inside it), or null when
        /// none is stored.
        /// </summary>
        public static PublisherHomepage GetNearestHomepage(double lng, double lat)
        {
            PublisherHomepage nearest = null;
            double nearestDistance = double.MaxValue;
            var reader = new GeoJsonReader();
            // Point takes x then y, so longitude comes first, as in GeoJSON; the distances are
            // planar, in degrees rather than metres.
            var point = new Point(lng, lat);
            foreach (PublisherHomepage homepage in GetPublisherHomepages())
            {
                double distance = reader.Read<Geometry>(homepage.area).Distance(point);
                // The null test takes the first homepage whatever its distance; a later one
                // replaces it only when strictly nearer, so ties keep the earlier.
                if (nearest == null || distance < nearestDistance)
                {
                    nearest = homepage;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }
    }
}
