using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Interface for the progress provider which gives access to a read-only progress list.
    /// </summary>
    public interface IProgressProvider
    {
        /// <summary>
        /// Gets a read-only list of progresses as a IEnumerable of IProgress. Note that both IEnumerable and IProgress are read-only. <para>
        /// </para>The order of the progress in the enumberable is based on when the progress was added to the progress list.
        /// New progresses are always appended at the end of the enumerable.<para>
        /// </para>Example: progress1, progress2, progress3, progress4. The order is progress1, progress2, progress3, progress4
        /// If progress3 is removed (or Clear()):progress1, progress2, progress4. The order is progress1, progress2, progress4.
        /// Progress3 is added again: progress1, progress2, progress4, progress3. Order is now progress1, progress2, progress4, progress3.
        /// </summary>
        /// <returns>
        /// A read/only <code>IEnumerable()</code> of <code>IProgress</code>
        /// </returns>
        IEnumerable<IProgress> GetProgresses();

        /// <summary>
        /// Registers for progress list event. 
        /// </summary>
        /// <code>
        /// progressProvider.RegisterForProgressListEvents(progressListEventHandler);
        /// </code>
        /// <param name="progressHandler">
        /// The progress handler.
        /// </param>
        void RegisterForProgressListEvents(EventHandler<ProgressListEventArgs> progressHandler);

        /// <summary>
        /// Registers for progress item event.
        /// </summary>
        /// <param name="progressItemHandler">
        /// The progress item handler.
        /// </param>
        void RegisterForProgressEvents(EventHandler<ProgressEventArgs> progressItemHandler);

        /// <summary>
        /// Unregister from progress list event.
        /// </summary>
        /// <param name="progressHandler">
        /// The progress handler.
        /// </param>
        void UnregisterFromProgressListEvents(EventHandler<ProgressListEventArgs> progressHandler);

        /// <summary>
        /// Unregister from progress item event
        /// </summary>
        /// <param name="progressItemHandler">
        /// The progress item handler.
        /// </param>
        void UnregisterFromProgressEvents(EventHandler<ProgressEventArgs> progressItemHandler);
    }
}
