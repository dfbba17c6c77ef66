/*
 * Container for a route's waypoints, holding a type string and WPFeature items that
 * GetAllProperties flattens into their properties.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Calnonia.BL.Contracts;
using Calnonia.DL.SQLite;

namespace Calnonia.BL
{
    public class Waypoints: BusinessEntityBase
    {
        public Waypoints()
        { }

        [XmlAttribute(AttributeName = "type")]
        public string type { get; set; }

        [XmlAttribute(AttributeName = "features")]
        public List<WPFeature> features { get; set; }

        /// <summary>
        /// Throws if features is null; an empty list gives false.
        /// </summary>
        [Ignore]
        public bool HasFeatures { get { return features.Count > 0; } }

        public List<WPProperties> GetAllProperties()
        {
            return features.Select(feature => feature.properties).ToList();
        }
    }
}
