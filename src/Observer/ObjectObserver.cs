/*
 * Ties one observer to the shared set it was added to, so disposing the returned object removes
 * that observer from the set. Only the first Dispose call acts; later calls do nothing.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.Observer
{
    public class ObjectObserver<TrackerType> : IDisposable
    {
        #region Public Methods

        public ObjectObserver(HashSet<TrackerType> observers, TrackerType observer)
        {
            m_Observers = observers;
            m_Observer = observer;
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (m_Disposed == false)
            {
                // A null observer is skipped, and the Contains check keeps Remove from running for
                // an entry that is already gone.
                if (m_Observer != null && m_Observers.Contains(m_Observer))
                {
                    m_Observers.Remove(m_Observer);
                }
            }
            m_Disposed = true;
            GC.SuppressFinalize(this);  
        }

        #endregion

        #endregion

        #region Fields

        HashSet<TrackerType> m_Observers;
        TrackerType m_Observer;
        bool m_Disposed;

        #endregion
    }
}
