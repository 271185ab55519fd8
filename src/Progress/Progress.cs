/*
 * Stores the plain values of one progress entry: a status text, a value range with a current
 * value, an indeterminate flag and a state.
 */
namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Implementation of IProgressEntity interface
    /// </summary>
    internal class Progress : IProgressEntity
    {
        /// <summary>
        /// The defaults give an empty message and a range of 0 to 100, starting at 0.
        /// </summary>
        public Progress()
        {
            StatusMessage = string.Empty;
            MinValue = 0;
            MaxValue = 100;
            CurrentValue = 0;
            IsIndeterminate = false;
            State = ProgressState.Default;
        }

        /// <summary>
        /// Copies each of the six values from the given progress, so this entry is unaffected when
        /// the source's properties are later reassigned.
        /// </summary>
        public Progress(IProgress progress)
        {
            StatusMessage = progress.StatusMessage;
            MinValue = progress.MinValue;
            MaxValue = progress.MaxValue;
            CurrentValue = progress.CurrentValue;
            IsIndeterminate = progress.IsIndeterminate;
            State = progress.State;
        }

        public string StatusMessage { get; set; }

        public bool IsIndeterminate { get; set; }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double CurrentValue { get; set; }

        public ProgressState State { get; set; }
    }
}
