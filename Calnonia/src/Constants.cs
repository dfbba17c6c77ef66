/*
 * Holds the app's fixed configuration as static fields: server API path templates, map tile
 * sources and cache folder names, share and about links, error codes, font sizes, message keys,
 * the layout of downloaded route content, local HTML page paths and HTML layout templates. The API
 * paths, share links and layouts are string.Format templates whose placeholders callers fill per
 * request or page. Most fields are readonly and set once when the type is first touched; the API
 * base URL is read from an environment variable at that moment, with a built-in fallback when it
 * is unset.
 */
using System;
using Android.OS;

namespace Calnonia
{
    /// <summary>
    /// No instance state: apart from the empty constructor, the members are static fields and one
    /// nested enum, so creating an instance adds nothing.
    /// </summary>
    public class Constants
    {
        public Constants()
        {

        }

        //The following min and max dates are the date of the most recent released version
        //They are used for admob to return users that we know for sure have that version
        //They will need updating whenever a new release is sumbitted
        public static DateTime StartDateMin = new DateTime(2012, 2, 27, 0, 0, 0);
        /// <summary>
        /// The upper bound is the last second of its day, so a time compared against it counts that
        /// whole day as inside the range.
        /// </summary>
        public static DateTime EndDateMax = new DateTime(2012, 3, 1, 23, 59, 59);

        // Addresses for server resources
        public static readonly string APIBaseUrl = System.Environment.GetEnvironmentVariable("CALNONIA_API_URL") ?? "https://api.mapmaker.example";
        /// <summary>
        /// Each path starts with a slash and carries string.Format placeholders, so a call needs at
        /// least as many arguments as its highest index plus one; this one needs one, and the
        /// two-placeholder paths such as APIBaseRouteFeatures need two.
        /// </summary>
        public static readonly string APIBaseRegsiter = "/api/registerdevice/{0}/";
        public static readonly string APIBaseAnonRoute = "/api/anon_route/{0}/";
        public static readonly string APIBaseAnonRouteWaypoints = "/api/anon_route_waypoints/{0}/";
        public static readonly string APIBaseAnonRouteFeatures = "/api/anon_route_features/{0}/";
        public static readonly string APIBaseAnonRoutePromos = "/api/anon_route_promos/{0}/";
        public static readonly string APIBaseGetAuthor = "/api/get_author/{0}/";
        public static readonly string APIBaseRoute = "/api/route/{0}/";
        public static readonly string APIBaseRoutes = "/api/routes/{0}/";
        /// <summary>
        /// The as_points query flag is part of the template, so callers only fill {0}.
        /// </summary>
        public static readonly string APIBaseRoutesAsPoints = "/api/anon_routes/{0}/?as_points";
        public static readonly string APIBaseRouteFeatures = "/api/routefeature/{0}/{1}/";
        public static readonly string APIBaseRouteActivePromos = "/api/routeactivepromos/{0}/";
        public static readonly string APIBaseRoutePromo = "/api/routepromo/{0}/";
        public static readonly string APIBaseRouteWaypoint = "/api/routewaypoint/{0}/{1}/";
        public static readonly string APIBaseRouteCommercialFeature = "/api/commercial_feature/{0}/{1}/";
        public static readonly string APIBaseRouteContent = "/api/routecontent/{0}/{1}/";
        public static readonly string APIBaseRouteContentList = "/api/routecontentlist/{0}/{1}/";
        public static readonly string APIBaseRouteRating = "/api/routerating/{0}/";
        /// <summary>
        /// This path has no placeholder and can be used without string.Format.
        /// </summary>
        public static readonly string APIBaseReportObstacle = "/api/reportobstacle/";
        public static readonly string APIBasePubLangs = "/api/publisherlangs/{0}/";
        public static readonly string APIBasePublisherHomepages = "/api/publisherhomepage/{0}/";
        public static readonly string APIBaseDeviceAnalytics = "/api/device_analytics/{0}/{1}/";
        public static readonly int APITimeout = 10000; //10 second default timeout for API calls
        /// <summary>
        /// Read when APIBaseRouteSearchNear is initialised below; static field initialisers run in
        /// text order, so this field must stay above it or the query would get 0.
        /// </summary>
        public static readonly int APIBaseRouteSearchDistance = 25; //25 miles default for nearby search

