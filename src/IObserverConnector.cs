/*
 * Lets observers register for and unregister from a provider's events.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed
{
	public interface IObserverConnector<EventType> where EventType : EventArgs
	{
		void Register(IEventObserver<EventType> observer);
		void Unregister(IEventObserver<EventType> observer);
	}
}
