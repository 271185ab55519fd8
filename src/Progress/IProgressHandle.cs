using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed.Progress
{
    /// <summary>
    /// Interface for a progress handle on a progress list.
    /// </summary>
    public interface IProgressHandle
    {
        /// <summary>
        /// Gets a read-only list of progresses as a IEnumerable of IProgress. Note that both IEnumerable and IProgress are read-only. <para>
        /// </para>The order of the progress in the enumberable is based on when the progress was added to the progress list.
        /// New progresses are always appended at the end of the enumerable.<para>
        /// </para>Example: progress1, progress2, progress3, progress4. The order is progress1, progress2, progress3, progress4
        /// If progress3 is removed (or Clear()):progress1, progress2, progress4. The order is progress1, progress2, progress4.
        /// Progress3 is added again: progress1, progress2, progress4, progress3. Order is now progress1, progress2, progress4, progress3.
        /// </summary>
        /// <returns>
        /// A read/only <code>IEnumerable()</code> of <code>IProgress</code>
        /// </returns>
        IEnumerable<IProgress> GetProgresses();

        /// <summary>
        /// Initialize a number of progresses. This can only be done if the progress handle isn't already being used.
        /// </summary>
        /// <param name="numberOfProgresses">
        /// The number of progresses to intialize.
        /// </param>
        /// <returns>
        /// <code>true</code> if the operation is successfull; otherwise <code>false</code>.
        /// </returns>
        bool InitializeProgress(int numberOfProgresses);

        /// <summary>
        /// Sets the status message of an existing progress.
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <param name="message">
        /// The message.
        /// </param>
        /// <returns>
        /// <code>true</code> if the operation is successfull; otherwise <code>false</code>.
        /// </returns>
        bool SetStatusMessage(int progressIndex, string message);

        /// <summary>
        /// Sets the min and max progress values.
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <param name="minValue">
        /// The minimum progress value.
        /// </param>
        /// <param name="maxValue">
        /// The maximum progress value.
        /// </param>
        /// <returns>
        /// <code>true</code> if the operation is successfull; otherwise <code>false</code>.
        /// </returns>
        bool SetProgressValues(int progressIndex, double minValue, double maxValue);

        /// <summary>
        /// Sets the current progress value within the min/max range.
        /// If the current value is less than the min value then the 
        /// current value will be set to the same value as the the min value.
        /// If the current values is higher than the max value then
        /// the current value will be same the value as max value.
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <param name="currentValue">
        /// The current value.
        /// </param>
        /// <returns>
        /// <code>true</code> if the operation is successfull; otherwise <code>false</code>.
        /// </returns>
        bool SetCurrentProgressValue(int progressIndex, double currentValue);

        /// <summary>
        /// Adds a value to the current progress value ( current value = current value + value ).
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <param name="value">
        /// The value to add to the current progress value.
        /// </param>
        /// <returns>
        /// <code>true</code> if the operation is successfull; otherwise <code>false</code>.
        /// </returns>
        bool AddToCurrentProgressValue(int progressIndex, double value);

        /// <summary>
        /// Checks whether the progress exists in the list.
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <returns>
        /// <code>true</code> if the progress exists in the list; otherwise <code>false</code>.
        /// </returns>
        bool ProgressExist(int progressIndex);

        /// <summary>
        /// Sets indetermination mode in the progress.
        /// If <code>isindeterminate = true </code> the current value and min/max values will have no meaning
        /// until indetermination is disabled.
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <param name="isIndeterminate">
        /// <code>true</code> to enable indetermination mode; otherwise <code>false</code>.
        /// </param>
        void SetIndeterminationMode(int progressIndex, bool isIndeterminate);

        /// <summary>
        /// Sets the progress state.
        /// </summary>
        /// <param name="progressIndex">
        /// The progress Index.
        /// </param>
        /// <param name="progressState">
        /// The progress state.
        /// </param>
        void SetProgressState(int progressIndex, ProgressState progressState);

        /// <summary>
        /// Changes how progress entities are created. The change is only applied when the progress list is empty. If the progress list is 
        /// not empty the creator will be set when:
        /// <list type="bullet">
        /// <item>
        /// <description>InitializeProgress is called</description>
        /// </item>
        /// <item>
        /// <description>Clear() is called</description>
        /// </item>
        /// </list> 
        /// </summary>
        /// <param name="progressCreator">
        /// The progress Creator.
        /// </param>
        void ChangeProgressCreator(IProgressCreator progressCreator);

        /// <summary>
        /// Progress list event. Returns a <code>ProgressListEventArgs</code> that contains
        /// the a list of IProgress. Every time a progress is added or removed an event
        /// is raised with the full list of progresses.
        /// </summary>
        event EventHandler<ProgressListEventArgs> OnProgressListChanged;

        /// <summary>
        /// Progress item changed event. Returns a <code>ProgressEventArgs</code> that contains
        /// a progress item (IProgress). When a property in a progress item is changed
        /// an event is raised.
        /// </summary>
        event EventHandler<ProgressEventArgs> OnProgressChanged;
    }
}
