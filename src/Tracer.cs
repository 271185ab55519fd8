using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;

namespace Microsoft.UltraCam.Core.Managed
{
    /// <summary>
    /// Process-wide static tracer that writes through System.Diagnostics.Trace to a dated file,
    /// e.g. App_2024-01-31.log, or App_2024-01-31_1234.log with the PID. The file rolls over after
    /// m_MaxFileAgeInDays and only m_FilePileSize files are kept.
    /// </summary>
    public static class Tracer
    {
        #region Constants
        /// <summary>
        /// Guards listener replacement and writing, so lines from concurrent callers are not
        /// interleaved and rollover happens once.
        /// </summary>
        private static object m_SyncRoot = new object();
        /// <summary>
        /// Also used as the listener name. Message looks the listener up by this name, so it must
        /// stay the same between init and logging.
        /// </summary>
        private static string m_MsgPrefix = "UltraMap";
        private static int m_MaxFileAgeInDays = 1; //default: valid for one day
        private static int m_FilePileSize = 14; //default: 2 weeks for history
        private static bool m_IncludePID = false;

        /// <summary>
        /// the file header for the Tracer output
        /// useful for e.g. loading Tracer output into a spreadsheet
        /// </summary>
        private static readonly string m_TraceFileSchema = "Timestamp;Type;Module;Method;Unit;Message";

        /// <summary>
        /// Millisecond resolution; this string is also the first field of every line and must match
        /// the schema header.
        /// </summary>
        private static readonly string m_TimeStampFormat = "yyyy-MM-dd HH:mm:ss.fff";
        #endregion Constants

        #region Member Variables
        private static TraceSwitch m_TraceLevel;
        private static bool m_Initialized = false;
        private static Assembly m_Assembly;
        private static DateTime m_FileCreationDate;
        private static string m_OutputDirectory;
        private static string m_FileName;
        private static LogFileHeaderDelegate m_LogFileHeaderDelegate;
        #endregion Member Variables

        #region Properties

        /// <summary>
        /// Logfile path will be set after successful Tracer initialization.
        /// </summary>
        public static string LogFilePath { get; private set; }

        /// <summary>
        /// If this setting is true, all exceptions will be logged with their stack trace. 
        /// Set when calling the InitTracer method. It can be also changed at runtime, but it must be set before calling the Error, Warning or Message methods.
        /// </summary>
        public static bool DetailedExceptions { get; set; }
        #endregion Properties

        #region Delegates



        public delegate List<string> LogFileHeaderDelegate();
        #endregion Delegates

        #region Tracer initialization/termination/settings

        /// <summary>
        /// Initializes the tracer.
        /// </summary>
        /// <param name="outputDirectory">The path of the output directory for the logfiles.</param>
        /// <param name="logFileName">The name of the logfile.</param>
        /// <param name="assembly">Provide the assembly if you want to log additional version information.</param>
        /// <param name="traceLevel">The state can be one of Error, Warning, Info or Verbose.</param>
        /// <param name="logFileHeaderDelegate">Can be null. Allows to insert additional log file information.</param>

        public static void InitTracer(string outputDirectory, string logFileName, Assembly assembly, TraceLevel traceLevel, LogFileHeaderDelegate logFileHeaderDelegate)
        {
            InitTracer(outputDirectory, logFileName, assembly, traceLevel, logFileHeaderDelegate, m_FilePileSize, m_MaxFileAgeInDays, false, false);
        }

        /// <summary>
        /// Initializes the tracer.
        /// </summary>
        /// <param name="outputDirectory">The path of the output directory for the logfiles.</param>
        /// <param name="logFileName">The name of the logfile.</param>
        /// <param name="assembly">Provide the assembly if you want to log additional version information.</param>
        /// <param name="traceLevel">The state can be one of Error, Warning, Info or Verbose.</param>
        public static void InitTracer(string outputDirectory, string logFileName, Assembly assembly, TraceLevel traceLevel)
        {
            InitTracer(outputDirectory, logFileName, assembly, traceLevel, TraceFileHeader.GetDefaultTraceFileHeader, m_FilePileSize, m_MaxFileAgeInDays, false, false);
        }

