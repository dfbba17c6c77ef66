/*
 * Static pass-throughs to DataManager for promotions: one promotion's properties by int id, or the
 * promotions of a route by route_id.
 */
using System.Collections.Generic;

using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class PromoManager
    {
        public static PromoProperties GetPromo(int id)
        {
            return DataManager.GetPromoProperties(id);
        }

        public static IEnumerable<PromoProperties> GetPromos(string route_id)
        {
            return DataManager.GetPromos(route_id);
        }
    }
}
