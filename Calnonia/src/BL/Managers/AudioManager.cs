/*
 * Static pass-throughs that fetch the audio clip of a feature or of a chapter from DataManager by
 * that item's id.
 */
using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class AudioManager
    {
        public static Audio GetAudioForFeature(int feature_id)
        {
            return DataManager.GetAudioForFeature(feature_id);
        }

        public static Audio GetAudioForChapter(int chapter_id)
        {
            return DataManager.GetAudioForChapter(chapter_id);
        }
    }
}
