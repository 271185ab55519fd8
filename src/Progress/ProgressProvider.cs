using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Provides progress for collection of Progress items 
    /// </summary>
    public class ProgressProvider : IProgressProvider
    {
        #region Public Methods

        /// <summary>
        /// Constructor 
        /// </summary>
        public ProgressProvider()
        {
            // The handle has no progresses until InitializeProgress is called on it.
            ProgressHandle = ProgressHandleCreator.CreateProgressHandle();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="progressCreator">The progress creator to use</param>
        public ProgressProvider(IProgressCreator progressCreator)
        {
            ProgressHandle = ProgressHandleCreator.CreateProgressHandle(progressCreator);
        }

        /// <summary>
        /// Gets the ProgressHandle of this instance
        /// </summary>
        public IProgressHandle ProgressHandle { get; private set; }

        /// <summary>
        /// Gets a collection of the progresses managed by this instance
        /// </summary>
        /// <returns>A collection of IProgress</returns>
        public IEnumerable<IProgress> GetProgresses()
        {
            return ProgressHandle.GetProgresses();
        }

        /// <summary>
        /// Register to OnProgressListChanged event
        /// </summary>
        /// <param name="progressHandler">The progress hander to call when event is raise</param>
        public void RegisterForProgressListEvents(EventHandler<ProgressListEventArgs> progressHandler)
        {
            // Null handlers are ignored. Registering the same handler twice makes it run twice per
            // event.
            if (progressHandler != null)
            {
                ProgressHandle.OnProgressListChanged += progressHandler;
            }
        }

        /// <summary>
        /// Register to On Progress changed event
        /// </summary>
        /// <param name="progressItemHandler">The function to call when event is raise</param>
        public void RegisterForProgressEvents(EventHandler<ProgressEventArgs> progressItemHandler)
        {
            if (progressItemHandler != null)
            {
                ProgressHandle.OnProgressChanged += progressItemHandler;
            }
        }

        /// <summary>
        /// Unregister from OnProgressListChanged event
        /// </summary>
        /// <param name="progressHandler">The progress hander to unregister</param>
        public void UnregisterFromProgressListEvents(EventHandler<ProgressListEventArgs> progressHandler)
        {
            if (progressHandler != null)
            {
                // Removing a handler that was never added has no effect.
                ProgressHandle.OnProgressListChanged -= progressHandler;
            }
        }

        /// <summary>
        /// Unregister from on progress changed event
        /// </summary>
        /// <param name="progressItemHandler">The progress item handler to unregister</param>
        public void UnregisterFromProgressEvents(EventHandler<ProgressEventArgs> progressItemHandler)
        {
            if (progressItemHandler != null)
            {
                ProgressHandle.OnProgressChanged -= progressItemHandler;
            }
        }

        #endregion
    }
}