        //The route wide search param (APIBaseRouteSearch) has a search string as {1} whereas the nearby search parameter  (APIBaseRouteSearchNear) also has longitude as {3} and latitude as {4}
        public static readonly string APIBaseRouteSearch = "/api/routes/{0}/?search&searchtext={1}";
        /// <summary>
        /// The distance is concatenated once at type initialisation, not formatted per call.
        /// Because {4} is referenced, the argument array needs at least five entries even though no
        /// {2} appears, so whatever is passed third is ignored.
        /// </summary>
        public static readonly string APIBaseRouteSearchNear = "/api/routes/{0}/?search&searchtext={1}&distance=" + APIBaseRouteSearchDistance + "&longitude={3}&latitude={4}";

        //Device to server authentication
        public static readonly string APIBaseUsername = "webuser";
        public static readonly string APIBasePassword = "YOUR_API_PASSWORD";
        public static readonly string APIUserAgent = "Calnonia.Touch";

        // Database version
        public static readonly int DBVersion = 1;

        // Javascript code for map. 
        public static readonly string LeafletBaseLayerContoured = "http://tiles.mapmaker.example/tiles/tiles.py/contour1ljpg/";
        /// <summary>
        /// Each base layer URL has its own tile extension: the contoured layer pairs with .jpg and
        /// the standard layer with .png.
        /// </summary>
        public static readonly string LeafletBaseLayerContouredExtension = ".jpg";
        public static readonly string LeafletBaseLayerStandard = "http://maps.mapmaker.example/tiles/";
        public static readonly string LeafletBaseLayerStandardExtension = ".png";

        //tile cache directorys
        public static readonly string LeafletMapTileDirStandard = "maptiles";
        /// <summary>
        /// Directory names carry no separators, so each joins onto a base folder as a single level.
        /// </summary>
        public static readonly string LeafletMapTileDirContoured = "maptilescontoured";
        public static readonly string LeafletMapTileDirRoute = "routemaptiles";
        

        //About Page URLs
        public static readonly string AboutFacebook = "http://www.facebook.com/pages/mapmaker";
        public static readonly string AboutMailto = "calnonia@mapmaker.example";
        public static readonly string AboutTwitterURL = "http://www.twitter.com/mapmaker";
        public static readonly string AboutUrl = "http://www.mapmaker.example/calnonia";
        /// <summary>
        /// {1} appears twice, so the same title text fills both the title and the summary;
        /// string.Format inserts values as given, with no URL encoding.
        /// </summary>
        public static readonly string FacebookPOST = "https://www.facebook.com/sharer/sharer.php?m2w&s=100&p[url]={0}&p[title]={1}&p[summary]={1}";
        /// <summary>
        /// A single placeholder takes the whole tweet text.
        /// </summary>
        public static readonly string TwitterPOST = "https://twitter.com/intent/tweet?text={0}";
        
        //RSS Feeds and other URI's
        public static readonly string RSSUrl = "http://calnonia.mapmaker.example/rss/";
        /// <summary>
        /// The file name is kept apart from the feed URL so it can be used on its own.
        /// </summary>
        public static readonly string RSSFile = "news.xml";

        //Error Codes
        public static readonly int ERR_REG_NOCONNECTION = 1;
        /// <summary>
        /// Error codes are distinct integers; 999 sits well apart from the small sequential codes.
        /// </summary>
        public static readonly int ERR_UNEXPECTED_RESPONSE = 2;
        public static readonly int ERR_UNKNOWN = 999;

