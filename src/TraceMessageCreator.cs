using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Builds TraceMessage objects with a timestamp, source location and detail lines. A negative
    /// stack frame index skips the source lookup, so module and method stay null.
    /// </summary>
    public static class TraceMessageCreator
    {
        #region TraceMessage methods

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="stackFrameIndex">Determines wich index in the stackframe is used
        /// to get the sourcelocation (the module and method in which following Trace function is made).
        /// This is also needed to get the correct file and linenumber in the Trace output (for VisualStudio).
        /// For most cases the default index is the correct one.
        /// But if some utility methods are created in tracing or exception handling, then the index can be set.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(
            int stackFrameIndex)
        {
            TraceMessage traceMessage = new TraceMessage();

            traceMessage.TimeStamp = DateTime.Now;
            traceMessage.DetailMessageList = new List<TraceMessageItem>();
            // A negative index means "no caller lookup", which the header message uses. Module and
            // method then stay null and are written as empty fields.
            if (stackFrameIndex >= 0)
            {
                string moduleName;
                string methodName;
                // Adds 2 to skip this method and GetSourceLocation itself. With index 1, frame 3
                // of the trace is read: the caller of the public overload that called this one.
                GetSourceLocation(stackFrameIndex + 2, out moduleName, out methodName);
                traceMessage.ModuleName = moduleName;
                traceMessage.MethodName = methodName;
            }
            return traceMessage;
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage()
        {
            // Index 1 skips this parameterless overload, so the reported frame is the code that
            // called it.
            return CreateTraceMessage(1);
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="stackFrameIndex">Determines wich index in the stackframe is used
        /// to get the sourcelocation (the module and method in which following Trace function is made).
        /// This is also needed to get the correct file and linenumber in the Trace output (for VisualStudio).
        /// For most cases the default index is the correct one.
        /// But if some utility methods are created in tracing or exception handling, then the index can be set.</param>
        /// <param name="traceMessageItem">The traceMessageItem.</param>
        /// <param name="status">The status.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(
            int stackFrameIndex,
            TraceMessageItem traceMessageItem,
            Status status)
        {
            // Adds 1 for this overload's own frame. A negative index is passed on unchanged so it
            // still disables the lookup.
            TraceMessage traceMessage = CreateTraceMessage(stackFrameIndex >= 0 ? stackFrameIndex + 1 : stackFrameIndex);

            traceMessage.Message = traceMessageItem;

            // A null status leaves only the main message, and DetailMessageList stays empty, never
            // null.
            if (status != null)
            {
                // The description becomes a detail line at the status's overall level. Every
                // StatusItem then follows as its own detail line, in list order.
                if (!string.IsNullOrEmpty(status.Description))
                {
                    TraceMessageItem traceMessageItemStatusDescription =
                        CreateTraceMessageItem(
                            GetTraceLevelFromStatus(status),
                            null,
                            status.Description);
                    traceMessage.DetailMessageList.Add(traceMessageItemStatusDescription);
                }
                foreach (StatusItem statusItem in status.GetStatusList())
                {
                    traceMessage.DetailMessageList.Add(GetTraceMessageItemFromStatusItem(statusItem));
                }
            }

            return traceMessage;
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="traceMessageItem">The traceMessageItem.</param>
        /// <param name="status">The status.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(TraceMessageItem traceMessageItem, Status status)
        {
            // Index 1 skips this convenience overload's frame.
            return CreateTraceMessage(1, traceMessageItem, status);
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="stackFrameIndex">Determines wich index in the stackframe is used
        /// to get the sourcelocation (the module and method in which following Trace function is made).
        /// This is also needed to get the correct file and linenumber in the Trace output (for VisualStudio).
        /// For most cases the default index is the correct one.
        /// But if some utility methods are created in tracing or exception handling, then the index can be set.</param>
        /// <param name="traceMessageItem">The traceMessageItem.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(int stackFrameIndex, TraceMessageItem traceMessageItem)
        {
            // Adds 1 for this overload's frame, matching the status overload. Negative values are
            // passed through.
            TraceMessage traceMessage = CreateTraceMessage(stackFrameIndex >= 0 ? stackFrameIndex + 1 : stackFrameIndex);

            traceMessage.Message = traceMessageItem;

            return traceMessage;
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="traceMessageItem">The traceMessageItem.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(TraceMessageItem traceMessageItem)
        {
            // Index 1 skips this convenience overload's frame.
            return CreateTraceMessage(1, traceMessageItem);
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="stackFrameIndex">Determines wich index in the stackframe is used
        /// to get the sourcelocation (the module and method in which following Trace function is made).
        /// This is also needed to get the correct file and linenumber in the Trace output (for VisualStudio).
        /// For most cases the default index is the correct one.
        /// But if some utility methods are created in tracing or exception handling, then the index can be set.</param>
        /// <param name="status">The status.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(int stackFrameIndex, Status status)
        {
            // Adds 1 for this overload's frame. Negative values are passed through.
            TraceMessage traceMessage = CreateTraceMessage(stackFrameIndex >= 0 ? stackFrameIndex + 1 : stackFrameIndex);

            // With a null status, Message stays null, and Tracer.Message then writes nothing for
            // this object.
            if (status != null)
            {
                // The description becomes the main line here, even if it is null or empty; only
                // the overload that also takes an item skips an empty description.
                traceMessage.Message =
                    CreateTraceMessageItem(
                        GetTraceLevelFromStatus(status),
                        null,
                        status.Description);
                foreach (StatusItem statusItem in status.GetStatusList())
                {
                    traceMessage.DetailMessageList.Add(GetTraceMessageItemFromStatusItem(statusItem));
                }
            }

            return traceMessage;
        }

        /// <summary>
        /// Creates a TraceMessage.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>A createdtracemessage.</returns>
        public static TraceMessage CreateTraceMessage(Status status)
        {
            // Index 1 skips this convenience overload's frame.
            return CreateTraceMessage(1, status);
        }
        #endregion TraceMessage methods

        #region TraceMessageItem and Status conversion

        /// <summary>
        /// Creates a TraceMessageItem.
        /// </summary>
        /// <param name="level">The trace level.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        /// <returns>A createdtracemessageitem.</returns>
        public static TraceMessageItem CreateTraceMessageItem(TraceLevel level, object sender, string message)
        {
            TraceMessageItem traceMessageItem = new TraceMessageItem();

            traceMessageItem.Level = level;
            traceMessageItem.Sender = sender;
            traceMessageItem.Message = message;

            return traceMessageItem;
        }

        /// <summary>
        /// Creates a TraceMessageItem.
        /// </summary>
        /// <param name="level">The trace level.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">The args.</param>
        public static TraceMessageItem CreateTraceMessageItem(TraceLevel level, object sender, string message, params string[] args)
        {
            // Only formats when arguments are given, so a message containing literal braces and no
            // arguments is written unchanged instead of making string.Format throw.
            if (args != null && args.Length > 0)
            {
                // Throws FormatException if the placeholders refer past the argument count. The
                // Generate* callers catch this and report it through InternalError.
                string parameterizedMessage = string.Format(message, args);
                return CreateTraceMessageItem(level, sender, parameterizedMessage);
            }

            return CreateTraceMessageItem(level, sender, message);
        }

        /// <summary>
        /// Convert StatusItem to TraceMessageItem.
        /// </summary>
        /// <param name="statusItem">The statusItem.</param>
        /// <returns>The traceMessageItem.</returns>
        public static TraceMessageItem GetTraceMessageItemFromStatusItem(StatusItem statusItem)
        {
            StringBuilder extendedMessage = new StringBuilder();
            extendedMessage.Append(statusItem.Message);
            // The error code is appended only for error items with a nonzero code, e.g. "Disk full
            // (error_code=5)".
            if (statusItem.IsError())
            {
                if ((statusItem.GetErrorCode() != 0))
                {
                    extendedMessage.Append(" (error_code=");
                    extendedMessage.Append(statusItem.GetErrorCode());
                    extendedMessage.Append(")");
                }
            }

            return CreateTraceMessageItem(
                GetTraceLevelFromStatusType(statusItem.Type),
                statusItem.GetComponent(),
                extendedMessage.ToString()
                );
        }
        #endregion TraceMessageItem and Status conversion

        #region Helper methods

        /// <summary>
        /// Determines the module name and the method name of current execution location.
        /// The default stack frame to inspect is the caller.
        /// </summary>
        /// <param name="stackFrameIndex">Determines wich index in the stackframe is used
        /// to get the sourcelocation (the module in which following Trace function is made).
        /// This is needed if additional stackframes have to be skipped.
        /// This is needed to get the correct linenumber/filename in the Trace output.</param>
        /// <param name="moduleName">The name of the current module.</param>
        /// <param name="methodName">The name of the current method.</param>
        private static void GetSourceLocation(
            int stackFrameIndex,
            out string moduleName,
            out string methodName)
        {
            moduleName = "";
            methodName = "";

            // Captures file and line information too, so each call walks the whole stack. That
            // cost is paid on every traced message that passes the level check.
            StackTrace st = new StackTrace(true);

            if (st == null)
            {
                return;
            }

            // Any failure while reading the frame leaves both names empty, so tracing itself never
            // throws from here.
            try
            {
                // An index past the stack depth leaves both names empty.
                if (stackFrameIndex < st.FrameCount)
                {
                    StackFrame sf = st.GetFrame(stackFrameIndex);

                    if (sf.GetMethod() != null)
                    {
                        moduleName = sf.GetMethod().Module.Name;
                        methodName = sf.GetMethod().Name;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Get resulting TraceLevel by inspecting Status object.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns>The TraceLevel.</returns>
        private static TraceLevel GetTraceLevelFromStatus(Status status)
        {
            // Error outranks warning; a status with neither is logged as Info.
            TraceLevel traceLevel = TraceLevel.Info;
            if (status.HasError())
            {
                traceLevel = TraceLevel.Error;
            }
            else if (status.HasWarning())
            {
                traceLevel = TraceLevel.Warning;
            }
            return traceLevel;
        }

        /// <summary>
        /// Convert StatusItem type to TraceLevel.
        /// </summary>
        /// <param name="statusType">The status type.</param>
        /// <returns>The TraceLevel.</returns>
        private static TraceLevel GetTraceLevelFromStatusType(StatusItem.StatusType statusType)
        {
            switch (statusType)
            {
                case StatusItem.StatusType.STATUS_DEBUGINFO: return TraceLevel.Info;
                case StatusItem.StatusType.STATUS_WARNING: return TraceLevel.Warning;
                case StatusItem.StatusType.STATUS_ERROR: return TraceLevel.Error;
                // Any status type not listed falls back to Verbose, the most detailed level, so it
                // is shown only when tracing is at full detail.
                default: return TraceLevel.Verbose;
            }
        }
        #endregion Helper methods
    }
}
