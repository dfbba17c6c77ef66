namespace Calnonia.Droid.UI.Controls
{
	/// <summary>
	/// The buttons a MessageBox shows.
	/// </summary>
	public enum MessageBoxButton
	{
		OK,
		OKCancel,
		YesNo
	}

	/// <summary>
	/// Button captions, shown by their names.
	/// </summary>
	public enum MessageBoxButtonText
	{
		Ok,
		Cancel,
		Yes,
		No
	}
}
