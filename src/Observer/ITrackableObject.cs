/*
 * Applies the same subscribe and unsubscribe pattern to any tracker type, with disposable
 * subscriptions.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed.Observer
{
    public interface ITrackableObject<TTrackerType>
    {
        IDisposable Subscribe(TTrackerType observer);

        bool Unsubscribe(TTrackerType observer);
    }
}
