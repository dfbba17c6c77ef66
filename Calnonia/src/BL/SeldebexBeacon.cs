namespace Calnonia.BL
{
    /// <summary>
    /// A beacon placed on a trail. relatedType 1 ties it to a waypoint, 2 to a feature;
    /// distance_to_fire is the proximity band it fires in.
    /// </summary>
    public class SeldebexBeacon : BusinessEntityBase
    {
        public int major { get; set; }
        public int minor { get; set; }
        public int trail { get; set; }
        public string proximity_uuid { get; set; }
        public int distance_to_fire { get; set; }
        public int relatedType { get; set; }
        public int relatedWaypointId { get; set; }
        public int relatedFeatureId { get; set; }
    }
}
