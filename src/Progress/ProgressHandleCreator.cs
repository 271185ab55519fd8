namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Both overloads always construct a handle and never return null.
    /// </summary>
    public static class ProgressHandleCreator
    {
        /// <summary>
        /// Creates a progress handle
        /// </summary>
        /// <returns>The created progress handle, null otherwise</returns>
        public static IProgressHandle CreateProgressHandle()
        {
            return new ProgressHandle();
        }

        /// <summary>
        /// Creates a progress handle given a progress creator
        /// The progress creator is use to create the progress items
        /// </summary>
        /// <param name="progressCreator">The progress creator to use</param>
        /// <returns>The created progress handle, null otherwise</returns>
        public static IProgressHandle CreateProgressHandle(IProgressCreator progressCreator)
        {
            return new ProgressHandle(progressCreator);
        }
    }

}
