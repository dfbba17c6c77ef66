using System.Linq;

using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class FavoritesManager
    {
        /// <summary>
        /// The DBID of the favourite for the item, or 0 when it is not a favourite.
        /// </summary>
        public static int GetFaveID(ItemTypes FaveType, string item)
        {
            Favorite fave = DataManager.GetFavorites().Where(f => f.type == (int)FaveType && f.item_id == item).FirstOrDefault();
            return (fave == null) ? 0 : fave.DBID;
        }

        public static int AddFavouite(ItemTypes FaveType, string item)
        {
            return DataManager.SaveFavorite(FaveType, item);
        }

        public static int DeleteFavourite(int id)
        {
            return DataManager.DeleteFavorite(id);
        }
    }
}
