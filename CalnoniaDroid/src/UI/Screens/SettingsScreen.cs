/*
 * Edits the stored user settings. OnCreate loads one settings object into sets, stops the
 * background location service, binds nine spinners to string-array resources, selects each one
 * from the stored values, and fills the name and email boxes. saveSettings copies every spinner
 * position and both text fields back into the same object, saves it, raises App.MapRefresh,
 * reapplies the locale and shows a toast. It runs from the save button and again on every OnPause,
 * so leaving the screen also stores the current choices.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using Calnonia.Core;
using Calnonia.BL.Managers;
using Android.Content.PM;
using Android.Media;
using Calnonia.Droid.Services;
using Android.Runtime;
using Calnonia.Droid.Adapters;
using Xamarin;

namespace Calnonia.Droid.UI.Screens
{
    [Activity(Label = "Calnonia.SettingsScreen", ScreenOrientation= ScreenOrientation.Portrait, Theme = "@android:style/Theme.Holo.Light")]
    public class SettingsScreen : CalnoniaViewController
    {
        /// <summary>
        /// Loaded once in OnCreate and changed in place by saveSettings; every save writes this
        /// same instance.
        /// </summary>
        private Calnonia.BL.Settings sets;

        private Spinner unitsSpinner;
        private Spinner trackMeSpinner;
        private Spinner audioNotificationsSpinner;
        private Spinner mapTypeSpinner;
        private Spinner activitySpinner;
        private Spinner gpsSpinner;
        private Spinner ageSpinner;
        private Spinner languageSpinner;
        private Spinner useOwnLanguageSpinner;
        private EditText txtName;
        private EditText txtEmail;

        public SettingsScreen()
            : base()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            sets = SettingsManager.GetSettings();
            App.Write(sets.LastRefresh.ToString());
            // The layout must be set before the FindViewById lookups that follow, which search
            // this content view.
            SetContentView(Resource.Layout.Settings);

            //stop the background service
            StopService(new Intent(this, typeof(BackgroundLocationService)));

            //setup the navigation drawers
            SetupDrawers(bundle, (int)ClientConstants.ActionBarNavigationMode.ViewSettings);
            styleActionBar();

            //get references to display objects
            unitsSpinner = FindViewById<Spinner>(Resource.Id.settingsUnitsSpinner);
            // The activity choice lives in the widget with id settingsLanguageSpinner, while the
            // app language uses settingsAppLanguageSpinner.
            activitySpinner = FindViewById<Spinner>(Resource.Id.settingsLanguageSpinner);
            gpsSpinner = FindViewById<Spinner>(Resource.Id.settingsTrackSpinner);
            ageSpinner = FindViewById<Spinner>(Resource.Id.settingsAgeSpinner);
            languageSpinner = FindViewById<Spinner>(Resource.Id.settingsAppLanguageSpinner);
            useOwnLanguageSpinner = FindViewById<Spinner>(Resource.Id.settingsUseLanguageSpinner);
            trackMeSpinner = FindViewById<Spinner>(Resource.Id.settingsTrackMeSpinner);
            audioNotificationsSpinner = FindViewById<Spinner>(Resource.Id.settingsAudioNotificationsSpinner);
            mapTypeSpinner = FindViewById<Spinner>(Resource.Id.settingsMapTypeSpinner);
            txtName = FindViewById<EditText>(Resource.Id.txtName);
            txtEmail = FindViewById<EditText>(Resource.Id.txtEmail);

            #region Create Array Adaptors
            //create the spinner adapters
            ArrayAdapter unitsAdapter = ArrayAdapter.CreateFromResource(
                this, Resource.Array.unitsarray, Android.Resource.Layout.SimpleSpinnerItem);

            // Each adapter takes its entries from a string-array resource, and the settings store
            // the chosen position, so reordering an array changes what every stored value means.
            ArrayAdapter activityAdapter = ArrayAdapter.CreateFromResource(
                this, Resource.Array.activityarray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter gpsAdapter = ArrayAdapter.CreateFromResource(
                this, Resource.Array.gpsarray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter ageAdapter = ArrayAdapter.CreateFromResource(
                this, Resource.Array.agearray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter ownLanguageAdapter = ArrayAdapter.CreateFromResource(
               this, Resource.Array.ownlanguagearray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter languageAdapter = ArrayAdapter.CreateFromResource(
               this, Resource.Array.Alllanguagearray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter trackMeAdapter = ArrayAdapter.CreateFromResource(
              this, Resource.Array.onoffarray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter audioNotificationsAdapter = ArrayAdapter.CreateFromResource(
            this, Resource.Array.audionotificationsarray, Android.Resource.Layout.SimpleSpinnerItem);

            ArrayAdapter mapTypeAdapter = ArrayAdapter.CreateFromResource(
            this, Resource.Array.mapsarray, Android.Resource.Layout.SimpleSpinnerItem);
            #endregion

            #region Apply Styles
            //apply adapters
            unitsAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            // Adapters are attached before the selections below, because SetSelection picks a
            // position within the adapter's entries.
            unitsSpinner.Adapter = unitsAdapter;

            activityAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            activitySpinner.Adapter = activityAdapter;

            gpsAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            gpsSpinner.Adapter = gpsAdapter;

            ageAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            ageSpinner.Adapter = ageAdapter;

            ownLanguageAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            useOwnLanguageSpinner.Adapter = ownLanguageAdapter;

            languageAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            languageSpinner.Adapter = languageAdapter;

            trackMeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            trackMeSpinner.Adapter = trackMeAdapter;

            audioNotificationsAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            audioNotificationsSpinner.Adapter = audioNotificationsAdapter;

            mapTypeAdapter.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            mapTypeSpinner.Adapter = mapTypeAdapter;
            #endregion

            #region Apply Settings
            //apply settings           
            if (sets.Unit != null && sets.Unit != string.Empty)
            {
                // Unit is kept as a numeric string. Null or empty leaves the first entry selected,
                // and any other non-numeric text makes int.Parse throw.
                unitsSpinner.SetSelection(int.Parse(sets.Unit));
            }

            // These settings are plain integers used directly as positions; for example, Age 2
            // selects the third entry of agearray.
            activitySpinner.SetSelection(sets.PreferedActivity);
            gpsSpinner.SetSelection(sets.BackgroundTracking);
            ageSpinner.SetSelection(sets.Age);
            trackMeSpinner.SetSelection(sets.TrackMyPosition);
            audioNotificationsSpinner.SetSelection(sets.AudioNotification);
            useOwnLanguageSpinner.SetSelection(sets.AllowOwnLanguage);

            if (sets.Language != null)
            {
                // Language, also a numeric string, is skipped only when null; an empty string
                // reaches int.Parse, which throws.
                languageSpinner.SetSelection(int.Parse(sets.Language));
            }

            // SettingsMaps is an index into mapsarray; CalnoniaApp.SetAppMapTileSettings compares
            // the same number with MapSetting values.
            mapTypeSpinner.SetSelection(sets.SettingsMaps);

            txtName.Text = sets.Name;
            txtEmail.Text = sets.Email;
            #endregion

            //get reference to save button
            var button = FindViewById<Button>(Resource.Id.btnSaveSettings);
            // The button and OnPause both call saveSettings, so each of them shows its own toast.
            button.Click += this.saveButtonClicked;

        }

        protected override void OnPause()
        {
            // Saving before base.OnPause means choices are stored whenever the screen goes to the
            // background or is left, not only when the button is pressed.
            this.saveSettings();
            base.OnPause();
        }

        /// <summary>
        /// Save button clicked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void saveButtonClicked(object sender, EventArgs e)
        {
            //save settings
            this.saveSettings();
        }

        /// <summary>
        /// Save settings
        /// </summary>
        private void saveSettings()
        {
            // Unit and Language are written as position strings, so position 1 becomes "1", while
            // the other spinners store the position as an int. If any step fails, the exception is
            // reported and the SettingsSaveIssue toast is shown; fields already assigned stay
            // changed on the in-memory sets.
            try
            {
                //unit of measure
                sets.Unit = unitsSpinner.SelectedItemPosition.ToString();

                //interface used
                sets.PreferedActivity = activitySpinner.SelectedItemPosition;

                //background tracking
                sets.BackgroundTracking = gpsSpinner.SelectedItemPosition;

                //user age
                sets.Age = ageSpinner.SelectedItemPosition;

                //app language
                sets.Language = languageSpinner.SelectedItemPosition.ToString();

                //allow own language
                sets.AllowOwnLanguage = useOwnLanguageSpinner.SelectedItemPosition;

                //track me
                sets.TrackMyPosition = trackMeSpinner.SelectedItemPosition;

                //audio notifications
                sets.AudioNotification = audioNotificationsSpinner.SelectedItemPosition;

                //map type
                sets.SettingsMaps = mapTypeSpinner.SelectedItemPosition;

                //user email
                sets.Email = txtEmail.Text;

                //user name
                sets.Name = txtName.Text;

                //save settings
                sets.Save();
                // Raised after every successful save, whether or not the map type changed.
                App.MapRefresh = true;

                // Runs after Save, so the locale is reapplied once the new language index has been
                // stored.
                Core.Utility.setLocale();

                //notify user
                Toast.MakeText(this, Resources.GetString(Resource.String.SettingsSaved), ToastLength.Long).Show();
            }
            catch (Exception ex)
            {
                // The screen stays open with the unsaved choices still shown.
                Insights.Report(ex);
                App.Write("A Problem saving settings" + ex.Message);
                Toast.MakeText(this, Resources.GetString(Resource.String.SettingsSaveIssue), ToastLength.Long).Show();

            }


        }

    }
}
