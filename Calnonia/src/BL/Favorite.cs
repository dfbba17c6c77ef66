/*
 * A favorite entry that serializes its item_id and type as the XML attributes id and type.
 */
using Calnonia.DL;
using Calnonia.BL.Contracts;
using System.Xml.Serialization;

namespace Calnonia.BL
{
	public class Favorite : BusinessEntityBase
	{
		public Favorite ()
		{
		}

		[XmlAttribute("id")]
		public string item_id {get;set;}

		[XmlAttribute("type")]
		public int type {get;set;}
	}
}
