/*
 * Static pass-throughs to DataManager that read one feature's properties by its int id, or the
 * features of a route by route_id.
 */
using System.Collections.Generic;

using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class FeaturesManager
    {
        public static FeatureProperties GetFeature(int feature_id)
        {
            return DataManager.GetFeature(feature_id);
        }

        public static IEnumerable<FeatureProperties> GetFeatures(string route_id)
        {
            return DataManager.GetFeaturesForRoute(route_id);
        }
    }
}
