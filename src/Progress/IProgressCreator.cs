namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Inteface for the progress creator which is responsible for creating internal progress entities. 
    /// </summary>
    public interface IProgressCreator
    {
        /// <summary>
        /// Creates a new progress entity
        /// </summary>
        /// <returns>
        /// A new <code>IProgressEntity</code>.
        /// </returns>
        IProgressEntity CreateProgress();

        /// <summary>
        /// Creates a copy of a progress entity
        /// </summary>
        /// <param name="progressToCopy">
        /// The progress to copy.
        /// </param>
        /// <returns>
        /// A new <code>IProgressEntity</code> with the same specifications as the one that is copied.
        /// </returns>
        IProgressEntity CopyProgress(IProgress progressToCopy);
    }
}
