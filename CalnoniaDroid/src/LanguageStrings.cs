/*
 * Gathers a fixed set of UI labels from the app's string resources and turns them into one JSON
 * object. The constructor reads every label at once through the application context, so no
 * activity is needed and the values reflect the locale at that moment. jsonOut builds a fresh
 * instance and serializes it, so callers never hold stale text.
 */
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using Java.Lang;
using Calnonia.BL.Managers;
using System;
using Calnonia.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace Calnonia.Droid
{
    /// <summary>
    /// Localized labels passed to the page's populate function as one JSON object. Property names
    /// become the JSON keys the page scripts read.
    /// </summary>
    public class LanguageStrings
    {

        public LanguageStrings()
        {
            // Each lookup throws if its resource id is missing from the build, which fails the
            // whole object and so the call to jsonOut.
            playAudio = Android.App.Application.Context.Resources.GetString(Resource.String.RoutePlayAudio);
            stopAudio = Android.App.Application.Context.Resources.GetString(Resource.String.RouteStopAudio);
            goButtonName = Android.App.Application.Context.Resources.GetString(Resource.String.RouteSlideToStartMessage);
            duration = Android.App.Application.Context.Resources.GetString(Resource.String.JSDuration);
            trailType = Android.App.Application.Context.Resources.GetString(Resource.String.TrailType);
            miles = Android.App.Application.Context.Resources.GetString(Resource.String.JSMiles);
            // Reads the same resource as goButtonName.
            slideToStart = Android.App.Application.Context.Resources.GetString(Resource.String.RouteSlideToStartMessage);
            inward = Android.App.Application.Context.Resources.GetString(Resource.String.TrailTypeInward);
            outward = Android.App.Application.Context.Resources.GetString(Resource.String.TrailTypeOutward);
            download = Android.App.Application.Context.Resources.GetString(Resource.String.TrailDownload);
            rating = Android.App.Application.Context.Resources.GetString(Resource.String.TrailRating);
            minutes = Android.App.Application.Context.Resources.GetString(Resource.String.JSMins);
          
        }

        /// <summary>
        /// The serializer writes these public properties. A property added here without an
        /// assignment in the constructor would appear in the JSON as null.
        /// </summary>
        public string stopAudio { get; set; }
        public string playAudio { get; set; }

        public string goButtonName { get; set; }

        public string duration { get; set; }
        public string trailType { get; set; }
        public string miles { get; set; }
        public string slideToStart { get; set; }
        public string inward { get; set; }
        public string outward { get; set; }
        public string minutes { get; set; }
        public string download { get; set; }
        public string rating { get; set; }

        /// <summary>
        /// A new instance each call, so the labels follow whatever locale the resources currently
        /// resolve to.
        /// </summary>
        static public string jsonOut()
        {
            // Default serializer settings keep names exactly as declared, so keys come out as
            // "playAudio", "goButtonName" and so on, with the same case the page scripts must use.
            return JsonConvert.SerializeObject(new LanguageStrings());
        }
        
    }
}
