/*
 * A commercial feature entity whose properties serialize as short XML attributes, such as
 * featureid as i and name as n. Every property is virtual, so a subclass can override it.
 */
using System.Xml.Serialization;
using Calnonia.DL;
using Calnonia.BL.Contracts;

namespace Calnonia.BL
{
    public class CommercialFeature : BusinessEntityBase
    {
		public CommercialFeature()
		{
		}
						
		[XmlAttribute("i")]
		public virtual int featureid { get; set; }
		[XmlAttribute("t")]
        public virtual int feature_type_id { get; set; }
		[XmlAttribute("n")]
		public virtual string name { get; set; }
		[XmlAttribute("p")]
		public virtual string photo { get; set; }
		[XmlAttribute("ft")]
		public virtual string feature_type { get; set; }
		[XmlAttribute("gft")]
		public virtual string geofeature_type { get; set; }
    }
}
