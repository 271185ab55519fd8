/*
 * Builds Progress entries, either with default values or as a copy of the values of an existing
 * progress.
 */
namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Creates Progress items
    /// </summary>
    internal class ProgressCreator : IProgressCreator
    {
        public IProgressEntity CreateProgress()
        {
            return new Progress();
        }
        public IProgressEntity CopyProgress(IProgress progressToCopy)
        {
            return new Progress(progressToCopy);
        }
    }
}
