/*
 * Receives added, removed and changed notifications, each with the sender and event data.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed
{
	public interface IEventObserver<EventArgType> where EventArgType : EventArgs
	{
		void HandleAddedEvent(object sender, EventArgType objectChanged);
		void HandleRemovedEvent(object sender, EventArgType objectChanged);
		void HandleChangedEvent(object sender, EventArgType objectChanged);
	}
}
