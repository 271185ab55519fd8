using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Defines a collection of progress item event arguments
    /// </summary>
    public class ProgressListEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ProgressListEventArgs(IEnumerable<IProgress> progresses)
        {
            // The collection is the snapshot list from the handle, not the live list.
            Progresses = progresses;
        }

        /// <summary>
        /// Gets or sets the progress item enumerator
        /// </summary>
        public IEnumerable<IProgress> Progresses { get; private set; }
    }

}
