using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.Lang;
using Android.Widget;
using Android.App;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Globalization;
using Android.Graphics;
using Android.Media;
using Calnonia.BL.Managers;
using Android.Content.PM;
using Android.Locations;
using Calnonia.BL;
using Android.Preferences;
using Android.Content.Res;
using Calnonia.Core;

namespace Calnonia.Droid
{
    /// <summary>
    /// Process-wide state and helpers: the shared audio player, image downsampling, package
    /// extraction, route list refresh and map tile choice.
    /// </summary>
    public static class CalnoniaApp
    {
        //app context for managed apps
        public static Context AppContext;

        //locator
        public static GeoLocator Locator;

        //tab display
        public enum TabTypes
        {
            Home,
            Routing
        }

        //tab
        public static TabTypes TabType { get; set; }

        //culture
        public static CultureInfo culture { get; set; }

        //current playing audio
        public static MediaPlayer audioPlayer { get; set; }
        /// <summary>
        /// Id of the feature or chapter whose audio was last started, used to decide whether a new
        /// request restarts playback.
        /// </summary>
        public static int audioFeatureId { get; set; }
    
        /// <summary>
        /// Init location manager
        /// </summary>
        public static void InitLocationManager()
        {
        }      

        /// <summary>
        /// Method to reduce image size of images
        /// </summary>
        /// <param name="options"></param>
        /// <param name="reqWidth"></param>
        /// <param name="reqHeight"></param>
        /// <returns></returns>
        public static int calculateInSampleSize(
    BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            // Worked example: a 4000x3000 image for 1000x1000 gives round(3.0)=3 and round(4.0)=4;
            // the smaller ratio, 3, is chosen so the result stays at least as large as requested
            // in one dimension.
            if (height > reqHeight || width > reqWidth)
            {
                int heightRatio = Convert.ToInt32(System.Math.Round((float)(height) / (float)(reqHeight)));
                int widthRatio = Convert.ToInt32(System.Math.Round((float)(width) / (float)(reqWidth)));

                //use the smaller to get the best resolution

                inSampleSize = heightRatio < widthRatio ? heightRatio : widthRatio;
            }

            return inSampleSize;
        }

        /// <summary>
        /// Method to reduce the size of an image
        /// </summary>
        /// <param name="File"></param>
        /// <param name="reqWidth"></param>
        /// <param name="reqHeight"></param>
        /// <returns></returns>
        public static Bitmap decodeSampledBitmapFromFile(string File,
        int reqWidth, int reqHeight)
        {
            // First decode with inJustDecodeBounds=true to check dimensions
            BitmapFactory.Options options = new BitmapFactory.Options();
            // The first pass reads only the dimensions, so no pixel memory is allocated before the
            // sample size is known.
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(File, options);

            // Calculate inSampleSize
            options.InSampleSize = calculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;
            return BitmapFactory.DecodeFile(File, options);
        }

        public static void stopAudio()
        {
            try
            {
                if (audioPlayer != null)
                {
                    if (audioPlayer.IsPlaying)
                    {
                    audioPlayer.Stop();
                }
            }
            }
            catch (System.Exception e)
            {
                App.Write("Audio Player Stopped method issue"+e.Message);
            }
        }


