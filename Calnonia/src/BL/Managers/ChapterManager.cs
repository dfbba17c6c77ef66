/*
 * Static pass-throughs to DataManager for chapters: one chapter by numeric id or by its string
 * chapter_id, or the chapters of a route.
 */
using System.Collections.Generic;

using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class ChapterManager
    {
        public static Chapter GetChapter(int id)
        {
            return DataManager.GetChapter(id);
        }

        /// <summary>
        /// Takes the string chapter_id, the key LocationManager matches against a waypoint's
        /// chapter_id.
        /// </summary>
        public static Chapter GetChapter(string chapter_id)
        {
            return DataManager.GetChapter(chapter_id);
        }

        public static IEnumerable<Chapter> GetChapters(string route_id)
        {
            return DataManager.GetChaptersForRoute(route_id);
        }
    }
}
