/*
 * Holds one waypoint as read from the waypoints GeoJSON: WPFeature carries the id, geometry and
 * properties, and LocationManager reads geometry.coordinates as longitude then latitude.
 * WPProperties, a stored entity, keeps the title and content in a primary language and seven
 * translations. Its secondlang methods pick one text by a language slot string and fall back to
 * the primary text when that translation is null or blank.
 */
using System;
using Calnonia.BL.Contracts;

namespace Calnonia.BL
{
  /// <summary>
  /// A waypoint of a route as the waypoints GeoJSON holds it: a point and its properties.
  /// </summary>
  public class WPFeature
  {
    public WPFeature ()
    {
    }

    public int id { get; set; }
    public string type { get; set; }
    public FeatureGeometry geometry { get; set; }
    public WPProperties properties { get; set; }
  }

  /// <summary>
  /// Waypoint text in a primary language plus languages 2 to 8, its direction and photos.
  /// </summary>
  public class WPProperties : BusinessEntityBase
  {
		public int id { get; set; }
		public string route_id { get; set; }
		/// <summary>
		/// LocationManager matches this against Chapter.chapter_id to turn a repeat arrival into
		/// that chapter's popup.
		/// </summary>
		public string chapter_id { get; set; }
		public int sequence { get; set; }
		public string title { get; set; }
		public string title_language_2 { get; set; }
		public string title_language_3 { get; set; }
		public string title_language_4 { get; set; }
		public string title_language_5 { get; set; }
		public string title_language_6 { get; set; }
		public string title_language_7 { get; set; }
		public string title_language_8 { get; set; }
		public string content { get; set; }
		public string content_language_2 { get; set; }
		public string content_language_3 { get; set; }
		public string content_language_4 { get; set; }
		public string content_language_5 { get; set; }
		public string content_language_6 { get; set; }
		public string content_language_7 { get; set; }
		public string content_language_8 { get; set; }
		public string direction { get; set; }
		public string inward_photo { get; set; }
		public string outward_photo { get; set; }

		/// <summary>
		/// Same rule as Chapter.content_secondlang: "2" to "8" pick a translation, a blank one falls
		/// back to the primary text.
		/// </summary>
		public string content_secondlang(string sequence)
		{
			string sz_return = string.Empty;
			// Only the strings "2" to "8" select a translation; "1", null, or any other value,
			// such as "9" or " 2", takes the primary content.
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
			// Example: sequence "3" with content_language_3 set to "  " trims to empty, so content
			// is returned; a null primary is returned as it is.
			if (sz_return == null || sz_return.Trim() == string.Empty) {sz_return = this.content;};
			return sz_return;
		}

		/// <summary>
		/// Same choice and fallback as content_secondlang, applied to the title fields.
		/// </summary>
		public string title_secondlang(string sequence)
		{
			string sz_return = string.Empty;
			switch (sequence) {
			case "2": sz_return = this.title_language_2; break;
			case "3": sz_return = this.title_language_3; break;
			case "4": sz_return = this.title_language_4; break;
			case "5": sz_return = this.title_language_5; break;
			case "6": sz_return = this.title_language_6; break;
			case "7": sz_return = this.title_language_7; break;
			case "8": sz_return = this.title_language_8; break;
			default : sz_return = this.title; break;
			}
			if (sz_return == null || sz_return.Trim() == string.Empty) {sz_return = this.title;};
			return sz_return;
		}
  }
}
