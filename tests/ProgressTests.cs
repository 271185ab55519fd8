/*
 * Runs a ProgressProvider and its handles through initialisation, per-index setters, a change of
 * progress creator and bounds checks. Initialising raises the list event with the new count. Each
 * setter raises one item event carrying the index and a separate copy of the progress, so later
 * changes do not alter earlier events. ChangeProgressCreator rebuilds the existing progresses
 * through the new creator's CopyProgress.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.UltraCam.Core.Managed.Progress;
using Xunit;

namespace ManagedCore.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// A caller's progress type and creator.
        /// </summary>
        private class TaggedProgress : IProgressEntity
        {
            public string StatusMessage { get; set; }
            public bool IsIndeterminate { get; set; }
            public double MinValue { get; set; }
            public double MaxValue { get; set; }
            public double CurrentValue { get; set; }
            public ProgressState State { get; set; }
        }

        /// <summary>
        /// CopyProgress prefixes the status message with "copied: " so a copy made by this creator
        /// can be told from the original.
        /// </summary>
        private class TaggedCreator : IProgressCreator
        {
            public IProgressEntity CreateProgress()
            {
                return new TaggedProgress();
            }

            public IProgressEntity CopyProgress(IProgress progressToCopy)
            {
                return new TaggedProgress { StatusMessage = "copied: " + progressToCopy.StatusMessage, CurrentValue = progressToCopy.CurrentValue };
            }
        }

        [Fact]
        public void SettersRaiseItemEventsWithCopies()
        {
            var provider = new ProgressProvider();
            var lists = new List<int>();
            var items = new List<ProgressEventArgs>();
            // List events record how many progresses they carry; item events are kept whole so
            // they can be inspected later.
            provider.RegisterForProgressListEvents((sender, e) => lists.Add(e.Progresses.Count()));
            provider.RegisterForProgressEvents((sender, e) => items.Add(e));

            IProgressHandle handle = provider.ProgressHandle;
            // Initialising two progresses raises one list event with a count of 2 and no item
            // event, since the six item events below match the six setter calls.
            Assert.True(handle.InitializeProgress(2));
            Assert.Equal(new[] { 2 }, lists);

            handle.SetStatusMessage(1, "loading");
            handle.SetProgressValues(1, 10, 20);
            handle.SetCurrentProgressValue(1, 12);
            // Adds to the current value, so 12 + 3 gives 15, as items[3] shows.
            handle.AddToCurrentProgressValue(1, 3);
            handle.SetIndeterminationMode(0, true);
            handle.SetProgressState(0, ProgressState.Warning);

            // There is one item event per setter call, in call order, each carrying the index it
            // was called with.
            Assert.Equal(new[] { 1, 1, 1, 1, 0, 0 }, items.Select(e => e.Index));
            // Each event holds the value at the time of its call: 12 after SetCurrentProgressValue
            // and 15 after adding 3.
            Assert.Equal(12, items[2].ProgressItem.CurrentValue);
            Assert.Equal(15, items[3].ProgressItem.CurrentValue);
            Assert.True(items[4].ProgressItem.IsIndeterminate);
            Assert.Equal(ProgressState.Warning, items[5].ProgressItem.State);
            IProgress live = provider.GetProgresses().ElementAt(1);
            // The event carries a different object than the live progress, so events hold copies.
            Assert.NotSame(live, items[3].ProgressItem);
            Assert.Equal("loading", live.StatusMessage);
            // The maximum is 20, as set by SetProgressValues(1, 10, 20).
            Assert.Equal(20, live.MaxValue);
        }

        [Fact]
        public void NewCreatorCopiesTheProgresses()
        {
            IProgressHandle handle = ProgressHandleCreator.CreateProgressHandle();
            handle.InitializeProgress(1);
            handle.SetStatusMessage(0, "step");
            // The existing progress is rebuilt through TaggedCreator.CopyProgress, so the only
            // entry becomes a TaggedProgress with the prefixed message.
            handle.ChangeProgressCreator(new TaggedCreator());
            IProgress progress = handle.GetProgresses().Single();
            Assert.IsType<TaggedProgress>(progress);
            Assert.Equal("copied: step", progress.StatusMessage);
        }

        [Fact]
        public void ProgressExistChecksTheBounds()
        {
            IProgressHandle handle = ProgressHandleCreator.CreateProgressHandle();
            handle.InitializeProgress(2);
            Assert.True(handle.ProgressExist(0));
            Assert.True(handle.ProgressExist(1));
            // Valid indices run from 0 to count minus one, so for a count of 2 both 2 and -1
            // return false instead of throwing.
            Assert.False(handle.ProgressExist(2));
            Assert.False(handle.ProgressExist(-1));
        }
    }
}
