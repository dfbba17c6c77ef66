namespace Calnonia.Droid
{
	/// <summary>
	/// The drawer a screen opens with; SetupDrawers gives MainMenu the main items and any other
	/// value the map items.
	/// </summary>
	public enum DrawerTypes
	{
		MainMenu = 0,
		FeatureMenu
	}

	public enum DrawerGroup
	{
		Map = 1
	}
}
