namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// IProgressEntity interface defines a write-enabled interface for a progress entity (a progress within the progress list).
    /// </summary>
    public interface IProgressEntity : IProgress
    {
        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        new string StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether a progress is in undeterminate mode.
        /// </summary>
        new bool IsIndeterminate { get; set; }

        /// <summary>
        /// Gets or sets the min progress value of the progress interval.
        /// </summary>
        new double MinValue { get; set; }

        /// <summary>
        /// Gets or sets the max progress value of the progress interval.
        /// </summary>
        new double MaxValue { get; set; }

        /// <summary>
        /// Gets or sets the current progress value within a progress interval.
        /// </summary>
        new double CurrentValue { get; set; }

        /// <summary>
        /// Gets or sets the value indicating the progress state.
        /// </summary>
        new ProgressState State { get; set; }
    }
}
