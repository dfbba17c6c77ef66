/*
 * Models a route in two forms: Route, with its RouteGeometry and RouteProperties, mirrors the
 * stored route document, while Routes is the catalogue entry holding listing data such as size,
 * rating and publish stamp. Routes reaches its properties, waypoints and chapters through
 * DataManager and finds its cover image and JSON files in folders under Utility.GeoPath. Updates
 * run in two steps: NewVersionAvailable fetches the publisher's route list and keeps a changed
 * entry in UpdatedRoute, then UpdateRoute copies that entry's fields onto this object.
 * GetDistanceMetres measures the great-circle distance to the route's start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Net;
using System.Xml.Serialization;
using System.Xml;
using RestSharp;
using RestSharp.Deserializers;
using System.Collections;
using System.Json;
using Calnonia.BL.Contracts;
using Calnonia.API;
using Calnonia.DAL;
using Calnonia.DL.SQLite;
using Calnonia.Core;
using Calnonia.Core.Droid;

namespace Calnonia.BL
{
    /// <summary>
    /// Route record as read from XML. The type and id are attributes, while geometry and properties
    /// are child elements g and p; [Ignore] marks those two nested objects so they are left out of
    /// the stored row.
    /// </summary>
    public class Route: BusinessEntityBase
    {

        public Route()
        { }

        /// <summary>
        /// geometry class
        /// </summary>
        [Ignore]
        [XmlElement(ElementName = "g")]
        public RouteGeometry geometry { get; set; }

        /// <summary>
        /// Type of the route
        /// </summary>
        [XmlAttribute(AttributeName = "t")]
        public string type { get; set; }

        /// <summary>
        /// Properties class containing some main data about route.
        /// </summary>
        [Ignore]
        [XmlElement(ElementName = "p")]
        public RouteProperties properties { get; set; }

        /// <summary>
        /// Id for route
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public int id { get; set; }

    }

    /// <summary>
    /// The coordinates nest three levels deep: a list of parts, each a list of positions, each a
    /// list of doubles.
    /// </summary>
    public class RouteGeometry
    {
        public RouteGeometry()
        { }

        /// <summary>
        /// Geometric type for route
        /// </summary>
        [Ignore]
        [XmlAttribute(AttributeName = "t")]
        public string type { get; set; }

        /// <summary>
        /// Route co-ordinates
        /// </summary>
        [XmlArray(ElementName = "c")]
        [Ignore]
        public List<List<List<double>>> coordinates { get; set; }
    }

    /// <summary>
    /// Route attribuites: eg description, difficulty, etc
    /// </summary>
    public class RouteProperties: BusinessEntityBase
    {
        /// <summary>
        /// Maps a route category name to its badge drawable. Musical Walk and Musical Tour share
        /// one badge, and a category that is not listed has no entry.
        /// </summary>
        static Dictionary<string, int> BdgDictionary = new Dictionary<string, int>()
        {
            { "Countryside", Resource.Drawable.Route_Badge_Route },
            { "Musical Walk", Resource.Drawable.Route_Badge_Musical },
            { "Musical Tour", Resource.Drawable.Route_Badge_Musical },
            { "Urban", Resource.Drawable.Route_Badge_Urban },
            { "Historic Places", Resource.Drawable.Route_Badge_Historic },
        };

        static Dictionary<string, int> CategoryDictionary;

        public RouteProperties()
        { }

        #region Properties

        [XmlAttribute(AttributeName = "cat")]
        public string category { get; set; }

        [XmlAttribute(AttributeName="pu")]
        public string publisher { get; set; }

        [XmlAttribute(AttributeName = "fi")]
        public string frontice_image { get; set; }
    
        [XmlAttribute(AttributeName = "f")]
        public int features { get; set; }

        [XmlAttribute(AttributeName = "c")]
        public string created { get; set; }

        [XmlAttribute(AttributeName = "d")]
        public string description { get; set; }

        /// <summary>
        /// Unlike FeatureProperties, the translations here are attributes named d2 to d8 and n2 to
        /// n8 rather than child elements.
        /// </summary>
        [XmlAttribute(AttributeName = "d2")]
        public string description_language_2 { get; set; }

        [XmlAttribute(AttributeName = "d3")]
        public string description_language_3 { get; set; }

        [XmlAttribute(AttributeName = "d4")]
        public string description_language_4 { get; set; }

        [XmlAttribute(AttributeName = "d5")]
        public string description_language_5 { get; set; }

        [XmlAttribute(AttributeName = "d6")]
        public string description_language_6 { get; set; }

        [XmlAttribute(AttributeName = "d7")]
        public string description_language_7 { get; set; }

        [XmlAttribute(AttributeName = "d8")]
        public string description_language_8 { get; set; }

        [XmlAttribute(AttributeName = "a")]
        public string author { get; set; }

        [XmlAttribute(AttributeName = "p")]
        public int promos { get; set; }

        [XmlAttribute(AttributeName = "ci")]
        public int categoryid { get; set; }

        [XmlAttribute(AttributeName = "ur")]
        public int user_rating { get; set; }

        [XmlAttribute(AttributeName = "l")]
        public double length { get; set; }

        [XmlAttribute(AttributeName = "du")]
        public double duration { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public int id { get; set; }
    
        [XmlAttribute(AttributeName = "u")]
        public string website_link { get; set; }

        [XmlAttribute(AttributeName = "n")]
        public string name { get; set; }

        [XmlAttribute(AttributeName = "n2")]
        public string name_language_2 { get; set; }

        [XmlAttribute(AttributeName = "n3")]
        public string name_language_3 { get; set; }

        [XmlAttribute(AttributeName = "n4")]
        public string name_language_4 { get; set; }

        [XmlAttribute(AttributeName = "n5")]
        public string name_language_5 { get; set; }

        [XmlAttribute(AttributeName = "n6")]
        public string name_language_6 { get; set; }

        [XmlAttribute(AttributeName = "n7")]
        public string name_language_7 { get; set; }

        [XmlAttribute(AttributeName = "n8")]
        public string name_language_8 { get; set; }

        [XmlAttribute(AttributeName = "r")]
        public string route_id { get; set; }

        [XmlAttribute(AttributeName = "sp")]
        public string start_pt { get; set; }

        [XmlAttribute(AttributeName = "ep")]
        public string end_pt { get; set; }

        [XmlAttribute(AttributeName = "ap")]
        public string arrival_point { get; set; }

        [XmlAttribute(AttributeName = "hc")]
        public bool has_chapters { get; set; }

        /// <summary>
        /// The three map tile members use their full names as attribute names, unlike the short
        /// names above.
        /// </summary>
        [XmlAttribute(AttributeName = "map_tiles")]
        public string map_tiles { get; set; }

        [XmlAttribute(AttributeName = "map_tile_extension")]
        public string map_tile_extension { get; set; }

        [XmlAttribute(AttributeName = "map_tile_server")]
        public string map_tile_server { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// returns description of description in second language if it exists,
        /// otherwise returns default description.
        /// </summary>
        public string desc_secondlang(string sequence)
        {
            var desc = string.Empty;
            // Uses the same selection as FeatureProperties.feature_desc_secondlang: "2" to "8"
            // choose a translation, and any other value, null included, uses description.
            switch (sequence)
            
            {
                case "2":
                    desc =this.description_language_2;
                    break;
                case "3":
                    desc = this.description_language_3;
                    break;
                case "4":
                    desc = this.description_language_4;
                    break;
                case "5":
                    desc = this.description_language_5;
                    break;
                case "6":
                    desc = this.description_language_6;
                    break;
                case "7":
                    desc = this.description_language_7;
                    break;
                case "8":
                    desc = this.description_language_8;
                    break;
                default:
                    desc = this.description;
                    break;
            }
            // A null or whitespace-only translation falls back to description, which may itself be
            // null.
            if (desc == null || desc.Trim() == string.Empty)
                desc = this.description;

            return desc;
        }

        /// <summary>
        /// returns name of name in second language if it exists,
        /// otherwise returns default name.
        /// </summary>
        public string name_secondlang(string sequence)
        {
            var name = string.Empty;
            // Only "2" to "8" pick a translated name; every other sequence uses name.
            switch (sequence)
            {
                case "2":
                    name = this.name_language_2;
                    break;
                case "3":
                    name = this.name_language_3;
                    break;
                case "4":
                    name = this.name_language_4;
                    break;
                case "5":
                    name = this.name_language_5;
                    break;
                case "6":
                    name = this.name_language_6;
                    break;
                case "7":
                    name = this.name_language_7;
                    break;
                case "8":
                    name = this.name_language_8;
                    break;
                default:
                    name = this.name;
                    break;
            }   
            // A blank translated name falls back to name. For example, sequence "7" with an empty
            // name_language_7 returns name.
            if (name == null || name.Trim() == string.Empty)
                name = this.name;

            return name;
        }        
        #endregion
    }


    /// <summary>
    /// Catalogue entry for one route, filled from the API's route list and compared against it for
    /// updates. Every property except the start point and trail language is virtual.
    /// </summary>
    public class Routes: BusinessEntityBase
    {

        #region Private Members

        /// <summary>
        /// Cache for the Waypoints property, filled on the first read.
        /// </summary>
        private Waypoints _waypoints;

        #endregion

        #region Constructors

        public Routes()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The id is a string here, while Route and RouteProperties use int ids. It also serves as
        /// the folder name under routes and as the key passed to DataManager.
        /// </summary>
        [XmlAttribute(AttributeName = "i")]
        public virtual string id { get; set; }

        [XmlAttribute(AttributeName = "n")]
        public virtual string name { get; set; }

        [XmlAttribute(AttributeName = "u")]
        public virtual string url { get; set; }

        [XmlAttribute(AttributeName = "fs")]
        public virtual float filesize { get; set; }

        [XmlAttribute(AttributeName = "a")]
        public virtual bool available { get; set; }

        [XmlAttribute(AttributeName = "bu")]
        public virtual string bookry_url { get; set; }

        [XmlAttribute(AttributeName = "bfs")]
        public virtual int bookry_filesize { get; set; }

        [XmlAttribute(AttributeName = "ba")]
        public virtual string bookry_available { get; set; }

        [XmlAttribute(AttributeName = "ur")]
        public virtual int user_rating { get; set; }

        [XmlAttribute(AttributeName = "l")]
        public virtual double length { get; set; }

        [XmlAttribute(AttributeName = "p")]
        public virtual int promos { get; set; }

        [XmlAttribute(AttributeName = "f")]
        public virtual int features { get; set; }

        /// <summary>
        /// NewVersionAvailable compares published as plain text, so any change in the string,
        /// formatting included, counts as a new version.
        /// </summary>
        [XmlAttribute(AttributeName = "pd")]
        public virtual string published { get; set; }

        [XmlAttribute(AttributeName = "d")]
        public virtual float duration { get; set; }

        [XmlAttribute(AttributeName = "di")]
        public virtual int difficulty { get; set; }

        [XmlAttribute(AttributeName = "c")]
        public virtual string category { get; set; }

        [XmlAttribute(AttributeName = "ci")]
        public virtual string cover_image { get; set; }

        [XmlAttribute(AttributeName = "ld")]
        public virtual bool downloaded { get; set; }

        [XmlAttribute(AttributeName = "lu")]
        public virtual DateTime lastupdate { get; set; }

        [XmlAttribute(AttributeName = "hc")]
        public virtual bool has_chapters { get; set; }

        [XmlAttribute(AttributeName = "w_am")] 
        public virtual string weatheram { get; set; }

        [XmlAttribute(AttributeName = "w_pm")] 
        public virtual string weatherpm { get; set; }

        /// <summary>
        /// The start point coordinates are kept as strings and parsed with the invariant culture in
        /// GetDistanceMetres, so they need a dot as the decimal separator.
        /// </summary>
        [XmlAttribute(AttributeName = "splng")]
        public string start_pt_lng { get; set; }

        [XmlAttribute(AttributeName = "splat")]
        public string start_pt_lat { get; set; }

        [XmlAttribute(AttributeName = "trail_language")]
        public string trail_language { get; set; }

        #endregion //Properties

        /// <summary>
        /// NewVersionAvailable sets this to the newer catalogue entry, or leaves it null;
        /// UpdateRoute copies from it.
        /// </summary>
        [Ignore]
        public Routes UpdatedRoute { get; set; }

        /// <summary>
        /// Becomes true once UpdateRoute has copied new values; nothing in this class resets it.
        /// </summary>
        [Ignore]
        public bool RouteUpdated { get; set; }

        [Ignore]
        public RouteProperties properties { 
            get
            {
                // This value is not cached: each read calls DataManager.GetRouteProperties again.
                return DataManager.GetRouteProperties(id);
            }
        }

        [Ignore]
        public Waypoints Waypoints
        {
            get
            {
                // Only a null cache triggers a lookup, so if DataManager returns null, the lookup
                // runs again on the next read.
                if (_waypoints == null)
                {
                    //create new one if it doesn't exist.
                    _waypoints = DataManager.GetWaypoints(id);
                }
                return _waypoints;
            }
        }

        #region RouteDataMembers
        /// <summary>
        /// Returns the local path of the cover image under HomePath, named after the file part of
        /// the cover_image URL. The image is fetched again when the file is missing, smaller than
        /// 512 bytes, or blnGetNew is true, but only if downlad is true; in those cases without
        /// downlad the result is an empty string.
        /// </summary>
        public string ImagePath(bool downlad, bool blnGetNew)
        {
            var path = Path.Combine(this.HomePath, Calnonia.Core.Utility.GetURLFilename(this.cover_image));
            FileInfo file = new FileInfo(path);
            // A file under 512 bytes is treated like a missing one, so a short partial download is
            // fetched again on the next call.
            if (!file.Exists || (file.Exists && file.Length < 512) || blnGetNew)
            {
                if (downlad)
                {
                    try
                    {
                        using WebClient wc = new WebClient();
                        // Appends ?width=200 to cover_image as a query string and writes the
                        // response straight to path, replacing any existing file.
                        wc.DownloadFile(this.cover_image + "?width=200", path);
                    }
                    catch (Exception ex)
                    {
                        App.Write(ex.Message);
                        // On any download error, the message is logged and an empty path is
                        // returned instead of throwing.
                        path = string.Empty;
                    }
                }
                else
                    path = string.Empty;
            }
            return path;
        }

        [Ignore]
        public string JsonPath
        {
            get
            {
                // Builds GeoPath/routes/<id>/<ResourceFolder>/<JsonFolder>. Unlike HomePath, it
                // does not create the folder, and it returns an empty string when the folder is
                // absent.
                string sPath = Path.Combine(Calnonia.Core.Utility.GeoPath, "routes", this.id.ToString(), Constants.ResourceFolder);
                sPath = Path.Combine(sPath, Constants.JsonFolder);
                return (Directory.Exists(sPath)) ? sPath : string.Empty;
            }
        }

        [Ignore]
        public string HomePath
        {
            get
            {
                string sPath = Path.Combine(Calnonia.Core.Utility.GeoPath, "routes", this.id.ToString());
                // Creates the route folder on first use, so reading HomePath, and therefore
                // ImagePath or ResourcePath, has a side effect on disk.
                if (!Directory.Exists(sPath))
                    Directory.CreateDirectory(sPath);
                return sPath;
            }
        }

        public double GetDistanceMetres(double lng, double lat)
        {
            // Starts at 1,000,000 km, so a failed parse returns 1,000,000,000 metres, far beyond
            // any real distance, instead of throwing.
            double dist = 1000000;
        try
        {
            // The stored coordinates use a dot, whatever the device culture.
            double dlat = this.ToRad(lat - double.Parse(start_pt_lat, CultureInfo.InvariantCulture)); //distance between latitudes
            double dlon = this.ToRad(lng - double.Parse(start_pt_lng, CultureInfo.InvariantCulture)); //distance between longitudes
            double a, c;
            // Haversine formula: a is the squared half-chord between the two points and c is the
            // angular distance in radians. For example, start 0,0 and point lat 1, lng 0 give dlat
            // ≈ 0.017453, a ≈ 7.615e-5, c ≈ 0.017453 and dist ≈ 111.19 km, which is returned as
            // about 111195 metres.
            a = Math.Pow(Math.Sin(dlat / 2), 2) + Math.Cos(this.ToRad(double.Parse(start_pt_lat, CultureInfo.InvariantCulture))) * Math.Cos(this.ToRad(lat)) * Math.Pow(Math.Sin(dlon / 2), 2);
            c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            dist = 6371 * c; // 6371 == earth's radius in km;
        }
        catch
        {
            //ignore
        }
            // Converts kilometres to metres; the fallback value is scaled the same way.
            return dist * 1000;
        }

        private double ToRad(double input)
        {
            // converts numeric degrees to radians
            return input * Math.PI / 180;
        }

        [Ignore]
        public string ResourcePath
        {
            get
            {
                // This path sits under HomePath, so reading it creates the route folder but not
                // the resource folder.
                return Path.Combine(this.HomePath, Constants.ResourceFolder);
            }
        }

        /// <summary>
        /// Reads the saved JSON text for type T from JsonPath, where Chapter, Route, Waypoints,
        /// Feature and Promos each map to their own file constant. Any other T, or a missing file,
        /// yields an empty string, so an empty result means no data rather than an error.
        /// </summary>
        public string  GetJSON<T>()
        {
            var _json = string.Empty;
            if (typeof(T) == typeof(Chapter))
            {
                if (File.Exists(Path.Combine(this.JsonPath, Constants.JSONChapters)))
                    _json = File.ReadAllText(Path.Combine(this.JsonPath, Constants.JSONChapters));
            }
            else if (typeof(T) == typeof(Route))
            {
                if (File.Exists(Path.Combine(this.JsonPath, Constants.JSONRoute)))
                    _json = File.ReadAllText(Path.Combine(this.JsonPath, Constants.JSONRoute));
            }
            else if (typeof(T) == typeof(Waypoints))
            {
                if (File.Exists(Path.Combine(this.JsonPath, Constants.JSONWaypoints)))
                    _json = File.ReadAllText(Path.Combine(this.JsonPath, Constants.JSONWaypoints));
            }
            else if (typeof(T) == typeof(Feature))
            {
                if (File.Exists(Path.Combine(this.JsonPath, Constants.JSONFeatures)))
                    _json = File.ReadAllText(Path.Combine(this.JsonPath, Constants.JSONFeatures));
            }
            else if (typeof(T) == typeof(Promos))
            {
                if (File.Exists(Path.Combine(this.JsonPath, Constants.JSONPromos)))
                    _json = File.ReadAllText(Path.Combine(this.JsonPath, Constants.JSONPromos));
            }

            return _json;
        }

        public IEnumerable<Chapter> GetChapters()
        {
            // Delegates to DataManager with this route's id; the JSON chapter file is not read
            // here.
            return DataManager.GetChaptersForRoute(this.id);
        }

        /// <summary>
        /// Fetches the publisher's full route list on every call and compares only the published
        /// stamp of the entry with the same id.
        /// </summary>
        public bool NewVersionAvailable()
        {
            bool _new = false;
            // Cleared first, so a result from an earlier check cannot be applied by UpdateRoute
            // after this call finds nothing new or fails.
            this.UpdatedRoute = null;
            try
            {
                Calnonia.API.Calnonia api = new Calnonia.API.Calnonia();
                var _rts = api.GetAPIResponse<List<Routes>>(string.Format(Constants.APIBaseRoutes, ClientConstants.APIBasePublisherId),false);
                // If the route is no longer listed, r is null and the method returns false.
                Routes r = _rts.Where(rt => rt.id == this.id).FirstOrDefault();
                if (r != null)
                    _new = r.published != this.published;
                if (_new)
                    this.UpdatedRoute = r;
            }
            catch (Exception ex)
            {
                // Network or parse failures are logged and reported as no new version, with
                // UpdatedRoute left null.
                App.Write(ex.Message);
            }
            return _new;
        }

        /// <summary>
        /// Fetches the same route list but copies only published, so a later NewVersionAvailable
        /// sees no difference while the other fields keep their current values.
        /// </summary>
        public void UpdatePublished()
        {
            try
            {
                Calnonia.API.Calnonia api = new Calnonia.API.Calnonia();
                var _rts = api.GetAPIResponse<List<Routes>>(string.Format(Constants.APIBaseRoutes, ClientConstants.APIBasePublisherId),false);
                Routes r = _rts.Where(rt => rt.id == this.id).FirstOrDefault();
                if (r != null)
                    this.published = r.published;
            }
            catch (Exception ex)
            {
                App.Write(ex.Message);
            }
        }

        /// <summary>
        /// Has an effect only after NewVersionAvailable has returned true. Copies the listing
        /// fields from UpdatedRoute and stamps lastupdate. Fields not assigned here, such as
        /// category, has_chapters, available and the start point, keep their values, and
        /// UpdatedRoute itself is not cleared.
        /// </summary>
        public void UpdateRoute()
        {
            if (this.UpdatedRoute != null)
            {
                try
                {
                    this.cover_image = this.UpdatedRoute.cover_image;
                    this.difficulty = this.UpdatedRoute.difficulty;
                    this.length = this.UpdatedRoute.length;
                    this.duration = this.UpdatedRoute.duration;
                    this.filesize = this.UpdatedRoute.filesize;
                    this.name = this.UpdatedRoute.name;
                    this.published = this.UpdatedRoute.published;
                    this.url = this.UpdatedRoute.url;
                    this.user_rating = this.UpdatedRoute.user_rating;
                    // Uses the device's local time, not a value from the server.
                    this.lastupdate = DateTime.Now;
                    this.weatheram = this.UpdatedRoute.weatheram;
                    this.weatherpm = this.UpdatedRoute.weatherpm;
                    this.trail_language = this.UpdatedRoute.trail_language;
                    this.RouteUpdated = true;
                }
                catch
                { }
            }
        }

        #endregion

    }
}
