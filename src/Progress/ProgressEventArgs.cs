using System;

namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Defines a progress item event arguments
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {        
        /// <summary>
        /// constructor
        /// </summary>
        public ProgressEventArgs(IProgress item, int index)
        {
            // The handle passes a copy here, not its live entity.
            ProgressItem = item;
            Index = index;
        }


        /// <summary>
        /// Gets the progress item
        /// </summary>
        public IProgress ProgressItem { get; private set; }

        /// <summary>
        /// Gets the index
        /// </summary>
        public int Index { get; private set; }
    }
}
