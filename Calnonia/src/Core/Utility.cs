/*
 * Static helpers for the Android app: date differences by a named unit, the external-storage route
 * folder, language and region setup stored on App, text truncation, a connectivity check, settings
 * and publisher-homepage lookups, and GeoJSON reshaping from files. setLocale writes
 * App.SecondLanguageCode, App.ISORegionCode and App.CustomLocale, and GetISORegionCode later reads
 * the region back with GBR as its fallback. Failures in the folder, locale and GeoJSON helpers are
 * caught, passed to App.Write and turned into defaults or empty strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Android.Widget;
using Android.Content;


using Calnonia.BL.Managers;
using Calnonia.BL;
using System.Globalization;
using System.Threading;
using Android.Media;
using Android.Net;
using Newtonsoft.Json.Linq;
using Android.OS;
using NetTopologySuite.IO;

namespace Calnonia.Core
{
    public class Utility
    {

        public Utility()
        {
        }

       
        /// <summary>
        /// DatePart is trimmed and matched case-insensitively. Year, quarter and month count
        /// calendar boundaries crossed using the current culture's calendar. Day through
        /// millisecond truncate the elapsed TimeSpan, so going from the last day of one year to the
        /// first of the next gives 1 for year but 0 for week.
        /// </summary>
        public static long DateDiff(DateTime StartDate, DateTime EndDate, string DatePart)
        {
            long lngDateDiffValue = 0;

            Calendar cal = Thread.CurrentThread.CurrentCulture.Calendar;
            // The tick difference is negative when EndDate is earlier, and the casts below
            // truncate toward zero, so -1.5 days gives -1.
            TimeSpan ts = new TimeSpan(EndDate.Ticks - StartDate.Ticks);

            switch (DatePart.ToLower().Trim())
            {
                case "year":
                case "yy":
                case "yyyy":
                    lngDateDiffValue = cal.GetYear(EndDate) - cal.GetYear(StartDate);
                    break;
                case "quarter":
                case "qq":
                case "q":
                    // Months 1 to 3 map to quarter index 0 and months 4 to 6 to index 1, so March
                    // to April of the same year gives 0*4 + 1 - 0 = 1.
                    lngDateDiffValue = ((cal.GetYear(EndDate) - cal.GetYear(StartDate)) * 4) + ((cal.GetMonth(EndDate) - 1) / 3) - ((cal.GetMonth(StartDate) - 1) / 3);
                    break;
                case "month":
                case "mm":
                case "m":
                    // Day of month is ignored: the 31st of one month to the 1st of the next counts
                    // as 1.
                    lngDateDiffValue = ((cal.GetYear(EndDate) - cal.GetYear(StartDate)) * 12) + cal.GetMonth(EndDate) - cal.GetMonth(StartDate);
                    break;
                case "day":
                case "d":
                case "dd":
                    lngDateDiffValue = (long)ts.TotalDays;
                    break;
                case "week":
                case "wk":
                case "ww":
                    // Weeks truncate, so 13 days gives 13/7 = 1.857, which becomes 1.
                    lngDateDiffValue = (long)(ts.TotalDays / 7);
                    break;
                case "hour":
                case "hh":
                    lngDateDiffValue = (long)ts.TotalHours;
                    break;
                case "minute":
                case "mi":
                case "n":
                    lngDateDiffValue = (long)ts.TotalMinutes;
                    break;
                case "second":
                case "ss":
                case "s":
                    lngDateDiffValue = (long)ts.TotalSeconds;
                    break;
                case "millisecond":
                case "ms":
                    lngDateDiffValue = (long)ts.TotalMilliseconds;
                    break;
                default:
                    throw new Exception(string.Format("DatePart \"{0}\" is unknown", DatePart));
            }



            return (lngDateDiffValue);
        }

       
        /// <summary>
        /// Evaluated on every read: it builds the route folder path under external storage and
        /// creates the folder if it is absent, returning an empty string if creation throws.
        /// </summary>
        public static string GeoPath
        {
            get
            {

                String sdPath = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                String dirPath = Path.Combine(sdPath, ClientConstants.RouteHomeFolder);
                if (!Directory.Exists(dirPath))
                {
                    try
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    catch (Exception e)
                    {
                        App.Write(e.Message);
                        return string.Empty;
                    }
                }



                // Unlike the directory step, this runs outside the try, so an IO failure here
                // reaches the caller. File.Create returns an open stream, which Close releases.
                if (!File.Exists(dirPath + "/.nomedia"))
                {
                    //the file doesnt exist so its created so it wont show in the ANDROID gallery ;)
                    File.Create(dirPath + "/.nomedia").Close();
                }
                
                return dirPath;
            }
        }

        


        /// <summary>
        /// Sets the defaults first (sequence 0, GBR, system locale), so they stand whenever the
        /// own-language setting is off. When it is on, a Language value of "1" selects CYM with a
        /// cy-GB locale, and anything else selects the current region's three-letter code; that
        /// code then looks up the publisher language, whose sequence becomes SecondLanguageCode.
        /// </summary>
        public static void setLocale()
        {
            string locale = String.Empty;

            try
            {
                App.SecondLanguageCode = "0";
                App.ISORegionCode = "GBR";
                App.CustomLocale = Android.Content.Res.Resources.System.Configuration.Locale;

                Settings settings = SettingsManager.GetSettings();

                if (settings.AllowOwnLanguage == 1)
                {
                    //We need the 2nd language. We might have stored its ID as a setting, but for now we will recognise the phone is set to welsh
                    if (settings.Language == "1")
                    {
                        locale = "CYM";
                        App.CustomLocale = new Java.Util.Locale("cy", "GB");
                    }
                    else
                    {
                        // RegionInfo.CurrentRegion follows the .NET current culture, while
                        // CustomLocale comes from Android's system configuration.
                        locale = System.Globalization.RegionInfo.CurrentRegion.ThreeLetterISORegionName;
                        App.CustomLocale = Android.Content.Res.Resources.System.Configuration.Locale;
                    }


                    //while only have 2 languages, and know that we have the 2nd (unless its missing as we support the english join), then just hard code this.
                    //When we have more, we will pick up the locale and somehow match it to an entry from publisher languages and store it.
                    //Then retrieve the sequence we already know and use that

                    PublisherLanguage pubLang = PublisherLanguageManager.GetPublisherLanguageBy3DigitCode(locale);

                    // The region code is stored only after the sequence is read, so a throw here
                    // never leaves a new region paired with the old sequence.
                    App.SecondLanguageCode = pubLang.sequence.ToString();
                    App.ISORegionCode = locale;


                    
                }

            }
            catch (Exception ex)
            {
                // CustomLocale is not reset here, so it keeps any value set before the exception,
                // for example cy-GB if the CYM lookup threw.
                App.Write("Problem Setting Localisation" + ex.Message);
                App.ISORegionCode = "GBR";
                App.SecondLanguageCode = "0";
            }

        }

        /// <summary>
        /// Only a value exactly three characters long after trimming is accepted; null, blank or a
        /// two-letter code such as GB yields GBR.
        /// </summary>
        public static string GetISORegionCode()
        {
            string locale = "GBR";

            if ((App.ISORegionCode != null) && (App.ISORegionCode.Trim().Length == 3))
            {
                locale = App.ISORegionCode.Trim();
            }

            return locale;
        }

        /// <summary>
        /// Returns the key unchanged.
        /// </summary>
        public static string GetTranslation(string Key)
        {
            return Key;
        }

        

        /// <summary>
        /// System.Uri throws for a relative or malformed URL; for an absolute one, LocalPath drops
        /// the query, so a path ending in /tiles/a.png followed by ?x=1 gives a.png.
        /// </summary>
        public static String GetURLFilename(String URL)
        {
            System.Uri uri = new System.Uri(URL);
            return Path.GetFileName(uri.LocalPath);
        }

        /// <summary>
        /// Splits on single spaces, so runs of spaces count as empty words; "a b c d" with 2 words
        /// gives "a b...". The ellipsis is added only when the result is shorter, and a null source
        /// throws.
        /// </summary>
        public static String TruncateString(String source, int words)
        {
            String ret = source;
            if (source.Split(' ').Length > words)
            {
                ret = String.Join(" ", source.Split(' '), 0, words);
            }
            if (ret.Length < source.Length)
            {
                ret += "...";
            }
            return ret;
        }

        
        /// <summary>
        /// Returns false when there is no active network or it is not connected; reading it needs
        /// the network-state permission.
        /// </summary>
        public static bool isNetworkAvailable(Context context)
        {
            ConnectivityManager connectivityManager
                  = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
            NetworkInfo activeNetworkInfo = connectivityManager.ActiveNetworkInfo;
            return activeNetworkInfo != null && activeNetworkInfo.IsConnected;
        }

        enum PreferedActivities { All = 0, Walks, HorseRiding, Cycling };
        /// <summary>
        /// C# allows casting any int to an enum, and ToString then returns the number as text, so 7
        /// gives "7".
        /// </summary>
        public static String preferredActivity(int id)
        {
            return ((PreferedActivities)id).ToString();
        }

        public static bool SettingsAgreed()
        {
            Settings settings = SettingsManager.GetSettings();
            return settings.TermsAgreed;
        }

        /// <summary>
        /// Count() enumerates the whole sequence; the result is true when at least one homepage is
        /// returned.
        /// </summary>
        public static bool HomePageExists()
        {
            bool HomePageExists = false;
            IEnumerable<PublisherHomepage> pubHomepage = PublisherHomepageManager.GetPublisherHomepages();

            if (pubHomepage.Count() > 0)
            {
                HomePageExists = true;
            }

            return HomePageExists;
        }

        /// <summary>
        /// Rebuilds each feature with only its geometry and properties, dropping any other members
        /// such as id or crs. On any error, a missing file included, "" is returned.
        /// </summary>
        public static string NetTopologyFormattedGeoJSONFeatureCollectionString(string jsonFilePath)
        {
            StringBuilder json = new StringBuilder();
            try
            {
                string jsonString = System.IO.File.ReadAllText(jsonFilePath);

                JObject o = JObject.Parse(jsonString);
                json.Append("{\"type\": \"FeatureCollection\", \"features\": [");

                // Re-parsing from text gives a separate array. A missing features member makes
                // GetValue return null, and the ToString call then throws into the catch.
                JArray Features = JArray.Parse(o.GetValue("features").ToString());

                for (int i = 0; i < Features.Count(); i++)
                {

                    json.Append("{\"type\": \"Feature\",");
                    // Feature
                    JObject joFeatures = JObject.Parse(Features[i].ToString());
                    // JToken.ToString writes indented JSON, so only whitespace differs from the
                    // source.
                    json.Append("\"geometry\":" + joFeatures.GetValue("geometry").ToString() + ",");
                    // A comma follows every feature except the last, which keeps the array valid
                    // JSON; with zero features the loop is skipped and an empty FeatureCollection
                    // comes back.
                    if (i == Features.Count() - 1)
                    {
                        json.Append("\"properties\":" + joFeatures.GetValue("properties").ToString() + "}");
                    }
                    else
                    {
                        json.Append("\"properties\":" + joFeatures.GetValue("properties").ToString() + "},");
                    }
                }

                json.Append("]}");

            }
            catch(Exception ex)
            {
                App.Write("An error occured formatteding GeoJSON in Utility.NetTopologyFormattedGeoJSONFeatureCollectionString " + ex.Message);
                // Clearing drops any partly built text, so callers receive either complete JSON or
                // an empty string.
                json.Clear();
            }
            return json.ToString();
        }


        /// <summary>
        /// Same reshaping for a single Feature; a missing geometry or properties member throws and
        /// "" is returned.
        /// </summary>
        public static string NetTopologyFormattedGeoJSONFeatureString(string jsonFilePath)
        {
            StringBuilder json = new StringBuilder();
            try
            {
                string jsonString = System.IO.File.ReadAllText(jsonFilePath);

                JObject o = JObject.Parse(jsonString);

                json.Append("{\"type\": \"Feature\",");
                // Feature
                json.Append("\"geometry\":" + o.GetValue("geometry").ToString() + ",");
                 // Any other top-level members of the source, such as id, are left out.
                 json.Append("\"properties\":" + o.GetValue("properties").ToString());
                json.Append("}");
            }
            catch(Exception ex)
            {
                App.Write("An error occured formatteding GeoJSON in Utility.NetTopologyFormattedGeoJSONFeatureCollectionString " + ex.Message);
                json.Clear();
            }

            return json.ToString();
        }
        
    }
}
