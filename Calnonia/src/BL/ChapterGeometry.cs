/*
 * A chapter's geometry whose coordinates are written as the XML attribute c.
 */
using Calnonia.DL;

namespace Calnonia.BL
{
	public class ChapterGeometry
	{
		public ChapterGeometry ()
		{
		}

		[Calnonia.DL.SQLite.Ignore]
		[System.Xml.Serialization.XmlAttribute("c")]
		public string coordinates { get {return "test";}}
	}
}
