/*
 * Defines the data for points of interest and for commercial promotions. FeatureProperties carries
 * a feature's names and descriptions in up to eight languages, media links and short XML names;
 * its secondlang methods take a language sequence string, "2" to "8", and fall back to the default
 * text. Promos wraps a list of PromoFeature records, each pairing a PromoGeometry with
 * PromoProperties, and GetAllProperties flattens that list into property records.
 * PromoProperties.IsActive decides from its start and end date strings whether a promotion is
 * current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using RestSharp;
using RestSharp.Deserializers;
using System.Json;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Calnonia.BL.Contracts;
using Calnonia.DL.SQLite;
using Calnonia.DAL;
using Calnonia.Core.Droid;

namespace Calnonia.BL
{
    /// <summary>
    /// Properties class to store features for calnonia.
    /// </summary>
    public class FeatureProperties : BusinessEntityBase
    {
        /// <summary>
        /// Maps a feature type label to the Android drawable resource id used for its map marker.
        /// Keys must match exactly, because the default comparer is ordinal and case-sensitive, so
        /// "Hill" and "hill" are different keys. Several labels share one drawable: Building,
        /// Castle, Fort, Hillfort and Aerodrome / Airstrip all use Loc_Mrkr_Building.
        /// </summary>
        static Dictionary<string, int> FeatureIconDictionary = new Dictionary<string, int>()
        {
            { "Arch", Resource.Drawable.Loc_Mrkr_Arch },
            { "Arrival Point", Resource.Drawable.Loc_Mrkr_Arch },
            { "Building", Resource.Drawable.Loc_Mrkr_Building },
            { "Bus Station", Resource.Drawable.Loc_Mrkr_Bus_Stop },
            { "Castle", Resource.Drawable.Loc_Mrkr_Building },
            { "Cliff", Resource.Drawable.Loc_Mrkr_Cliff },
            { "Railway Station", Resource.Drawable.Loc_Mrkr_Rail_Station },
            { "Cross", Resource.Drawable.Loc_Mrkr_Cross },
            { "Fort", Resource.Drawable.Loc_Mrkr_Building },
            { "Hill", Resource.Drawable.Loc_Mrkr_Summit },
            { "Hillfort", Resource.Drawable.Loc_Mrkr_Building },
            { "Lake", Resource.Drawable.Loc_Mrkr_Lake },
            { "Museum", Resource.Drawable.Loc_Mrkr_Museum_Building },
            { "Place of Interest", Resource.Drawable.Loc_Mrkr_Pin },
            { "Stone Circle", Resource.Drawable.Loc_Mrkr_Monument },
            { "Way Marker", Resource.Drawable.Loc_Mrkr_Waymarker },
            { "Wreck", Resource.Drawable.Loc_Mrkr_Shipwreck },
            { "Aerodrome / Airstrip", Resource.Drawable.Loc_Mrkr_Building },
            { "Bistro, Tavern or Inn", Resource.Drawable.Loc_Mrkr_Bistro },
            { "Coarse Fishery", Resource.Drawable.Loc_Mrkr_Fishing },
            { "Equestrian Centre", Resource.Drawable.Loc_Mrkr_Equestrian_Track },
            { "Gate", Resource.Drawable.Loc_Mrkr_Pin },
            { "Lighthouse", Resource.Drawable.Loc_Mrkr_Lighthouse },
            { "Pub", Resource.Drawable.Loc_Mrkr_Bar },
            { "Wind Turbine", Resource.Drawable.Loc_Mrkr_Wind_Farm },
            { "Landmark", Resource.Drawable.Loc_Mrkr_Pin },
            { "Cairn", Resource.Drawable.Loc_Mrkr_Cairn },
            { "Tree", Resource.Drawable.Loc_Mrkr_Tree },
            { "Stonehenge", Resource.Drawable.Loc_Mrkr_Menhir },
            { "Amenities", Resource.Drawable.Loc_Mrkr_Site },
            { "Watermill", Resource.Drawable.Loc_Mrkr_Amenities},
        };

        /// <summary>
        /// Maps a feature type label to an integer code. Most labels map to 4, Arrival Point and
        /// Way Marker map to 10, and Bus Station maps to 11. The empty-string key gives a blank
        /// label the code 4. A label such as Lighthouse has a marker icon above but no entry in
        /// this table.
        /// </summary>
        static Dictionary<string, int> FeatureTypeDictionary = new Dictionary<string, int>()
        {
            { "Arch", 4 },
            { "Arrival Point", 10 },
            { "Building", 4 },
            { "Bus Station", 11 },
            { "Castle", 4 },
            { "Cliff", 4 },
            { "Railway Station", 4 },
            { "Cross", 4 },
            { "Fort", 4 },
            { "Hill", 4 },
            { "Hillfort", 4 },
            { "Lake", 4 },
            { "Museum", 4 },
            { "Place of Interest", 4 },
            { "Stone Circle", 4 },
            { "Way Marker", 10 },
            { "", 4 },
        };

        public FeatureProperties()
        { }

        #region Properties

        /// <summary>
        /// Together with r, s and q, this member is written as an XML attribute; the other members
        /// are child elements with one- to three-letter names.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute(AttributeName = "t")]
        public int feature_type_id { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "d")]
        public string description { get; set; }

        /// <summary>
        /// The dl2 to dl8 elements hold translated descriptions, and feature_desc_secondlang
        /// chooses among them by language sequence.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "dl2")]
        public string description_language_2 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "dl3")]
        public string description_language_3 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "dl4")]
        public string description_language_4 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "dl5")]
        public string description_language_5 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "dl6")]
        public string description_language_6 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "dl7")]
        public string description_language_7 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "dl8")]
        public string description_language_8 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "fi")]
        public string feature_icon { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "gt")]
        public string geofeature_type { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "p2")]
        public string photo2 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "p3")]
        public string photo3 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "p1")]
        public string photo1 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "v")]
        public string video { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "ft")]
        public string feature_type { get; set; }

        /// <summary>
        /// Here the id is an element named "i", while PromoProperties stores its id as an attribute
        /// named "id".
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "i")]
        public int id { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "n")]
        public string name { get; set; }

        /// <summary>
        /// The nl2 to nl8 elements hold translated names, which feature_name_secondlang reads.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "nl2")]
        public string name_language_2 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "nl3")]
        public string name_language_3 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "nl4")]
        public string name_language_4 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "nl5")]
        public string name_language_5 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "nl6")]
        public string name_language_6 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "nl7")]
        public string name_language_7 { get; set; }

        [System.Xml.Serialization.XmlElement(ElementName = "nl8")]
        public string name_language_8 { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "r")]
        public string route_id { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "s")]
        public int sequence { get; set; }

        [System.Xml.Serialization.XmlAttribute(AttributeName = "q")]
        public string question { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// returns description of description in second language if it exists,
        /// otherwise returns default description.
        /// </summary>
        public string feature_desc_secondlang(string sequence)
        {
            // Every branch of the switch below overwrites this value, including default, so the
            // initial empty string never reaches the caller.
            var desc = string.Empty;
            // Only the exact strings "2" through "8" select a translation. Values such as "1",
            // "10", " 2" or null go to the default branch and use description.
            switch (sequence)
            
            {
                case "2":
                    desc = this.description_language_2;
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
            // A translation that is null, empty or only whitespace falls back to the default
            // description. For example, sequence "3" with description_language_3 set to "   "
            // returns description. The result can still be null when description itself is null.
            if (desc == null || desc.Trim() == string.Empty)
                desc = this.description;

            return desc;
        }

        /// <summary>
        /// returns name of name in second language if it exists,
        /// otherwise returns default name.
        /// </summary>
        public string feature_name_secondlang(string sequence)
        {
            var name = string.Empty;
            // Names use the same selection as descriptions: only "2" to "8" pick a translated
            // name, and any other value uses name.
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
            // Names use the same fallback as descriptions. For example, sequence "5" with a null
            // name_language_5 returns name, which may itself be null.
            if (name == null || name.Trim() == string.Empty)
                name = this.name;

            return name;
        }
        #endregion
    }

    /// <summary>
    /// Plain geometry holder for a promotion: a type string and a flat list of coordinate numbers,
    /// unlike the nested lists in RouteGeometry. It has no XML attributes, so the member names are
    /// used as they stand.
    /// </summary>
    public class PromoGeometry
    {
        public PromoGeometry()
        { }

        public string type { get; set; }
        public List<double> coordinates { get; set; }
    }

    /// <summary>
    /// Helper class for promotions
    /// </summary>
    public class PromoProperties : BusinessEntityBase
    {
        public PromoProperties()
        { }

        /// <summary>
        /// Every promotion field is an XML attribute with a short name, for example cfa1 to cfa4
        /// for the four address lines.
        /// </summary>
        [XmlAttribute(AttributeName = "cfa4")]
        public string commercial_feature_address4 { get; set; }


        [XmlAttribute(AttributeName = "cfa3")]
        public string commercial_feature_address3 { get; set; }

        [XmlAttribute(AttributeName = "cfa2")]
        public string commercial_feature_address2 { get; set; }

        [XmlAttribute(AttributeName = "cfa1")]
        public string commercial_feature_address1 { get; set; }

        /// <summary>
        /// Attribute "t" is a string here, whereas FeatureProperties.feature_type_id reads "t" as
        /// an int.
        /// </summary>
        [XmlAttribute(AttributeName = "t")]
        public string promo_type { get; set; }

        [XmlAttribute(AttributeName = "p1")]
        public string photo1 { get; set; }

        [XmlAttribute(AttributeName = "cfe")]
        public string commercial_feature_email { get; set; }

        [XmlAttribute(AttributeName = "qr")]
        public string qrcode { get; set; }

        [XmlAttribute(AttributeName = "cft")]
        public string commercial_feature_type { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public int id { get; set; }

        [XmlAttribute(AttributeName = "cfsd")]
        public string commercial_feature_shortdesc { get; set; }

        [XmlAttribute(AttributeName = "ft")]
        public string feature_type { get; set; }

        [XmlAttribute(AttributeName = "fi")]
        public string feature_icon { get; set; }

        [XmlAttribute(AttributeName = "gft")]
        public string geofeature_type { get; set; }

        /// <summary>
        /// The start_date and end_date values stay as strings and are parsed only when IsActive is
        /// read.
        /// </summary>
        [XmlAttribute(AttributeName = "sd")]
        public string start_date { get; set; }

        [XmlAttribute(AttributeName = "ed")]
        public string end_date { get; set; }

        [XmlAttribute(AttributeName = "cfcd")]
        public string commercial_feature_contact_details { get; set; }

        [XmlAttribute(AttributeName = "cfp")]
        public string commercial_feature_postcode { get; set; }

        [XmlAttribute(AttributeName = "n")]
        public string name { get; set; }

        [XmlAttribute(AttributeName = "amt")]
        public double amount { get; set; }

        [XmlAttribute(AttributeName = "cfd")]
        public string commercial_feature_desc { get; set; }

        [XmlAttribute(AttributeName = "cfn")]
        public string commercial_feature_name { get; set; }

        [XmlAttribute(AttributeName = "cfid")]
        public int commercial_feature_id { get; set; }

        [XmlAttribute(AttributeName = "rid")]
        public string route_id { get; set; }

        /// <summary>
        /// [Ignore] and [JsonIgnore] keep this computed value out of the stored row and out of
        /// Json.NET output, so it is recalculated on every read.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public bool IsActive
        {
            get
            {
                DateTime _start;
                DateTime _end;
                // DateTime.TryParse uses the current culture, so whether a given date string
                // parses can depend on the device locale.
                if (DateTime.TryParse(start_date, out _start))
                {
                    // With a parsable start, the promotion is active only if the end also parses
                    // and the current time lies in the closed range from start to end. A past
                    // start with an empty or malformed end_date therefore gives false.
                    return DateTime.TryParse(end_date, out _end) && _start <= DateTime.Now && _end >= DateTime.Now;
                }
                else
                {
                    // A missing or unparsable start_date makes the promotion count as active
                    // whatever end_date holds, so a record with no dates always reports active.
                    return true;
                }
            }
        }

    }

    /// <summary>
    /// Original promoitons class
    /// </summary>
    public class PromoFeature
    {
        public PromoFeature()
        { }

        /// <summary>
        /// Each promotion record pairs a location with its properties; Promos.GetAllProperties
        /// reads only the properties part.
        /// </summary>
        public PromoGeometry geometry { get; set; }

        public string type { get; set; }

        public PromoProperties properties { get; set; }

        public int id { get; set; }
    }

    /// <summary>
    /// Calnonia promotion feature definition class.
    /// </summary>
    public class Promos
    {
        public Promos()
        { }

        public string type { get; set; }

        /// <summary>
        /// This list must be set before GetAllProperties is called, because Select on a null list
        /// throws ArgumentNullException.
        /// </summary>
        public List<PromoFeature> features { get; set; }

        /// <summary>
        /// gets all propeties from all promotion features.
        /// </summary>
        public List<PromoProperties> GetAllProperties()
        {
            // Projects each feature to its properties in list order without filtering. A feature
            // whose properties is null contributes a null entry, and IsActive is not applied here,
            // so expired promotions are kept.
            return features.Select(feature => feature.properties).ToList();
        }
    }
}
