namespace Calnonia.DL.SQLite
{
    /// <summary>
    /// sqlite-net's ignore attribute under the namespace the entities use: the member is not a column.
    /// </summary>
    public class IgnoreAttribute : global::SQLite.IgnoreAttribute
    {
    }
}
