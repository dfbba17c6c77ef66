using SQLite;
using Calnonia.BL.Contracts;

namespace Calnonia.BL
{
    /// <summary>
    /// Base of every stored entity: DBID is the table's auto-increment primary key.
    /// </summary>
    public abstract class BusinessEntityBase : IBusinessEntity
    {
        [PrimaryKey, AutoIncrement]
        public int DBID { get; set; }
    }
}
