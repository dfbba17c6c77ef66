namespace Calnonia.BL.Contracts
{
    /// <summary>
    /// An entity kept in the local store, keyed by its database id.
    /// </summary>
    public interface IBusinessEntity
    {
        int DBID { get; set; }
    }
}