        /// <summary>
        /// Plays the audio of a feature or chapter; a different id forces a restart, while the same
        /// id only restarts if blnStop is set or nothing is playing.
        /// </summary>
        public static void playAudio(int featureid,string type, bool blnStop)
        {
            Audio audio = null;

            try
            {
                
                if (audioPlayer == null)
                {
                    audioPlayer = new MediaPlayer();
                }    
            
                if (featureid != audioFeatureId)
                {
                    blnStop = true;                    
                }

                if(blnStop || (!audioPlayer.IsPlaying)){

            
                    // Any type other than "feature" or "chapter" leaves audio null, and nothing is
                    // played.
                    if (type == "feature")
                    {
                        audio = Calnonia.BL.Managers.AudioManager.GetAudioForFeature(featureid);
                    }
                    else if (type == "chapter")
                    {
                        audio = Calnonia.BL.Managers.AudioManager.GetAudioForChapter(featureid);
                    }

                    if(audio != null){

                        // Audio files are read from the selected route's resource folder, under
                        // its audio subfolder.
                        var filepath = System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder, "audio/" + audio.filename);
            
                        var fis = new Java.IO.FileInputStream(@filepath);
                        audioFeatureId = featureid;

                        if (audioPlayer.IsPlaying)
                        {
                            audioPlayer.Stop();
                            audioPlayer.Reset();
                        }

                        // A fresh player is created for every track; the previous one is released.
                        audioPlayer.Release();
                        audioPlayer = new MediaPlayer();

                        audioPlayer.SetDataSource(fis.FD); //your file path
                        fis.Close();
                        // A partial wake lock keeps playback going while the screen is off.
                        audioPlayer.SetWakeMode(Android.App.Application.Context, WakeLockFlags.Partial);
                        audioPlayer.Prepare();

                        //start playing the audio file
                        audioPlayer.Start();
                    }         
                }
            }
            catch (System.Exception e)
            {
                App.Write("There was a problem playing audio" + e.Message);
            }
        }

        /// <summary>
        /// Move audio file
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string moveAudioFile(string path)
        {
            var context = Android.App.Application.Context;
            string fileName = string.Empty;

            try
            {
                if (File.Exists(path))
                {
                    FileStream inputStream = File.OpenRead(path);
                    // Always writes the same "audio.mp3" in app storage, so each call replaces the
                    // previous copy.
                    Stream outputStream = context.OpenFileOutput("audio.mp3", Android.Content.FileCreationMode.Private);
                    byte[] buf = new byte[1024];
                    int len = buf.Length;
                    int read;

                    while ((read = inputStream.Read(buf, 0, len)) > 0)
                    {
                        outputStream.Write(buf, 0, read);
                    }

                    outputStream.Flush();
                    outputStream.Close();
                    inputStream.Close();

                    fileName = context.GetFileStreamPath("audio.mp3").ToString();
                }
            }
            catch
            {
                // Any failure returns an empty string; callers must treat empty as "no file".
                fileName = string.Empty;
            }

            return fileName;
        }

