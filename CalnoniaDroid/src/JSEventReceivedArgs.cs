using System;

namespace Calnonia.Droid
{
	/// <summary>
	/// An event fired by page script through JStoCS: the event's name and the id it carries.
	/// </summary>
	public class JSEventReceivedArgs : EventArgs
	{
		public JSEventReceivedArgs(string eventName, string id)
		{
			EventName = eventName;
			Id = id;
		}

		public string EventName { get; private set; }

		public string Id { get; private set; }
	}
}
