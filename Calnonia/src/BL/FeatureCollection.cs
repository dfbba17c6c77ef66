/*
 * Classes that mirror a GeoJSON feature collection: Features holds a list of Feature items, each
 * with a FeatureGeometry and FeatureProperties.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Calnonia.DL;
using System.Linq;
using Calnonia.BL.Contracts;


namespace Calnonia.BL
{
	// GeoJSON structure
     public class Features
     {
		public Features ()
		{
		}

		public string type { get; set; }
		public List<Feature> features { get; set; }

		/// <summary>
		/// Returns each feature's properties in list order, with null entries for features that
		/// have none. It throws if features itself is null.
		/// </summary>
		public List<FeatureProperties> GetAllProperties() {
			var props = from feature in this.features select feature.properties;
			return props.ToList ();
		}
     }

	public class Feature
	{
		public Feature ()
		{
		}

		[XmlAttribute("i")]
		public int id {get;set;}
		[XmlAttribute("g")]
		public FeatureGeometry geometry {get;set;}
		[XmlAttribute("t")]
		public string type {get;set;}
		[XmlAttribute("p")]
		public FeatureProperties properties {get;set;}
	}

	public class FeatureGeometry
	{
		public FeatureGeometry () {}

		public string type {get;set;}

		/// <summary>
		/// The coordinates are a flat list of numbers, which fits a GeoJSON point written as [lon,
		/// lat].
		/// </summary>
		public List<double> coordinates {get;set;}
	}
}
