namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Connects event provider and observer
    /// </summary>
    /// <typeparam name="EventType">Event type</typeparam>
    public static class EventConnector<EventType>
        where EventType : System.EventArgs
    {
        /// <summary>
        /// Registers an observer at an event provider (that calls the observer every time the event occurs).
        /// </summary>
        /// <param name="provider">The event provider.</param>
        /// <param name="observer">The event observer.</param>
        public static void Register(IEventProvider<EventType> provider, IEventObserver<EventType> observer)
        {
            // All observer bookkeeping belongs to the provider. A null provider throws
            // NullReferenceException.
            provider.Register(observer);
        }

        /// <summary>
        /// Unregisters an observer from an event provider. His update-function will no longer be inkoved from the provider.
        /// </summary>
        /// <param name="provider">Provider.</param>
        /// <param name="observer">Observer.</param>
        public static void Unregister(IEventProvider<EventType> provider, IEventObserver<EventType> observer)
        {
            // What happens for an observer that was never registered is up to the provider.
            provider.Unregister(observer);
        }
    }
}
