using System;

namespace Microsoft.UltraCam.Core.Managed
{
	/// <summary>
	/// Providers expose add, remove and change events, and observers register through
	/// IObserverConnector.
	/// </summary>
	public interface IEventProvider<EventType> : IObserverConnector<EventType>
		where EventType : EventArgs
	{
		// Using this pattern we must have lowercase "event" and call "OnAdded" from within the class to avoid "not used within class" warnings
		event EventHandler<EventType> OnAdded;
		event EventHandler<EventType> OnRemoved;
		event EventHandler<EventType> OnChanged;
	}
}
