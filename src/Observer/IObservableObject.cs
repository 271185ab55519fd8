/*
 * Registers observers for change notifications. Subscribe returns an IDisposable, and Unsubscribe
 * reports success as a bool.
 */
using System;

namespace Microsoft.UltraCam.Core.Managed.Observer
{
    public interface IObservableObject<ObervableObject>
    {
        IDisposable Subscribe(IObjectObserver<ObervableObject> observer);

        bool Unsubscribe(IObjectObserver<ObervableObject> observer);
    }
}
