using System;
using Calnonia.BL;

namespace Calnonia.Droid
{
	/// <summary>
	/// Raised when an overlay's info is tapped: the kind of item shown and the item itself.
	/// </summary>
	public class InfoRequestedEventArgs : EventArgs
	{
		public InfoRequestedEventArgs(ItemTypes overlayType, object overlayItem)
		{
			OverlayType = overlayType;
			OverlayItem = overlayItem;
		}

		public ItemTypes OverlayType { get; private set; }

		public object OverlayItem { get; private set; }
	}
}
