namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// IProgress is a read-only interface that allows access to a individual progress of a progress list.
    /// </summary>
    public interface IProgress
    {
        /// <summary>
        /// Gets the status message which should be found somewhere where it is displayed.
        /// </summary>
        string StatusMessage { get; }

        /// <summary>
        /// Gets the value indicating whether a progress is in undeterminate mode which means that the progress total is unknown.
        /// </summary>
        bool IsIndeterminate { get; }

        /// <summary>
        /// Gets the min progress value of the progress interval.
        /// </summary>
        double MinValue { get; }

        /// <summary>
        /// Gets the max progress value of the progress interval.
        /// </summary>
        double MaxValue { get; }

        /// <summary>
        /// Gets the current progress value that is within the min/max interval.
        /// </summary>
        double CurrentValue { get; }

        /// <summary>
        /// Gets the value indicating the progress state.
        /// </summary>
        ProgressState State { get; }
    }
}
