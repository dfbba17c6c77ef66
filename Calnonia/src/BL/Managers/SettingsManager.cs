/*
 * Reads and saves the app's Settings by passing straight through to DataManager, with no caching
 * or checks of its own.
 */
using Newtonsoft.Json;

using Calnonia.BL;
using Calnonia.BL.Contracts;
using Calnonia.DAL;
using Calnonia.DL;

namespace Calnonia.BL.Managers
{
	public static class SettingsManager
	{
		public static Settings GetSettings()
		{
			return DataManager.GetSettings();
		}

		public static void SaveSettings(Settings settings)
		{
			DataManager.SaveSettings(settings);
		}

	}
}
