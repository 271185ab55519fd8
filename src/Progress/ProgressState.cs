namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Progress state indicator.
    /// </summary>
    public enum ProgressState
    {
        /// <summary>
        /// Default is 0, so a state that was never set reads as Default.
        /// </summary>
        Default = 0,
        Warning = 1,
        Error = 2
    }
}
