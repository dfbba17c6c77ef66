using System;

namespace Calnonia.Core
{
    /// <summary>
    /// The publisher's own settings for this build of the app.
    /// </summary>
    public static class ClientConstants
    {
        public static readonly int APIBasePublisherId = 1;
        public static readonly string RouteHomeFolder = "Calnonia";
        // Minutes between refreshes of the route list from the server.
        public static readonly int RouteListRefreshInterval = 60;

        public static readonly string appTitle = "Calnonia";
        public static readonly string headerbg = "#d8210e";
        public static readonly string titlecolor = "#ffffff";

        // Distances in metres at which the three direction clips play; 1 > 2 > 3 > 0.
        public static readonly double AudioAlertDistance1 = 60;
        public static readonly double AudioAlertDistance2 = 30;
        public static readonly double AudioAlertDistance3 = 10;

        // How many times a popup shows for one item.
        public static readonly int WaypointPopUpNumber = 2;
        public static readonly int FeaturePopUpNumber = 2;
        public static readonly int NoOfWaypointImages = 2;

        // Values of the map setting, in the order of the settings list.
        public enum MapSetting { bestAvailable = 0, standardMaps = 1 }

        // Drawer a screen opens with: 0 is the main menu, others the map menu.
        public enum ActionBarNavigationMode { ViewSettings = 0, ViewFeatures = 1 }
    }
}
