namespace Calnonia.BL
{
    /// <summary>
    /// The kinds of item a favourite, a popup or a nearby event refers to.
    /// </summary>
    public enum ItemTypes
    {
        Route = 0,
        Chapter,
        Waypoint,
        Feature,
        Promotion
    }
}
