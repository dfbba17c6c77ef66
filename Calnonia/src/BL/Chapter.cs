/*
 * A route chapter that carries a primary name and content plus seven optional language variants of
 * each. The lookup methods choose a variant by its number as text and fall back to the primary
 * text. Its geometry is serialized as the XML element "geo" and is not stored in SQLite.
 */
using System;
using System.Xml.Serialization;
using Calnonia.DL;
using Calnonia.BL.Contracts;

namespace Calnonia.BL
{
  public class Chapter : BusinessEntityBase
  {
    /// <summary>
    /// This is a fixed image path used for every chapter, not a stored column value.
    /// </summary>
    public readonly string chapter_cell_image = "www/images/chapter.png";

		public string content { get; set; }
		public string content_language_2 { get; set; }
		public string content_language_3 { get; set; }
		public string content_language_4 { get; set; }
		public string content_language_5 { get; set; }
		public string content_language_6 { get; set; }
		public string content_language_7 { get; set; }
		public string content_language_8 { get; set; }
		public double length { get; set; }
		public string chapter_id { get; set; }
		public int id { get; set; }
		public string name { get; set; }
		public string name_language_2 { get; set; }
		public string name_language_3 { get; set; }
		public string name_language_4 { get; set; }
		public string name_language_5 { get; set; }
		public string name_language_6 { get; set; }
		public string name_language_7 { get; set; }
		public string name_language_8 { get; set; }
		public int sequence { get; set; }
		public string route_id { get; set; }
		public string question { get; set; }
		[Calnonia.DL.SQLite.Ignore]
		[XmlElement("geo")]
	    public ChapterGeometry geometry { get; set; }

		/// <summary>
		/// "3" selects content_language_3, but if that is null or only whitespace the primary
		/// content is returned instead. Any value outside "2" to "8", such as "1" or null, also
		/// returns the primary content.
		/// </summary>
		public string content_secondlang(string sequence)
		{
			string sz_return = string.Empty;
			switch (sequence) {
			case "2": sz_return = this.content_language_2; break;
			case "3": sz_return = this.content_language_3; break;
			case "4": sz_return = this.content_language_4; break;
			case "5": sz_return = this.content_language_5; break;
			case "6": sz_return = this.content_language_6; break;
			case "7": sz_return = this.content_language_7; break;
			case "8": sz_return = this.content_language_8; break;
			default : sz_return = this.content; break;
			}
			if (sz_return == null || sz_return.Trim() == string.Empty) {sz_return = this.content;};
			return sz_return;
		}
		/// <summary>
		/// This follows the same selection and fallback rules as content_secondlang, using the name
		/// fields; for example "9" returns name.
		/// </summary>
		public string name_secondlang(string sequence)
		{
			string sz_return = string.Empty;
			switch (sequence) {
			case "2": sz_return = this.name_language_2; break;
			case "3": sz_return = this.name_language_3; break;
			case "4": sz_return = this.name_language_4; break;
			case "5": sz_return = this.name_language_5; break;
			case "6": sz_return = this.name_language_6; break;
			case "7": sz_return = this.name_language_7; break;
			case "8": sz_return = this.name_language_8; break;
			default : sz_return = this.name; break;
			}
			if (sz_return == null || sz_return.Trim() == string.Empty) {sz_return = this.name;};
			return sz_return;
		}
  }
}