        //Font Size Setup
        public static readonly float Font16pt = 22;
        public static readonly float Font10_5pt = 14;
        public static readonly float Font10pt = 13;
        public static readonly float Font9pt = 12;
        public static readonly float Font7_5pt = 10;

        // Standard names for messages passed between viewcontrollers
        public static readonly string SegueLoaded = "SegueLoaded";
        /// <summary>
        /// Each value equals its field name, so a key compared as text matches only the constant of
        /// the same name.
        /// </summary>
        public static readonly string SegueViewRoute = "SegueViewRoute";
        public static readonly string SegueViewRouteFromFave = "SegueViewRouteFromFave";
        public static readonly string SegueSearch = "SegueSearch";
        public static readonly string SegueViewMapFromRoute = "SegueViewMapFromRoute";
        public static readonly string SegueViewList = "SegueViewList";
        public static readonly string SegueListDetail = "SegueListDetail";
        public static readonly string SegueOverlayItemDetail = "SegueOverlayItemDetail";
        public static readonly string SegueReturnFromSearch = "SegueReturnFromSearch";

        // How the files are layout in the OEBPS folder of the download
        public static readonly string ResourceFolder = "OEBPS";
        /// <summary>
        /// File names carry no directory part; they are the names inside the json folder of the
        /// downloaded layout.
        /// </summary>
        public static readonly string JsonFolder = "json";
        public static readonly string JSONChapters = "chapters.json";
        public static readonly string JSONChaptersGeo = "chapters_geo.json";
        public static readonly string JSONFeatures = "features.json";
        public static readonly string JSONQuestions = "quizzes.json";
        public static readonly string JSONAudio = "audio.json";
        public static readonly string JSONPromos = "promotions.json";
        public static readonly string JSONRoute = "route.json";
        public static readonly string JSONWaypoints = "waypoints.json";
        public static readonly string JSONBeacons = "beacons.json";
        public static readonly string HTMLTitle = "title.html";   // Calnonia homepage required block of html to show 
        public static readonly string HTMLCover = "cover.html";   // Publisher homepage, not required, not used downloaded
        public static readonly string HTMLFrontice = "frontice.html";   // additional info to be shown in menus, not required, not used downloaded
        
        // Social Service Variables
        public static readonly bool SocialUseOpenURLs = false;
        public static readonly string SocialFacebookAppID = "put your app id in here and set the SocalUseOpenURL's to false";
        public static readonly string SocialFacebookRedirect = "http://dev.facebook.com/com.mapmaker.calnonia/";
        public static readonly string SocialTwitterKey = "22222";
        public static readonly string SocialTwitterSecret = "222222";

        // Leaflet map placeholder  
        public static readonly string OpenlayersEntryPoint = "www/index.html";
        /// <summary>
        /// Entry points are relative paths under www, not absolute locations.
        /// </summary>
        public static readonly string LeafletEntryPoint = "www/MapLeaflet.html";
        public static readonly string MapTrailListEntryPoint = "www/MapLeafletTrailList.html";
        
        // HTML Home page placeholder  
        public static readonly string RouteHomepage = "www/RouteHome.html";
        public static readonly string Homepage = "www/Homepage.html";
        public static readonly string ChapterHomepage = "www/ChapterDetail.html";
        public static readonly string WaypointHomepage = "www/WaypointDetail.html";
        public static readonly string PromoHomepage = "www/PromoDetail.html";
        public static readonly string FeatureHomepage = "www/FeatureDetail.html";
              
        // Layout constants
        public static readonly int OverlayMaxWords = 25;   
        /// <summary>
        /// Limits are counted in words, not characters.
        /// </summary>
        public static readonly int CellMaxWords = 25;
        public static readonly string InfoAbout = "www/about.html";
        public static readonly string InfoPrivacy = "www/privacy.html";
        public static readonly string InfoHelp = "www/help.html";
        public static readonly string InfoTerms = "www/terms.html";
        public static readonly string InfoAdvice = "www/advice.html";

