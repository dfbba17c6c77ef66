/*
 * Static pass-throughs to DataManager that look up one publisher language by its three-letter ISO
 * code, or list the publisher languages.
 */
using System.Collections.Generic;

using Calnonia.DAL;

namespace Calnonia.BL.Managers
{
    public static class PublisherLanguageManager
    {
        public static PublisherLanguage GetPublisherLanguageBy3DigitCode(string code)
        {
            return DataManager.GetPublisherLanguageBy3DigitCode(code);
        }

        public static IEnumerable<PublisherLanguage> GetPublisherLanguages()
        {
            return DataManager.GetPublisherLanguages();
        }
    }
}