        /// <summary>
        /// Extract archive file
        /// </summary>
        /// <param name="InFile"></param>
        public static void ExtractZipFile(string InFile, string outFolder)
        {
            ZipFile zf = null;
            try
            {
                //get archive file
                FileStream fs = File.OpenRead(InFile);

                //create zip file
                zf = new ZipFile(fs);

                //root folder that every extracted file must stay within
                string baseFolder = System.IO.Path.GetFullPath(string.IsNullOrEmpty(outFolder) ? "." : outFolder);
                if (!baseFolder.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    baseFolder += System.IO.Path.DirectorySeparatorChar;
                }

                //read estracted file
                foreach (ZipEntry entry in zf)
                {
                    if (!entry.IsFile)
                    {
                        continue;
                    }

                    //extracted file name
                    string entryFileName = entry.Name;

                    //file buffer size
                    byte[] buffer = new byte[4096];

                    //get reference to this file
                    Stream zipStream = zf.GetInputStream(entry);

                    // Manipulate the output filename here as desired.
                    string fullZipToPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(outFolder, entryFileName));
                    // Entries whose path resolves outside the target folder, for example through
                    // "..", are skipped rather than written.
                    if (!fullZipToPath.StartsWith(baseFolder, StringComparison.Ordinal))
                    {
                        continue;
                    }
                    string directoryName = System.IO.Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking to a buffer the full size
                    // of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        ICSharpCode.SharpZipLib.Core.StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            catch (System.Exception e)
            {
                // A failing entry ends the whole extraction and is passed on to the caller; files
                // already written stay on disk.
                App.Write(e.Message);
                throw;
            }
            finally
            {
                if (zf != null)
                {
                    // Makes Close also close the FileStream opened above, which is not otherwise
                    // closed.
                    zf.IsStreamOwner = true; //close the zip file stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        /// <summary>
        /// Update trail list
        /// </summary>
        public static void UpdateTrailList()
        {
            var _svc = new Calnonia.API.Calnonia();

            try
            {
                //first see if there is a network connection
                if (Core.Utility.isNetworkAvailable(Android.App.Application.Context))
                {
                    //get shared preferences for last update checking
                    var context = Android.App.Application.Context;
                    var prefs = PreferenceManager.GetDefaultSharedPreferences(context);
                    var editor = prefs.Edit();
                    // With no stored value the default is about a year in the past, so the first
                    // run always counts as due for a refresh.
                    var lastUpdate = prefs.GetLong("lastupdate", DateTime.Now.AddMinutes(-525949).ToFileTimeUtc());


                    var routes = RouteManager.GetRoutes("All", Core.Utility.GetISORegionCode());
                    var publisherlanguages = PublisherLanguageManager.GetPublisherLanguages();

                    //update the routes
                    if (publisherlanguages.Count() == 0)
                    {
                        _svc.GetPublisherLanguages(true);
                    }

                    App.Write(Core.Utility.DateDiff(DateTime.FromFileTime(lastUpdate), DateTime.Now, "mi").ToString());

                    // Routes are fetched when none are stored or at least RouteListRefreshInterval
                    // minutes have passed since the last fetch.
                    if (routes.Count() == 0 || Core.Utility.DateDiff(DateTime.FromFileTime(lastUpdate), DateTime.Now, "mi") >= ClientConstants.RouteListRefreshInterval)
                    {
                        _svc.GetRoutes(true);

                        // The time is saved only after GetRoutes returns; if it throws, the next
                        // call tries again.
                        editor.PutLong("lastupdate", DateTime.Now.ToFileTimeUtc());
                        editor.Commit();
                    }
                }
            }
            catch
            {
                //do nothing
            }
        }

        /// <summary>
        /// Sets the map settings for the leaflet map
        /// </summary>
        public static void SetAppMapTileSettings()
        {
            try
            {
                Calnonia.BL.Settings settings = SettingsManager.GetSettings();

                // The standard layer is the starting point, so every branch ends with all three
                // values set.
                App.MapServer = Constants.LeafletBaseLayerStandard;
                App.MapTileExtension = Constants.LeafletBaseLayerStandardExtension;
                App.MapTileDir = Constants.LeafletMapTileDirStandard;

                switch (settings.SettingsMaps)
                {
                    case (int)ClientConstants.MapSetting.bestAvailable:

                        // "Best available" uses contoured tiles only when the selected route's
                        // package contains the contoured tile folder.
                        if (System.IO.Directory.Exists(System.IO.Path.Combine(App.SelectedRoute.HomePath, Constants.ResourceFolder, Constants.LeafletMapTileDirContoured)))
                        {
                            //contour layer exists
                            App.MapServer = Constants.LeafletBaseLayerContoured;
                            App.MapTileExtension = Constants.LeafletBaseLayerContouredExtension;
                            App.MapTileDir = Constants.LeafletMapTileDirContoured;
                        }

                        break;
                    case (int)ClientConstants.MapSetting.standardMaps:
                        App.MapServer = Constants.LeafletBaseLayerStandard;
                        App.MapTileExtension = Constants.LeafletBaseLayerStandardExtension;
                        App.MapTileDir = Constants.LeafletMapTileDirStandard;
                        break;

                    default:
                        // Other settings use the contoured server and extension but keep the
                        // standard tile folder.
                        App.MapServer = Constants.LeafletBaseLayerContoured;
                        App.MapTileExtension = Constants.LeafletBaseLayerContouredExtension;
                        App.MapTileDir = Constants.LeafletMapTileDirStandard;
                        break;
                }

            }
            catch
            {
                // Any failure, such as no selected route, falls back to the standard layer.
                App.MapTileDir = Constants.LeafletMapTileDirStandard;
                App.MapServer = Constants.LeafletBaseLayerStandard;
                App.MapTileExtension = Constants.LeafletBaseLayerStandardExtension;
            }
        }

    }
}