        /// <summary>
        /// Initializes the tracer.
        /// </summary>
        /// <param name="outputDirectory">The path of the output directory for the logfiles.</param>
        /// <param name="logFileName">The name of the logfile.</param>
        /// <param name="assembly">Provide the assembly if you want to log additional version information.</param>
        /// <param name="traceLevel">The state can be one of Error, Warning, Info or Verbose.</param>
        /// <param name="historySize">Size of the pile in filecount</param>
        /// <param name="maxFileAgeInDays">Max. age of a logfile in days</param>
        /// <param name="includePIDInFileName">Determines whether the logfilename contains the process id</param>
        /// <param name="detailedExceptions">Determines whether exceptions are logged step by step (max 2 levels) or completely</param>
        public static void InitTracer(string outputDirectory, string logFileName, Assembly assembly, TraceLevel traceLevel, int historySize, int maxFileAgeInDays, bool includePIDInFileName, bool detailedExceptions)
        {
            InitTracer(outputDirectory, logFileName, assembly, traceLevel, TraceFileHeader.GetDefaultTraceFileHeader, historySize, maxFileAgeInDays, includePIDInFileName, detailedExceptions);
        }

        /// <summary>
        /// Initializes the tracer.
        /// </summary>
        /// <param name="outputDirectory">The path of the output directory for the logfiles.</param>
        /// <param name="logFileName">The name of the logfile.</param>
        /// <param name="assembly">Provide the assembly if you want to log additional version information.</param>
        /// <param name="traceLevel">The state can be one of Error, Warning, Info or Verbose.</param>
        /// <param name="logFileHeaderDelegate">Can be null. Allows to insert additional log file information.</param>
        /// <param name="historySize">Size of the pile in filecount</param>
        /// <param name="maxFileAgeInDays">Max. age of a logfile in days</param>
        /// <param name="includePIDInFileName">Determines whether the logfilename contains the process id.</param>
        /// <param name="detailedExceptions">Determines whether exceptions are logged completely (with stack trace)
        ///                                    or step by step (message, source, target site and inner exception message).</param>
        public static void InitTracer(
                            string outputDirectory,
                            string logFileName,
                            Assembly assembly,
                            TraceLevel traceLevel,
                            LogFileHeaderDelegate logFileHeaderDelegate,
                            int historySize,
                            int maxFileAgeInDays,
                            bool includePIDInFileName,
                            bool detailedExceptions)
        {
            // A second call while initialized is ignored, so settings can only change after Close
            // or through the internal rollover, which clears the flag first.
            if (!m_Initialized)
            {
                try
                {
                    m_LogFileHeaderDelegate = logFileHeaderDelegate;
                    m_IncludePID = includePIDInFileName;
                    m_FilePileSize = historySize;

                    // An age of 0 or less would roll over on every message, so it is clamped to
                    // one day.
                    if (maxFileAgeInDays <= 0)
                    {
                        maxFileAgeInDays = 1;
                    }
                    m_MaxFileAgeInDays = maxFileAgeInDays;

                    m_OutputDirectory = outputDirectory;
                    m_FileName = logFileName;
                    m_Assembly = assembly;

                    if (m_Assembly != null)
                    {
                        m_MsgPrefix = AssemblyInfoReader.GetAssemblyProduct(m_Assembly); // Inform listener about message source
                    }
                    // The switch default is replaced immediately by the level passed in.
                    m_TraceLevel = new TraceSwitch("UMTraceSwitch", null, "Info");


                    m_TraceLevel.Level = traceLevel;

                    DetailedExceptions = detailedExceptions;


                    // Off is raised to Error, so errors are always logged once the tracer is
                    // initialized.
                    if (m_TraceLevel.Level == TraceLevel.Off)
                    {
                        m_TraceLevel.Level = TraceLevel.Error;
                    }

                    if (!Directory.Exists(outputDirectory))
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }

                    //Check the age of last logfile first...
                    string filePath;
                    // Reuses the newest matching file, by creation time, unless it is older than
                    // the maximum age. Otherwise a new dated name is made.
                    if (GetLastFile(out filePath, out m_FileCreationDate))
                    {
                        if (CheckFileAge())
                        {
                            GetNewFilePath(out filePath, out m_FileCreationDate);
                        }
                    }
                    else
                    {
                        GetNewFilePath(out filePath, out m_FileCreationDate);
                    }

                    // Runs before the writer opens the target file, and never deletes the file
                    // about to be used.
                    SweepFilePile(filePath);

                    FileInfo fileInfo = new FileInfo(filePath);
                    // A BOM and the schema line are written only when the file is new. Appending
                    // to an existing file adds neither again.
                    bool appendBOM = !fileInfo.Exists;

                    // The StreamWriter is owned by the listener and is closed with it in Close or
                    // at rollover.
                    StreamWriter logFile = new StreamWriter(filePath, true, new UTF8Encoding(appendBOM));
                    TextWriterTraceListener fileListener = new TextWriterTraceListener(logFile, m_MsgPrefix);
                    Trace.Listeners.Add(fileListener);

                    if (appendBOM)
                    {
                        Trace.WriteLineIf(m_TraceLevel.TraceError, m_TraceFileSchema);
                    }

                    LogFilePath = filePath;
                }
                catch (Exception ex)
                {
                    // Initialization failures such as an unwritable directory are thrown as
                    // TraceException, and m_Initialized stays false.
                    throw new TraceException("Tracer: could not InitTracer!", ex);
                }

                // Set before the header is written because GenerateHeaderMessage and Message both
                // return early while it is false.
                m_Initialized = true;
                GenerateHeaderMessage();
            }
        }

