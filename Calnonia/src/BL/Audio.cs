namespace Calnonia.BL
{
    /// <summary>
    /// An audio clip of a route, tied to a feature or a chapter.
    /// </summary>
    public class Audio : BusinessEntityBase
    {
        public int id { get; set; }
        public string route_id { get; set; }
        public string filename { get; set; }
        public int relatedFeatureId { get; set; }
        public int relatedChapterId { get; set; }
    }
}
