namespace Calnonia.BL
{
    /// <summary>
    /// A publisher homepage and the area it serves; area holds the GeoJSON geometry text.
    /// </summary>
    public class PublisherHomepage : BusinessEntityBase
    {
        public int id { get; set; }
        public int sequence { get; set; }
        public string area { get; set; }
        public string description { get; set; }
        public string description_language_2 { get; set; }
        public string description_language_3 { get; set; }
        public string description_language_4 { get; set; }
        public string description_language_5 { get; set; }
        public string description_language_6 { get; set; }
        public string description_language_7 { get; set; }
        public string description_language_8 { get; set; }
    }
}
