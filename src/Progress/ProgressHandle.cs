using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Handles Progress items
    /// </summary>
    internal class ProgressHandle : IProgressHandle
    {
        #region Public Method

        /// <summary>
        /// Until InitializeProgress runs, m_Progresses is null, so every other call throws.
        /// </summary>
        public ProgressHandle()
        {
            ProgressCreator = new ProgressCreator();
        }

        public ProgressHandle(IProgressCreator progressCreatorToUse)
        {
            ProgressCreator = progressCreatorToUse;
        }
        #endregion
        
        #region Private Properties

        /// <summary>
        /// Gets or sets the progress creator
        /// </summary>
        private IProgressCreator ProgressCreator { get; set; }

        #endregion

        #region Public Method

        /// <summary>
        /// Gets a collection of the progresses managed by this instance
        /// </summary>
        /// <returns>A collection of IProgress</returns>
        public IEnumerable<IProgress> GetProgresses()
        {
            // Returns a snapshot list made under the lock, so callers can enumerate it while other
            // threads change the handle.
            lock (m_SyncRoot)
            {
                return GetProgressCollection();
            }
        }

        private IEnumerable<IProgress> GetProgressCollection()
        {
           return m_Progresses.Cast<IProgress>().ToList();
        }
        
        /// <summary>
        /// Initializes the progress list to a new list
        /// </summary>
        /// <returns>True if succeeded, false otherwise.</returns>
        public bool InitializeProgress(int numberOfProgresses)
        {
            lock (m_SyncRoot)
            {
                // Replaces the whole list, and earlier values are discarded. Zero or a negative
                // count gives an empty list.
                m_Progresses = new List<IProgressEntity>();
                for (int i = 0; i < numberOfProgresses; i++)
                {
                    m_Progresses.Add(ProgressCreator.CreateProgress());
                }

                NotifyProgressListChangedEvent();
            }
            return true;
        }

        /// <summary>
        /// Replaces the Progress Creator and recreate the current progress list using the new creator
        /// </summary>
        /// <param name="progressCreator">The new Progress Creator. It will define the type of progress created</param>
        public void ChangeProgressCreator(IProgressCreator progressCreator)
        {
            lock (m_SyncRoot)
            {
                ProgressCreator = progressCreator;
                // The existing entries are snapshotted first because the list is cleared before
                // they are recopied through the new creator.
                IEnumerable<IProgressEntity> tempProgressGroup = m_Progresses.ToList<IProgressEntity>();
                m_Progresses.Clear();
                foreach (var progress in tempProgressGroup)
                {
                    m_Progresses.Add(ProgressCreator.CopyProgress(progress));
                }
                NotifyProgressListChangedEvent();
            }
        }
        /// <summary>
        /// Set status message at given index
        /// </summary>
        public bool SetStatusMessage(int progressIndex, string message)
        {
            lock (m_SyncRoot)
            {
                // The index is not checked, so an out-of-range index throws
                // ArgumentOutOfRangeException. Call ProgressExist first.
                m_Progresses[progressIndex].StatusMessage = message;
                NotifyProgressChangedEvent(progressIndex);
            }
            return true;
        }

        /// <summary>
        /// Set min and max progress values at given index
        /// </summary>
        public bool SetProgressValues(int progressIndex, double minValue, double maxValue)
        {
            lock (m_SyncRoot)
            {
                // No check that minValue is at most maxValue, and CurrentValue is not clamped to
                // the new range.
                m_Progresses[progressIndex].MaxValue = maxValue;
                m_Progresses[progressIndex].MinValue = minValue;
                NotifyProgressChangedEvent(progressIndex);
            }
            return true;
        }

        /// <summary>
        /// Set progress state at given index
        /// </summary>
        public void SetProgressState(int progressIndex, ProgressState progressState)
        {
            lock (m_SyncRoot)
            {
                m_Progresses[progressIndex].State = progressState;
                NotifyProgressChangedEvent(progressIndex);
            }
        }

        /// <summary>
        /// Set current progress value at given index
        /// </summary>
        public bool SetCurrentProgressValue(int progressIndex, double currentValue)
        {
            lock (m_SyncRoot)
            {
                m_Progresses[progressIndex].CurrentValue = currentValue;
                NotifyProgressChangedEvent(progressIndex);
            }
            return true;
        }

        /// <summary>
        /// Add progress current value to progress at given index
        /// </summary>
        public bool AddToCurrentProgressValue(int progressIndex, double value)
        {
             lock (m_SyncRoot)
             {
                 // There is no clamping, so repeated additions can push CurrentValue past
                 // MaxValue.
                 m_Progresses[progressIndex].CurrentValue += value;
                 NotifyProgressChangedEvent(progressIndex);
             }
            return true;
        }

        /// <summary>
        /// Set progress at given index to indeterminate mode
        /// </summary>
        public void SetIndeterminationMode(int progressIndex, bool isIndeterminate)
        {
            lock (m_SyncRoot)
            {
                m_Progresses[progressIndex].IsIndeterminate = isIndeterminate;
                NotifyProgressChangedEvent(progressIndex);
            }
        }

        /// <summary>
        /// Check if progress item is present at the given index
        /// </summary>
        /// <returns>
        /// True if item exist at given index, false otherwise
        /// </returns>
        public bool ProgressExist(int progressIndex)
        {
            lock (m_SyncRoot)
            {
                if (progressIndex >= 0 && progressIndex < m_Progresses.Count)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Private Method

        /// <summary>
        /// Notify the all progress have change
        /// </summary>
        private void NotifyProgressListChangedEvent()
        {
            // Events are raised while m_SyncRoot is held. A handler that waits on another thread
            // calling into this handle will deadlock.
            EventHandler<ProgressListEventArgs> handler = OnProgressListChanged;
            if (handler != null)
            {
                handler(this, new ProgressListEventArgs(GetProgressCollection()));
            }
        }

        /// <summary>
        /// Notify the at index the progress have changed
        /// </summary>
        private void NotifyProgressChangedEvent(int index)
        {            
            EventHandler<ProgressEventArgs> handler = OnProgressChanged;
            if (handler != null)
            {                
                // The copy keeps a handler from changing handle state through the event args.
                handler(this, new ProgressEventArgs(ProgressCreator.CopyProgress(m_Progresses[index]), index));
            }
        }

        #region Fields

        List<IProgressEntity> m_Progresses;
        object m_SyncRoot = new object();

        #endregion
        #endregion

        #region Events

        /// <summary>
        /// OnProgressListChanged event
        /// </summary>
        public event EventHandler<ProgressListEventArgs> OnProgressListChanged;

        /// <summary>
        /// OnProgressChanged event
        /// </summary>
        public event EventHandler<ProgressEventArgs> OnProgressChanged;


        #endregion

    }
}
