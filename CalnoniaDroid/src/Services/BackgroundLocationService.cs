/*
 * Plays spoken turn directions as the user nears waypoints of the selected route, running as a
 * started foreground service with a persistent notification. Start loads the route's waypoints and
 * chapters into the static LocationManager, attaches NearbyAudio to its NearbyAudio event and
 * starts the shared CalnoniaApp.Locator; OnDestroy stops the locator and detaches the handler.
 * Each event is sorted into one of three distance bands. In each band, a played-id set in App and
 * a last-id field keep a waypoint from being announced twice. Handler calls are serialized by a
 * static lock, and each clip holds that lock for five seconds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Net;
using Android.OS;
using Calnonia.BL;
using Calnonia.BL.Managers;
using Calnonia.Core;
using Calnonia.Droid.UI.Screens;
using LocationManager = Calnonia.BL.Managers.LocationManager;

namespace Calnonia.Droid.Services
{
    [Service]
    class BackgroundLocationService : Service, Android.Locations.ILocationListener
    {
        /// <summary>
        /// Static, so calls from any instance share one lock; only NearbyAudio takes it.
        /// </summary>
        static object locker = new object();
        volatile Thread backgroundListeningThread;

        /// <summary>
        /// Only one player is held at a time; NearbyAudio releases the previous one before creating
        /// the next.
        /// </summary>
        Android.Media.MediaPlayer _player;
        int _newWaypointId;
        /// <summary>
        /// Id last announced in band 1, 2 and 3 respectively; each starts at 0 and is only ever
        /// overwritten by a later announcement in its band.
        /// </summary>
        int _currentWaypoint1Id;
        int _currentWaypoint2Id;
        int _currentWaypoint3Id;

        public override void OnCreate()
        {
            base.OnCreate();
        }

        /// <summary>
        /// Every start request runs Start again; NotSticky means Android does not recreate the
        /// service by itself after killing it.
        /// </summary>
        public override StartCommandResult OnStartCommand(Android.Content.Intent intent, StartCommandFlags flags, int startId)
        {
            Start();
            return StartCommandResult.NotSticky;
        }

        public override void OnDestroy()
        {
            stopThread();
            if (CalnoniaApp.Locator != null)
            {
                CalnoniaApp.Locator.Stop();
            }
            LocationManager.NearbyAudio -= NearbyAudio;
            
            base.OnDestroy();
        }

        public void Start()
        {
            // Detaching before attaching keeps a single subscription when Start runs more than
            // once, so one event plays one clip, not two.
            LocationManager.NearbyAudio -= NearbyAudio;
            // Needs App.SelectedRoute to be set; this runs before the try, so a null route throws
            // out of OnStartCommand.
            LocationManager.Waypoints = WaypointManager.GetWaypointsFromJSON(Path.Combine(App.SelectedRoute.JsonPath, Constants.JSONWaypoints));            
            LocationManager.Chapters = ChapterManager.GetChapters(App.SelectedRoute.id).ToList();
            LocationManager.NearbyAudio += NearbyAudio;
            LocationManager.WatchWaypointsAudio = true;
            // A locator failure is only logged; the foreground notification below is still set up.
            try
            {
                if (CalnoniaApp.Locator == null)
                {
                    CalnoniaApp.Locator = new GeoLocator();
                }
                CalnoniaApp.Locator.Start();
            }
            catch (Exception ex)
            {
                App.Write(ex.Message);
            }

            Intent notificationIntent = new Intent(this, typeof(RouteScreen));
            Notification notification = new Notification(Droid.Resource.Drawable.icon, "Seldebex is tracking your location", Java.Lang.JavaSystem.CurrentTimeMillis());

            PendingIntent pendingIntent = PendingIntent.GetActivity(this, 0, notificationIntent, PendingIntentFlags.UpdateCurrent);
            Java.Lang.String title = new Java.Lang.String("Seldebex");
            Java.Lang.String description = new Java.Lang.String("Seldebex is tracking your location");
            notification.SetLatestEventInfo(this, title, description, pendingIntent);

            // NoClear keeps the user from dismissing the notification; StartForeground with id 199
            // ties it to this service while it runs.
            notification.Flags = NotificationFlags.NoClear | NotificationFlags.ForegroundService;
            StartForeground(199, notification);
        }

        public void stopThread()
        {
            if (backgroundListeningThread != null)
            {
                // Keeps a local reference so the thread can still be interrupted after the field
                // is cleared.
                Thread moribund = backgroundListeningThread;
                backgroundListeningThread.Abort();
                backgroundListeningThread = null;
                moribund.Interrupt();
            }
        }

        private void NearbyAudio(object sender, EventArgs e)
        {
            lock (locker)
            {
                var info = ((Calnonia.BL.Managers.LocationNearbyAudioEventArgs)e);

                // Only waypoint events play audio; other item types are dropped before any state
                // changes.
                if (info.ItemType != ItemTypes.Waypoint)
                {
                    return;
                }

                try
                {
                    _newWaypointId = ((Calnonia.BL.WPFeature)info.ItemInfo).id;
                    App.Write(_newWaypointId.ToString());
                    double dist = info.distance;
                    string audioFile = string.Empty;

                    App.Write("nearest wp is " + _newWaypointId.ToString() + " distance " + dist.ToString());

                    // If no feature matches, the result is null and the direction read below
                    // throws; the catch logs it and nothing plays.
                    WPFeature wpFeature = App.SelectedRoute.Waypoints.features.Where((WPFeature feature) =>
                    {
                        return feature.id == _newWaypointId;
                    }).FirstOrDefault();


                    // Band 1 needs AudioAlertDistance2 < dist < AudioAlertDistance1, a trimmed
                    // direction longer than one character, a waypoint other than the last band-1
                    // one, and an id not yet in WaypointAudioPlayed1. The else-if chain plays at
                    // most one band per event, so approaching a "left" waypoint yields left1.mp3,
                    // then left2.mp3, then left3.mp3 as dist shrinks. The switch compares the
                    // untrimmed text case-sensitively, so "Left" or " left" plays the
                    // straight-ahead clip.
                    if (wpFeature.properties.direction.Trim().Length > 1 && _newWaypointId != _currentWaypoint1Id && dist < Calnonia.Core.ClientConstants.AudioAlertDistance1 && dist > Calnonia.Core.ClientConstants.AudioAlertDistance2 && !App.WaypointAudioPlayed1.Contains(_newWaypointId))
                    {
                        _currentWaypoint1Id = _newWaypointId;
                        switch (wpFeature.properties.direction)
                        {
                            case ("straight"):
                                audioFile = "straightahead1.mp3";
                                break;
                            case ("left"):
                                audioFile = "left1.mp3";
                                break;
                            case ("right"):
                                audioFile = "right1.mp3";
                                break;
                            default:
                                audioFile = "straightahead1.mp3";
                                break;
                        }
                        App.WaypointAudioPlayed1.Add(_newWaypointId);
                    }
                    else if (wpFeature.properties.direction.Trim().Length > 1 && _newWaypointId != _currentWaypoint2Id && dist < Calnonia.Core.ClientConstants.AudioAlertDistance2 && dist >Calnonia.Core.ClientConstants.AudioAlertDistance3 && !App.WaypointAudioPlayed2.Contains(_newWaypointId))
                    {
                        _currentWaypoint2Id = _newWaypointId;
                        switch (wpFeature.properties.direction)
                        {
                            case ("straight"):
                                audioFile = "straightahead2.mp3";
                                break;
                            case ("left"):
                                audioFile = "left2.mp3";
                                break;
                            case ("right"):
                                audioFile = "right2.mp3";
                                break;
                            default:
                                audioFile = "straightahead2.mp3";
                                break;
                        }
                        App.WaypointAudioPlayed2.Add(_newWaypointId);
                    }
                    else if (wpFeature.properties.direction.Trim().Length > 1 && _newWaypointId != _currentWaypoint3Id && dist < Calnonia.Core.ClientConstants.AudioAlertDistance3 && dist > 0 && !App.WaypointAudioPlayed3.Contains(_newWaypointId))
                    {
                        _currentWaypoint3Id = _newWaypointId;
                        switch (wpFeature.properties.direction)
                        {
                            case ("straight"):
                                audioFile = "straightahead3.mp3";
                                break;
                            case ("left"):
                                audioFile = "left3.mp3";
                                break;
                            case ("right"):
                                audioFile = "right3.mp3";
                                break;
                            default:
                                audioFile = "straightahead3.mp3";
                                break;
                        }
                        App.WaypointAudioPlayed3.Add(_newWaypointId);
                    }
                    
                    // Still empty means no band matched, so no clip plays.
                    if (audioFile != string.Empty)
                    {
                        // Clips are read from the app assets under mp3/<region code>/, one folder
                        // per code returned by GetISORegionCode.
                        Android.Content.Res.AssetFileDescriptor descriptor =
                                        this.Assets.OpenFd(Path.Combine("mp3", Calnonia.Core.Utility.GetISORegionCode(), audioFile));

                        if (_player != null) _player.Release();
                        _player = new Android.Media.MediaPlayer();
                        _player.SetDataSource(descriptor.FileDescriptor, descriptor.StartOffset, descriptor.Length);
                        // The descriptor is closed before Prepare, after the player has been given
                        // its offset and length.
                        descriptor.Close();
                        _player.Prepare();
                        _player.Start();
                        // Sleeping inside the lock blocks the thread that raised the event for
                        // five seconds, and any other NearbyAudio call waits that long.
                        Thread.Sleep(5000);
                    }

                }
                catch (Exception ex)
                {
                    App.Write("Nearby service for waypoint failed with " + ex.Message);
                }
            }
        }

        #region ILocationListener implementation
        /// <summary>
        /// Location updates are not handled here; audio is driven only by
        /// LocationManager.NearbyAudio.
        /// </summary>
        public void OnLocationChanged(Android.Locations.Location location)
        {

        }

        /// <summary>
        /// Returning null makes the service start-only; clients cannot bind to it.
        /// </summary>
        public override IBinder OnBind(Android.Content.Intent intent)
        {
            return null;
        }

        public void OnProviderDisabled(string provider)
        {

        }

        public void OnProviderEnabled(string provider)
        {

        }

        public void OnStatusChanged(string provider, Availability status, Bundle extras)
        {

        }
        
        #endregion
    }
}