        /// <summary>
        /// Close tracer.
        /// </summary>
        public static void Close()
        {
            // Cleared first so logging calls that start afterwards return early. Close does not
            // take m_SyncRoot, so a write already in progress is not waited for.
            m_Initialized = false;

            // Closes every Trace listener in the process, not only this tracer's file listener.
            foreach (TraceListener traceListener in Trace.Listeners)
            {
                traceListener.Close();
                traceListener.Dispose();
            }

            while (Trace.Listeners.Count > 0)
            {
                Trace.Listeners.RemoveAt(0);
            }

            // Trace.Close flushes and closes all listeners. After this, InitTracer can be called
            // again with new settings.
            Trace.Close();
        }

        /// <summary>
        /// Sets a new tracelevel
        /// </summary>
        /// <param name="traceLevel">The state can be one of Error, Warning, Info or Verbose</param>
        /// <returns>Returns true if a new tracelevel was set, returns false if the tracer is not initialized</returns>
        public static bool SetTraceLevel(TraceLevel traceLevel)
        {
            if (m_Initialized)
            {
                m_TraceLevel.Level = traceLevel;

                Info("---------- The TraceLevel was set to {0} ----------", m_TraceLevel.Level.ToString());
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get TraceLevel.
        /// </summary>
        /// <returns>The TraceLevel.</returns>
        public static TraceLevel GetTraceLevel()
        {
            // Throws NullReferenceException before InitTracer, because the switch is only created
            // there.
            return m_TraceLevel.Level;
        }
        #endregion Tracer initialization/termination/settings

        #region Log message methods

        /// <summary>
        /// Logs a TraceMessage.
        /// </summary>
        /// <param name="traceMessage">The TraceMessage.</param>
        public static void Message(TraceMessage traceMessage)
        {
            // Only the initialized check runs under the lock. The filter checks after it read the
            // level without locking.
            lock (m_SyncRoot)
            {
                if (!m_Initialized)
                {
                    return;
                }
            }

            if (traceMessage.Message == null)
            {
                return;
            }

            // The TraceLevel values rise from Error to Verbose, so a message is written only when
            // its level is at or below the configured one.
            if (m_TraceLevel.Level < traceMessage.Message.Level)
            {
                return;
            }

            lock (m_SyncRoot)
            {
                TraceListener traceListener = Trace.Listeners[m_MsgPrefix];
                // Rolls over when the day limit has passed, or when the named listener was removed
                // elsewhere, for example by Close. The rest of this comment reads: first check
                // whether the day limit has passed ...
                if (CheckFileAge() ||           // ... or closed the current one ...
                    traceListener == null)      // ... or could not find the required TraceListener anymore
                {
                    if (traceListener != null)
                    {
                        traceListener.Close();
                    }

                    Trace.Listeners.Remove(m_MsgPrefix);
                    // Cleared so the InitTracer guard lets re-initialization run with the stored
                    // settings. The lock is re-entrant, so the header written during init does not
                    // deadlock.
                    m_Initialized = false;
                    InitTracer(m_OutputDirectory, m_FileName, m_Assembly, m_TraceLevel.Level, m_LogFileHeaderDelegate, m_FilePileSize, m_MaxFileAgeInDays, m_IncludePID, DetailedExceptions);

                    if (traceListener == null)
                    {
                        // Logged after re-init so the note lands in the new file.
                        GenerateErrorMessage(null, "Reinitialized tracer because the required TraceListener was not available anymore.");
                    }
                }

                string traceMessageLine;

                traceMessageLine = FormatTraceMessage(traceMessage.TimeStamp, traceMessage.ModuleName, traceMessage.MethodName, traceMessage.Message);
                // Trace.WriteLine goes to every registered listener, not only the file.
                Trace.WriteLine(traceMessageLine);

                if (traceMessage.DetailMessageList != null)
                {
                    // Write all detail messages
                    foreach (TraceMessageItem item in traceMessage.DetailMessageList)
                    {
                        traceMessageLine = FormatDetailTraceMessage(item);
                        Trace.WriteLine(traceMessageLine);
                    }
                }
                // Flushed after each message so lines reach disk even if the process ends
                // abruptly.
                Trace.Flush();
            }
        }

        /// <summary>
        /// Logs a Status.
        /// </summary>
        /// <param name="status">The Status.</param>
        public static void Message(Status status)
        {
            // Checked without the lock, unlike the other Message overload.
            if (!m_Initialized)
            {
                return;
            }

            if (status == null)
            {
                return;
            }

            // Index 1 skips this method's frame, so the caller of Message(Status) is recorded.
            TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(1, status);
            Message(traceMessage);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Verbose
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Verbose(string message, params string[] args)
        {
            GenerateVerboseMessage(null, null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Verbose
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name</param>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Verbose(object sender, string message, params string[] args)
        {
            GenerateVerboseMessage(sender, null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Verbose
        /// </summary>
        /// <param name="status">The status object</param>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Verbose(Status status, string message, params string[] args)
        {
            GenerateVerboseMessage(null, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Verbose
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Verbose(object sender, Status status, string message, params string[] args)
        {
            GenerateVerboseMessage(sender, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Info
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Info(string message, params string[] args)
        {
            GenerateInfoMessage(null, null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Info
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Info(object sender, string message, params string[] args)
        {
            GenerateInfoMessage(sender, null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Info
        /// </summary>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Info(Status status, string message, params string[] args)
        {
            GenerateInfoMessage(null, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Info
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Info(object sender, Status status, string message, params string[] args)
        {
            GenerateInfoMessage(sender, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Warning
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Warning(string message, params string[] args)
        {
            GenerateWarningMessage(null, null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Warning
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Warning(object sender, string message, params string[] args)
        {
            GenerateWarningMessage(sender, null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Warning
        /// </summary>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Warning(Status status, string message, params string[] args)
        {
            GenerateWarningMessage(null, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Warning
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Warning(object sender, Status status, string message, params string[] args)
        {
            GenerateWarningMessage(sender, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Warning
        /// </summary>
        /// <param name="exception">Accepts an exception</param>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Warning(Exception exception, string message, params string[] args)
        {
            GenerateExceptionMessage(null, exception, TraceLevel.Warning, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Warning
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="exception">Accepts an exception</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Warning(object sender, Exception exception, string message, params string[] args)
        {
            GenerateExceptionMessage(sender, exception, TraceLevel.Warning, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Error
        /// </summary>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Error(string message, params string[] args)
        {
            GenerateErrorMessage(null, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Error
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Error(object sender, string message, params string[] args)
        {
            GenerateErrorMessage(sender, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Error
        /// </summary>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Error(Status status, string message, params string[] args)
        {
            GenerateErrorMessage(null, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Error
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="status">The status object.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Error(object sender, Status status, string message, params string[] args)
        {
            GenerateErrorMessage(sender, status, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Error
        /// </summary>
        /// <param name="exception">Accepts an exception</param>
        /// <param name="message">The message</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Error(Exception exception, string message, params string[] args)
        {
            GenerateExceptionMessage(null, exception, TraceLevel.Error, message, args);
        }

        /// <summary>
        /// Generates a log message with TraceLevel.Error
        /// </summary>
        /// <param name="sender">Can be the sender Object or the sender name.</param>
        /// <param name="exception">Accepts an exception</param>
        /// <param name="message">The message.</param>
        /// <param name="args">Use optional parameters if you do not want to use the String.Format method manually</param>
        public static void Error(object sender, Exception exception, string message, params string[] args)
        {
            GenerateExceptionMessage(sender, exception, TraceLevel.Error, message, args);
        }
        #endregion Log message methods

        #region Format message methods

        /// <summary>
        /// Formats a TraceMessage object for writing it to log file.
        /// </summary>
        /// <param name="timeStamp">The timestamp.</param>
        /// <param name="moduleName">The module name.</param>
        /// <param name="methodName">The name of the method.</param>
        /// <param name="messageItem">The messageItem.</param>
        /// <returns>The message.</returns>
        internal static string FormatTraceMessage(DateTime? timeStamp, string moduleName, string methodName, TraceMessageItem messageItem)
        {
            // TimeStamp
            string message = "";
            // Detail lines pass null, so their timestamp field is empty and the line starts with
            // ';'.
            if (timeStamp != null)
            {
                message = timeStamp.Value.ToString(m_TimeStampFormat);
            }

            // TraceLevel
            switch (messageItem.Level)
            {
                case TraceLevel.Error: message += ";ERR"; break;
                case TraceLevel.Info: message += ";INF"; break;
                case TraceLevel.Verbose: message += ";VBS"; break;
                case TraceLevel.Warning: message += ";WRN"; break;
                // Off and any other value leave the type field empty, keeping the column count at
                // six.
                default: message += ";"; break;
            }

            // Module name, method name
            message += ";" + moduleName + ";" + methodName;

            // Sender
            message += ";";
            if (messageItem.Sender != null)
            {
                message += messageItem.Sender.ToString();
            }

            // Message
            message = message.Replace("\"", "'");
            message += ";\"" + (messageItem.Message ?? "").Replace("\"", "'") + "\"";

            return message;
        }

        /// <summary>
        /// Gets the Trace File shema.
        /// </summary>
        /// <returns>The Trace File shema.</returns>
        internal static string GetTraceFileSchema()
        {
            return m_TraceFileSchema;
        }

        /// <summary>
        /// Formats a detail TraceMessage object for writing it to log file.
        /// </summary>
        /// <param name="messageItem">The messageItem.</param>
        /// <returns>The message.</returns>
        private static string FormatDetailTraceMessage(TraceMessageItem messageItem)
        {
            // Detail lines keep all six columns but leave the timestamp, module and method empty.
            return FormatTraceMessage(null, "", "", messageItem);
        }
        #endregion Format message methods

        #region TraceLevel specific message generation
        private static void GenerateVerboseMessage(object sender, Status status, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < TraceLevel.Verbose)
                {
                    return;
                }

                // Index 2 skips this helper and the public Verbose overload, so the user's calling
                // method is recorded.
                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Verbose, sender, message, args),
                    status);
                Message(traceMessage);
            }
            catch (Exception ex)
            {
                // Errors raised while formatting or writing are passed to InternalError instead of
                // reaching the caller.
                InternalError(ex, "Tracer could not create verbose message");
            }
        }

        private static void GenerateInfoMessage(object sender, Status status, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < TraceLevel.Info)
                {
                    return;
                }

                // Index 2 skips this helper and the public Info overload.
                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info, sender, message, args),
                    status);
                Message(traceMessage);
            }
            catch (Exception ex)
            {
                InternalError(ex, "Tracer could not create info message");
            }
        }

        private static void GenerateWarningMessage(object sender, Status status, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < TraceLevel.Warning)
                {
                    return;
                }

                // Index 2 skips this helper and the public Warning overload.
                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, sender, message, args),
                    status);
                Message(traceMessage);
            }
            catch (Exception ex)
            {
                InternalError(ex, "Tracer could not create warning message");
            }
        }

        private static void GenerateWarningExceptionMessage(object sender, Exception exception, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < TraceLevel.Warning)
                {
                    return;
                }

                // Index 2 skips this helper and the public overload.
                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, sender, message, args));

                if (exception != null)
                {
                    if (DetailedExceptions)
                    {
                        // Trace whole stack trace
                        traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, null, exception.ToString()));
                    }
                    else
                    {
                        // Trace application relevant exception info
                        traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, null, "Exception: {0}", exception.Message));
                        if (exception.Source != null)
                        {
                            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, null, "Source: {0}", exception.Source));
                        }
                        if (exception.TargetSite != null)
                        {
                            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, null, "TargetSite: {0}", exception.TargetSite.ToString()));
                        }
                        if (exception.InnerException != null)
                        {
                            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning, null, "InnerException: {0}", exception.InnerException.Message));
                        }
                    }
                }

                Message(traceMessage);
            }
            catch (Exception ex)
            {
                InternalError(ex, "Tracer could not create warning message");
            }
        }

        private static void GenerateErrorMessage(object sender, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < TraceLevel.Error)
                {
                    return;
                }

                // Index 2 skips this helper and the public Error overload. The rollover path also
                // calls it, but then the stack is deeper.
                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Error, sender, message, args));
                Message(traceMessage);
            }
            catch (Exception ex)
            {
                InternalError(ex, "Tracer could not create error message");
            }
        }

        private static void GenerateErrorMessage(object sender, Status status, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < TraceLevel.Error)
                {
                    return;
                }

                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Error, sender, message, args),
                    status);
                Message(traceMessage);
            }
            catch (Exception ex)
            {
                InternalError(ex, "Tracer could not create error message");
            }
        }

        private static void GenerateExceptionMessage(object sender, Exception exception, TraceLevel level, string message, params string[] args)
        {
            try
            {
                if (!m_Initialized)
                {
                    return;
                }

                if (m_TraceLevel.Level < level)
                {
                    return;
                }

                // Index 2 skips this helper and the public Warning or Error overload.
                TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(
                    2,
                    TraceMessageCreator.CreateTraceMessageItem(level, sender, message, args));

                if (exception != null)
                {
                    // The detailed form writes exception.ToString(), which includes inner
                    // exceptions and stack traces. The short form gives only the message, source,
                    // target site and the inner exception's message, one level deep.
                    if (DetailedExceptions)
                    {
                        // Trace whole stack trace
                        traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level, null, exception.ToString()));
                    }
                    else
                    {
                        // Trace application relevant exception info
                        traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level, null, "Exception: {0}", exception.Message));
                        if (exception.Source != null)
                        {
                            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level, null, "Source: {0}", exception.Source));
                        }
                        if (exception.TargetSite != null)
                        {
                            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level, null, "TargetSite: {0}", exception.TargetSite.ToString()));
                        }
                        if (exception.InnerException != null)
                        {
                            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level, null, "InnerException: {0}", exception.InnerException.Message));
                        }
                    }
                }

                Message(traceMessage);
            }
            catch (Exception ex)
            {
                InternalError(ex, "Tracer could not create message");
            }
        }

        /// <summary>
        /// Write diagnostic information to logs.
        /// </summary>
        private static void GenerateHeaderMessage()
        {
            // Called from InitTracer only after the flag is set, so this check passes on that
            // path.
            if (!m_Initialized)
            {
                return;
            }

            TraceMessageItem traceMessageItem = TraceMessageCreator.CreateTraceMessageItem(
                                                    TraceLevel.Info, null,
                                                    "---------- Start trace for: {0}, version: {1} ----------",
                                                    m_Assembly == null ? "" : AssemblyInfoReader.GetAssemblyTitle(m_Assembly),
                                                    m_Assembly == null ? "" : AssemblyInfoReader.GetAssemblyFileVersion(m_Assembly));

            // -1 skips the stack lookup, so the header line has empty module and method fields.
            TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(-1, traceMessageItem);

            // Write some more info
            traceMessageItem = TraceMessageCreator.CreateTraceMessageItem(
                                    TraceLevel.Info, null,
                                    "Location: {0}, PID: {1}, AssemblyArchitecture: {2}",
                                    m_Assembly == null ? "" : m_Assembly.Location,
                                    Process.GetCurrentProcess().Id.ToString(),
                                    m_Assembly == null ? "" : m_Assembly.GetName().ProcessorArchitecture.ToString());
            traceMessage.AddDetailMessage(traceMessageItem);

            traceMessageItem = TraceMessageCreator.CreateTraceMessageItem(
                                    TraceLevel.Info, null,
                                    "Trace level: " + m_TraceLevel.Level.ToString());
            traceMessage.AddDetailMessage(traceMessageItem);

            traceMessageItem = TraceMessageCreator.CreateTraceMessageItem(
                                    TraceLevel.Info, null,
                                    "Tracefile age: {0} day(s), history size: {1}",
                                    m_MaxFileAgeInDays.ToString(),
                                    m_FilePileSize.ToString());
            traceMessage.AddDetailMessage(traceMessageItem);

            // Write some custom file header information (if any)
            // This can be used for extra app-dependent information
            if (m_LogFileHeaderDelegate != null)
            {
                // A null list returned by the delegate would throw in the foreach below.
                List<string> fileHeaderLines = m_LogFileHeaderDelegate();

                foreach (string line in fileHeaderLines)
                {
                    traceMessageItem = TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info, null, line);
                    traceMessage.AddDetailMessage(traceMessageItem);
                }
            }

            // Log TraceMessage with its detail messages
            Message(traceMessage);
        }

        #endregion TraceLevel specific message generation

        #region Helper methods

        private static void InternalError(Exception exception, string message, params string[] args)
        {
            try
            {
                // With no args, a message containing braces makes string.Format throw. That
                // becomes a TraceException sent back to the caller.
                message = string.Format(message, args);
                // Goes to all Trace listeners, bypassing the level switch and the line format.
                Trace.TraceError(message);
                if (exception != null)
                {
                    Trace.TraceError(exception.ToString());
                }
                Trace.Flush();

            }
            catch (Exception ex)
            {
                throw new TraceException("Tracer could not create message. Details: " + ex.Message, ex);
            }
        }

        private static bool GetLastFile(out string fileName, out DateTime creationDate)
        {
            DirectoryInfo dinfo = new DirectoryInfo(m_OutputDirectory);

            string filename;
            if (m_IncludePID)
            {
                // '?' matches exactly one character, so only the names dated exactly like
                // GetNewFilePath's output match, e.g. App_2024-01-31.log. With PID, only this
                // process's files match.
                filename = Path.GetFileNameWithoutExtension(m_FileName) + "_????-??-??_" + Process.GetCurrentProcess().Id + Path.GetExtension(m_FileName);
            }
            else
            {
                filename = Path.GetFileNameWithoutExtension(m_FileName) + "_????-??-??" + Path.GetExtension(m_FileName);
            }

            List<FileInfo> allFilesList = new List<FileInfo>(dinfo.GetFiles(filename, SearchOption.TopDirectoryOnly));
            if (allFilesList.Count > 0)
            {
                allFilesList.Sort(delegate(FileInfo x, FileInfo y)
                        {
                            // Sorted newest first by creation time, which is then truncated to the
                            // date to track the file's age.
                            return y.CreationTime.CompareTo(x.CreationTime);
                        });

                creationDate = allFilesList[0].CreationTime.Date;
                fileName = allFilesList[0].FullName;
                return true;
            }

            fileName = String.Empty;
            creationDate = DateTime.MinValue;

            return false;
        }

        private static void GetNewFilePath(out string fileName, out DateTime creationDate)
        {
            creationDate = DateTime.Now.Date;
            // Inserts the suffix before the last dot of the full path. If m_FileName has no
            // extension, LastIndexOf returns -1 and Insert throws.
            string tempName = m_OutputDirectory + "\\" + m_FileName;
            string str = "_" + creationDate.ToString("yyyy-MM-dd");

            if (m_IncludePID)
            {
                str += "_" + Process.GetCurrentProcess().Id;
            }

            fileName = tempName.Insert(tempName.LastIndexOf("."), str);
        }

        private static bool CheckFileAge()
        {
            // Age is counted from midnight of the creation day, so with 1 day a file rolls over at
            // the first message after midnight.
            DateTime dt = new DateTime(m_FileCreationDate.Year, m_FileCreationDate.Month, m_FileCreationDate.Day);
            // Uses local time here, like the file names, so daylight-saving changes can shift a
            // rollover by an hour.
            TimeSpan t = DateTime.Now.Subtract(dt);
            if ((int)t.TotalDays >= m_MaxFileAgeInDays)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private static void SweepFilePile(string filePathToExclude)
        {
            DirectoryInfo dinfo = new DirectoryInfo(m_OutputDirectory);

            // The wildcard matches every file sharing the base name and extension, including other
            // processes' PID files, so all of them count toward the history size.
            string filename = Path.GetFileNameWithoutExtension(m_FileName) + "*" + Path.GetExtension(m_FileName);
            List<FileInfo> allFilesList = new List<FileInfo>(dinfo.GetFiles(filename, SearchOption.TopDirectoryOnly));
            // Sorted oldest first by last write. Count - size + 1 files are removed, e.g. 14 files
            // with size 14 deletes 1, leaving room for the file about to be opened.
            if (allFilesList.Count >= m_FilePileSize)
            {
                allFilesList.Sort(delegate(FileInfo x, FileInfo y)
                        {
                            return x.LastWriteTime.CompareTo(y.LastWriteTime);
                        });

                for (int i = 0; i <= allFilesList.Count - m_FilePileSize; i++)
                {
                    try
                    {
                        // The active file is skipped even if it falls in the delete range, so the
                        // history can then exceed the size by one.
                        if (allFilesList[i].FullName != filePathToExclude)
                        {
                            allFilesList[i].Delete();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed delete, for example a file locked by another process, is
                        // reported and the sweep goes on.
                        InternalError(ex, "Tracer could not delete old files");
                    }
                }
            }
        }
        #endregion Helper methods
    }



}
