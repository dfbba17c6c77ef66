/*
 * Holds the per-install user settings, mapped to short XML names, together with the string keys
 * that name each setting. Save hands the whole object to DataManager.SaveSettings and turns any
 * exception into a logged -1 result, so callers get a status code instead of an exception.
 */
using System;
using System.Xml.Serialization;
using Calnonia.BL.Contracts;
using Calnonia.DAL;
using Calnonia.DL.SQLite;

namespace Calnonia.BL
{
    public class Settings: BusinessEntityBase
    {
        /// <summary>
        /// Constant key strings, one per setting. Because they are compile-time constants, code
        /// that uses them embeds the values.
        /// </summary>
        public const string settingUnit = "settings_unit";
        public const string settingLang = "settings_lang";
        public const string settingPref = "settings_prefered";
        public const string settingMaxC = "settings_cache";
        public const string settingName = "settings_name";
        public const string settingEmil = "settings_email";
        public const string settingAge = "settings_age";
        public const string settingBackground = "settings_background";
        public const string settingDBVersion = "settings_dbversion";
        public const string settingsAllowOwnLanguage = "settings_ownlanguage";
        public const string settingsTrackMyPosition = "settings_myposition";
        public const string settingsAudioNotification = "settings_audionotification";
        public const string settingCategory = "settings_category";
        public const string settingMaps = "settings_maps";

        public Settings()
        { }

        [XmlElement(ElementName = "id")]
        public int InstallId { get; set; }

        [XmlAttribute(AttributeName = "ig")]
        public string InstallGuid { get; set; }

        [XmlAttribute(AttributeName = "u")]
        public string Unit { get; set; }

        [XmlAttribute(AttributeName = "l")]
        public string Language { get; set; }

        [XmlAttribute(AttributeName = "pa")]
        public int PreferedActivity { get; set; }

        [XmlAttribute(AttributeName = "mc")]
        public int MaxCache { get; set; }

        [XmlElement(ElementName = "dv")]
        public string DefaultView { get; set; }

        [XmlElement(ElementName = "pi")]
        public int PublisherId { get; set; }

        [XmlElement(ElementName = "n")]
        public string Name { get; set; }

        [XmlElement(ElementName = "e")]
        public string Email { get; set; }

        [XmlElement(ElementName = "a")]
        public int Age { get; set; }

        [XmlElement(ElementName = "b")]
        public int BackgroundTracking { get; set; }

        [XmlElement(ElementName = "lr")]
        public DateTime LastRefresh { get; set; }

        [XmlElement(ElementName = "ta")]
        public bool TermsAgreed { get; set; }

        [XmlElement(ElementName = "dbv")]
        public int DatabaseVersion { get; set; }

        [XmlElement(ElementName = "aol")]
        public int AllowOwnLanguage { get; set; }

        [XmlElement(ElementName = "trackpos")]
        public int TrackMyPosition { get; set; }

        [XmlElement(ElementName = "audionotification")]
        public int AudioNotification { get; set; }

        [XmlElement(ElementName = "settingscategory")]
        public int SettingsCategory { get; set; }

        [XmlElement(ElementName = "settingsmaptype")]
        public int SettingsMaps { get; set; }

        /// <summary>
        /// Returns 1.6 when Unit is "m" in any letter case and 1.0 otherwise; a null Unit throws
        /// NullReferenceException from ToLower.
        /// </summary>
        [Ignore]
        public float DistanceRatio { get { return (this.Unit.ToLower() == "m") ? 1.6f : 1.0f; } }

        /// <summary>
        /// Returns 0 on success and -1 if SaveSettings throws; the exception message is logged with
        /// App.Write and not rethrown.
        /// </summary>
        public int Save()
        {
            int ret = 0;
            try
            { 
                DataManager.SaveSettings(this); 
            }
            catch (Exception ex)
            {
                App.Write(ex.Message);
                ret = -1;
            }
            return ret;
        }
    }
}