        //Not implemented on Android
        public static readonly string LayoutCellBody = "<html><style>body{{font-family:helvetica;font-size:10pt;}}</style></head><body>{0}</body></html>";

        // Not Yet Implemented on Android
        public static readonly string LayoutOverlayBody = "<html><style>body{{font-family:helvetica;font-size:10pt;overflow:hidden;text-overflow:ellipsis;}}</style></head><body>{0}</body></html>";
        /// <summary>
        /// Four placeholders in order: title, extra head markup, attributes inside the body tag,
        /// and body content.
        /// </summary>
        public static readonly string LayoutNoImageDetail = "<html><head><title>{0}</title>{1}</head><body {2}>{3}</body></html>";
        /// <summary>
        /// Nine placeholders, {0} to {8}. Literal CSS braces are doubled so string.Format emits
        /// single braces; any new style rule must double them too or formatting throws
        /// FormatException.
        /// </summary>
        public static readonly string LayoutWithImageDetail = "<html><head><title>{0}</title>{1}<style>body {{font-family:helvetica;}}</style></head><body {2} style='margin:0; padding:0;background: #4D4F51;'><div style='margin: 0 0 0 0px; padding: 20px 5px 5px 5px;'><span style='color:#fff; font-size: 22px; font-weight: bold;'>{3}</span><p style='color:#fff;'>{4}</p><br/>{5}<br/>{6}{7}</div><div style='padding:7px;'><div class='features-div' style='background: #4D4F51; color: #afafaf; font-family:helvetica; margin: 0 auto; text-align: left;'><div style='float: left; width: 100%; background: transparent; margin-bottom: 30px; color: #fff;'>{8}</div></div></body></html>";
        /// <summary>
        /// Seven placeholders: {3} becomes the image src and {5} fills the centred box.
        /// </summary>
        public static readonly string LayoutPromo = "<html><head><title>{0}</title>{1} <style>a {{color: #63C2CB;}}</style></head><body {2} style='margin:0; padding:0;background: #4D4F51;'><div style='padding:7px;'><div class='features-div' style='background: #4D4F51; color: #afafaf; font-family:helvetica; margin: 0 auto; text-align: left;'><div style='float: left; width: 100%; background: transparent; margin-bottom: 30px;'><img src='{3}' width='100%'></div><div style='margin: 0 0 0 0px;padding: 0 5px 5px 5px;'><span style='color:#fff; font-size: 22px; font-weight: bold;'>{4}</span><div style='text-align: center; background: #333333; border-radius: 5px; padding: 10px 10px 10px 10px; margin: 20px 0 20px 0;'>{5}</span></div>{6}</div></div></div></body></html>";
        /// <summary>
        /// These templates are empty, so formatting them gives an empty string whatever arguments
        /// are passed.
        /// </summary>
        public static readonly string LayoutPromoDetail = string.Empty;
        public static readonly string LayoutChapterDetail = string.Empty;
        public static readonly string LayoutFeatureDetail = string.Empty;

        // Theme/Colors
        public static readonly string ThemeHeaderColor = "#d8210e";
        /// <summary>
        /// Colours are CSS-style hex strings, not integers.
        /// </summary>
        public static readonly string ThemeFooterColor = "#000000";
        public static readonly string ThemeDefaultBackground = "#0a0405";

        //Refreshrates
        public static readonly int RouteListRefreshInterval = 0;
        public static readonly int RouteDetailRefreshInterval = 0;

        //Beacon Settings
        public static readonly bool enableDirectionAudio = true;
        /// <summary>
        /// A single fixed id, so every use refers to the same notification slot.
        /// </summary>
        public static readonly int BEACON_NOTIFICATION_ID = 123321;

        // Social networks as the share analytics number them
        public enum AnalyticsSocial { fb = 1, tw = 2 }

        // How many times a chapter popup shows
        public static readonly int ChapterPopUpNumber = 2;

    }
}
