/*
 * Holds process-wide state as static properties: the selected route, language, region and locale,
 * map server and tile settings, coordinates, and per-item counters and played-audio lists. Any
 * code can read or write them, so values persist across screens until overwritten.
 */
using System;
using System.Collections.Generic;
using Calnonia.BL;
using Java.Util;

namespace Calnonia
{
    public static class App
    {
        /// <summary>
        /// Only GeoArray is created here; the dictionaries and lists start null, so reading them
        /// before assignment yields null.
        /// </summary>
        static App()
        {
            GeoArray = new List<String>();
        }

        public static Routes SelectedRoute { get; set; }
        public static String SecondLanguageCode { get; set; }
        public static String ISORegionCode { get; set; }
        public static List<String> GeoArray { get; set; }
        public static bool showMapKey {get;set;}
        public static Dictionary<int,int> ChaptersShown {get;set;}
        public static Dictionary<int,int> WaypointsShown {get;set;}
        public static Dictionary<int,int> FeaturesShown { get; set; }
        public static List<int> WaypointAudioPlayed1 {get;set;}
        public static List<int> WaypointAudioPlayed2 {get;set;}
        public static List<int> WaypointAudioPlayed3 {get;set;}
        public static double lng {get;set;}
        public static double lat {get;set;}
        public static String MapServer { get; set; }
        public static String MapTileExtension { get; set; }
        public static String MapTileDir { get; set; }
        public static bool MapRefresh { get; set; }
        public static Locale CustomLocale { get; set; }

        /// <summary>
        /// The body is empty, so messages passed here, such as Utility's error text, are discarded.
        /// </summary>
        public static void Write(string message)
        {
        }
    }

}
