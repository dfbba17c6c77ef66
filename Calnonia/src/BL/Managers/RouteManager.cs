/*
 * Static front for route data: lookups, saves and deletes go to DataManager and CalnoniaDatabase,
 * a route's coordinate data is read from a JSON file on disk, and ratings, analytics and problem
 * reports go out through an API.Calnonia wrapper. The class keeps no state of its own, so its
 * methods can be called in any order. Each remote call builds its own wrapper.
 */
using System;
using System.Linq;
using System.IO;

using Calnonia.BL;
using Calnonia.DAL;
using Calnonia.DL;

namespace Calnonia.BL.Managers
{
    public static class RouteManager
    {

        public static Routes GetRoute(string route_id)
        {
            return DataManager.GetRoute(route_id);
        }

        public static Routes GetRoute(int id)
        {
            return DataManager.GetRoute(id);
        }

        public static System.Collections.Generic.IEnumerable<Routes> GetRoutes(string trail_category, string language_code)
        {
            return DataManager.GetRoutes(trail_category, language_code);
        }

        public static System.Collections.Generic.IEnumerable<Routes> GetRoutesByPosition(double lng, double lat, string trail_category, string language_code)
        {

            // The routes are sorted nearest first by GetDistanceMetres from the given point. Note
            // that longitude comes before latitude. OrderBy is deferred, so the query runs and the
            // distances are worked out only when the result is enumerated.
            return DataManager.GetRoutes(trail_category, language_code).OrderBy(route => route.GetDistanceMetres(lng, lat));
        }

        public static Route GetRouteData(string route_id)
        {
            // Builds GeoPath/routes/route_id/ResourceFolder, then JsonFolder/JSONRoute below it,
            // to reach the route's coordinate file.
            string coordFile = System.IO.Path.Combine(Core.Utility.GeoPath, "routes", route_id, Constants.ResourceFolder);
            coordFile = System.IO.Path.Combine(coordFile, Constants.JsonFolder, Constants.JSONRoute);
            if (System.IO.File.Exists(coordFile))
                return DataManager.JSONObject<Route>(coordFile);
            // When there is no file, the method returns an empty Route instead of null, so callers
            // always get an object back.
            return new Route();
        }

        public static System.Collections.Generic.IEnumerable<RouteProperties> GetAllRouteProperties(string route_id)
        {
            return DataManager.GetAllRouteProperties(route_id);
        }

        public static int SaveRouteProperties(RouteProperties data)
        {
            return DataManager.SaveRow(data);
        }

        public static int SaveRoute(Routes route)
        {
            return DataManager.SaveRoute(route);
        }

        public static void ClearRouteProperties(string route_id)
        {
            // Each stored property row for the route is deleted one at a time by its DBID. If the
            // route has no rows, nothing happens.
            System.Collections.Generic.IEnumerable<RouteProperties> props = GetAllRouteProperties(route_id);
            foreach (RouteProperties prop in props)
                DL.CalnoniaDatabase.DeleteItem<RouteProperties>(prop.DBID);
        }

        public static void RateRoute(string route_id, string email, string comments, float duration, int rating, string installid)
        {
            // A new wrapper is made for every call, and nothing is returned, so the caller gets no
            // outcome from the rating.
            var wrapper = new API.Calnonia();
            wrapper.RateRoute(route_id, email, comments, duration, rating, installid);
        }

        public static void AnalyticsTrailDownloaded(string route_id, string device_id)
        {
            var wrapper = new API.Calnonia();
            wrapper.AnalyticsTrailDownloaded(route_id, device_id);
        }

        public static void AnalyticsSocial(string route_id, string device_id, int social_type)
        {
            var wrapper = new API.Calnonia();
            wrapper.AnalyticsSocial(route_id, device_id, social_type);
        }

        public static void AnalyticsGPSUpload(string device_id, System.Collections.Generic.List<string> GeoArray)
        {
            var wrapper = new API.Calnonia();
            wrapper.AnalyticsTrailGPSUpload(device_id, GeoArray);
        }

        public static int RouteProblem(string route_id, string email, string name, string comments, double lat, double lon, string image, Boolean keepInformed)
        {
            var wrapper = new API.Calnonia();
            // The caller receives whatever integer ReportProblem returns, unchanged.
            return wrapper.ReportProblem(route_id, email, name, comments, lat, lon, image, keepInformed);
        }
    }
}
