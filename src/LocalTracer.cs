using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace Microsoft.UltraCam.Core.Managed
{
  /// <summary>
  /// A simple tracer class to write tracer message to a file.
  /// This class is thread save
  /// </summary>
  public class LocalTracer
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public LocalTracer()
    {
      // This is the only lock object for all writes. A C# lock is re-entrant on the same thread,
      // so a public method that already holds SyncRoot can call Message, which locks it again,
      // without deadlocking.
      SyncRoot = new object();
    }

    /// <summary>
    /// Initializes the tracer
    /// </summary>
    /// <param name="listener">Can be null</param>
    /// <param name="level"></param>
    /// <param name="assembly"></param>
    /// <param name="logFileHeaderDelegate"></param>
    /// <param name="forwardToStandardTracer"></param>
    public void Init(TraceListener listener, TraceLevel level, Assembly assembly, Func<List<string>> logFileHeaderDelegate, bool forwardToStandardTracer)
    {
      // Init runs without taking SyncRoot, so it should finish before other threads trace through
      // this instance.
      Listener = listener;
      TraceLevel = level;
      ForwardToStandardTracer = false; // The header message is not forwarded to the standard tracer
      // This must be true before the header is generated, because GenerateHeaderMessage and
      // Message both return early while it is false.
      m_Initialized = true;

      if(Listener != null)
      {
        // The schema line is written first, so it precedes the header and every later message in
        // the file. It goes only to the local listener.
        Listener.WriteLine(Tracer.GetTraceFileSchema());
      }
      // Exceptions while building the header are not caught here. A null assembly or a header
      // delegate that returns null throws out of Init, leaving the tracer marked initialized with
      // forwarding still off.
      GenerateHeaderMessage(assembly, logFileHeaderDelegate);

      ForwardToStandardTracer = forwardToStandardTracer;
    }

    private bool m_Initialized = false;
    /// <summary>
    /// Closes the tracer and closes and destroys 
    /// the underlying TraceListener objects.
    /// </summary>
    public void Close()
    {
      // The lock keeps a message that is being written from interleaving with flushing and closing
      // the listener.
      lock (SyncRoot)
      {
        if (Listener != null)
        {
          // Flushed before Close so that buffered lines reach the file.
          Listener.Flush();
          Listener.Close();
          Listener.Dispose();
        }
      }
    }

    /// <summary>
    /// Writes a trace message to the actual trace listener.
    /// </summary>
    /// <param name="traceMessage">A ready trace message</param>
    public void Message(TraceMessage traceMessage)
    {
      lock (SyncRoot)
      {
        // Messages that arrive before Init are dropped without an error.
        if (!m_Initialized)
          return;

        // With a null listener nothing is written locally, but the message can still be forwarded
        // below.
        if (Listener != null)
        {
          //Write header
          string formattedMessage = FormatTraceMessage(traceMessage.TimeStamp, traceMessage.ModuleName,
                                                             traceMessage.MethodName, traceMessage.Message);
          // The header line carries timestamp, module and method, and each detail line after it is
          // written without them.
          Listener.WriteLine(formattedMessage);

          //Write detail message list
          foreach (var traceMessageItem in traceMessage.DetailMessageList)
          {
            formattedMessage = FormatDetailTraceMessage(traceMessageItem);
            Listener.WriteLine(formattedMessage);
          }

          // Flushed once per message, after the header line and all detail lines, rather than
          // after each line.
          Listener.Flush();
        }

        // Forwarding happens after the local write and while SyncRoot is still held, so the
        // standard tracer receives messages in the same order as this file.
        if (ForwardToStandardTracer)
        {
          Tracer.Message(traceMessage);  // The Tracer will not/must not create a new TraceMessage
                                         // becasue this would render module/method names wrong
                                         // (that would be the name from the Tracer class)
        }
      }
    }

    /// <summary>
    /// Writes a trace message to the actual trace listener.
    /// </summary>
    /// <param name="status">A filled status to be tracter</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Message(Status status, int stackFrameIndex = 1)
    {
      lock (SyncRoot)
      {
        // An uninitialized tracer or a null status writes nothing and raises no error.
        if (!m_Initialized)
          return;

        if (status == null)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex, status);
        Message(traceMessage);
      }
    }

    /// <summary>
    /// Writes a Verbose message.
    /// </summary>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Verbose(string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        // Every level overload locks SyncRoot and hands over to a Generate method. Any sender,
        // status or exception the overload does not take is passed as null.
        this.GenerateVerboseMessage(null/*=sender*/, null/*=status*/, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Verbose message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Verbose(object sender, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateVerboseMessage(sender, null/*=status */, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Verbose message.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Verbose(Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateVerboseMessage(null/*=sender*/, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Verbose message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Verbose(object sender, Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateVerboseMessage(sender, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Info message.
    /// </summary>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Info(string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateInfoMessage(null/*=sender*/, null/*=status */, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Info message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Info(object sender, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateInfoMessage(sender, null/*=status */, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Info message.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Info(Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateInfoMessage(null/*=sender*/, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Info message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Info(object sender, Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateInfoMessage(sender, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Warning message.
    /// </summary>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Warning(string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateWarningMessage(null/*=sender*/, null/*=status */, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Warning message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Warning(object sender, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateWarningMessage(sender, null/*=status */, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Warning message.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Warning(Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateWarningMessage(null/*=sender*/, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Warning message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Warning(object sender, Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateWarningMessage(sender, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes a Warning message based on an exception.
    /// </summary>
    /// <param name="exception">Runtime exception</param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Warning(Exception exception, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      this.GenerateExceptionMessage(null/*=sender*/, exception, TraceLevel.Warning, message, stackFrameIndex, messageArgs);
    }

    /// <summary>
    /// Writes a Warning message based on an exception.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="exception">Runtime exception</param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Warning(object sender, Exception exception, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      this.GenerateExceptionMessage(sender, exception, TraceLevel.Warning, message, stackFrameIndex, messageArgs);
    }

    /// <summary>
    /// Writes an Error message.
    /// </summary>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Error(string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateErrorMessage(null/*=sender*/, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Error message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Error(object sender, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateErrorMessage(sender, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Error message.
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Error(Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateErrorMessage(null/*=sender*/, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Error message.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="status"></param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Error(object sender, Status status, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateErrorMessage(sender, status, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Error message based on an exception.
    /// </summary>
    /// <param name="exception">Runtime exception</param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Error(Exception exception, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateExceptionMessage(null/*=sender*/, exception, TraceLevel.Error, message, stackFrameIndex, messageArgs);
      }
    }

    /// <summary>
    /// Writes an Error message based on an exception.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="exception">Runtime exception</param>
    /// <param name="message">A message can have placeholders for message args</param>
    /// <param name="messageArgs">0 or more, if message has placeholders</param>
    /// <param name="stackFrameIndex">Determines how far back the stack trace should be made to get the actual calling method</param>
    public void Error(object sender, Exception exception, string message, int stackFrameIndex = 2, params string[] messageArgs)
    {
      lock (SyncRoot)
      {
        this.GenerateExceptionMessage(sender, exception, TraceLevel.Error, message, stackFrameIndex, messageArgs);
      }
    }

    static private string FormatTraceMessage(Nullable<DateTime> timeStamp, string moduleName, string methodName, TraceMessageItem messageItem)
    {
      // Delegates to Tracer.FormatTraceMessage, so lines in this file share the standard tracer's
      // format.
      return Tracer.FormatTraceMessage(timeStamp, moduleName, methodName, messageItem);
    }

    static private string FormatDetailTraceMessage(TraceMessageItem messageItem)
    {
      // A null timestamp and empty module and method names set a detail line apart from its header
      // line.
      return FormatTraceMessage(null, "", "", messageItem);
    }

    private void GenerateVerboseMessage(object sender, Status status, String message, int stackFrameIndex, params string[] messageArgs)
    {
      try
      {
        if (!m_Initialized)
          return;

        // TraceLevel is ordered Off=0, Error=1, Warning=2, Info=3, Verbose=4, and a message passes
        // when the configured level is at least its own. Example: with level Info (3), Verbose (4)
        // is dropped while Info, Warning and Error are written.
        if (TraceLevel < TraceLevel.Verbose)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex,
                                                                          TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Verbose,
                                                                                                                    sender,
                                                                                                                    message,
                                                                                                                    messageArgs),
                                                                          status);
        Message(traceMessage);
      }
      catch (Exception ex)
      {
        // Errors while building or writing a message are not thrown to the caller. They go to the
        // standard System.Diagnostics trace instead, although InternalError itself can still throw
        // a TraceException.
        InternalError(ex, "Tracer could not create verbose message");
      }
    }

    private void GenerateInfoMessage(object sender, Status status, String message, int stackFrameIndex, params string[] messageArgs)
    {
      try
      {
        if (!m_Initialized)
          return;

        if (TraceLevel < TraceLevel.Info)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex,
                                                                          TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info,
                                                                                                                          sender,
                                                                                                                          message,
                                                                                                                          messageArgs),
                                                                          status);
        Message(traceMessage);
      }
      catch (Exception ex)
      {
        InternalError(ex, "Tracer could not create info message");
      }
    }

    private void GenerateWarningMessage(object sender, Status status, String message, int stackFrameIndex, params string[] messageArgs)
    {
      try
      {
        if (!m_Initialized)
          return;

        if (TraceLevel < TraceLevel.Warning)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex,
                                                                          TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Warning,
                                                                                                                          sender,
                                                                                                                          message,
                                                                                                                          messageArgs),
                                                                          status);
        Message(traceMessage);
      }
      catch (Exception ex)
      {
        InternalError(ex, "Tracer could not create warning message");
      }
    }

    /// <summary>
    /// Same as the overload below, but builds the message without a status.
    /// </summary>
    private void GenerateErrorMessage(object sender, String message, int stackFrameIndex, string[] messageArgs)
    {
      try
      {
        if (!m_Initialized)
          return;

        if (TraceLevel < TraceLevel.Error)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex, TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Error, sender, message, messageArgs));
        Message(traceMessage);
      }
      catch (Exception ex)
      {
        LocalTracer.InternalError(ex, "Tracer could not create error message");
      }
    }

    private void GenerateErrorMessage(object sender, Status status, String message, int stackFrameIndex, params string[] messageArgs)
    {
      try
      {
        if (!m_Initialized)
          return;

        if (TraceLevel < TraceLevel.Error)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex,
                                                                          TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Error,
                                                                                                                          sender,
                                                                                                                          message,
                                                                                                                          messageArgs),
                                                                          status);
        Message(traceMessage);
      }
      catch (Exception ex)
      {
        LocalTracer.InternalError(ex, "Tracer could not create error message");
      }
    }

    private void GenerateExceptionMessage(object sender, Exception exception, TraceLevel level, String message, int stackFrameIndex, params string[] messageArgs)
    {
      try
      {
        if (!m_Initialized)
          return;

        // A message with an exception uses the level check of its own level. A Warning with an
        // exception is dropped when the tracer level is Error.
        if (TraceLevel < level)
          return;

        TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(stackFrameIndex,
                                                                          TraceMessageCreator.CreateTraceMessageItem(level,
                                                                                                                          sender,
                                                                                                                          message,
                                                                                                                          messageArgs));

        // With a null exception only the message itself is written, with no detail lines.
        if (exception != null)
        {
          if (DetailedExceptions)
          {
            // Exception.ToString includes the type, message, stack trace and the whole
            // inner-exception chain, all in one detail item.
            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level, null, exception.ToString()));
          }
          else
          {
            // Exception-message
            traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level,
                                                                                        null /*=sender*/,
                                                                                        "Exception: {0}", exception.Message));
            // Exception-Source
            if (exception.Source != null)
            {
              // Source and TargetSite can be null, so each gets its own line only when it is set.
              traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level,
                                                                                          null /*=sender*/,
                                                                                          "Source: {0}", exception.Source));
            }

            // Exception-TargetSite
            if (exception.TargetSite != null)
            {
              traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level,
                                                                                          null /*=sender*/,
                                                                                          "TargetSite: {0}", exception.TargetSite.ToString()));
            }

            // Inner-Exception
            if (exception.InnerException != null)
            {
              // Only the message of the first inner exception is written here, not deeper inner
              // exceptions or stack traces.
              traceMessage.AddDetailMessage(TraceMessageCreator.CreateTraceMessageItem(level,
                                                                                          null /*=sender*/,
                                                                                          "InnerException: {0}", exception.InnerException.Message));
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
    /// Builds the whole header as one message, with detail lines for location, process id,
    /// architecture, trace level and any caller lines. It goes straight to Message, which applies
    /// no level check, so the header is written at every trace level.
    /// </summary>
    private void GenerateHeaderMessage(Assembly assembly, Func<List<string>> logFileHeader)
    {
      if (!m_Initialized)
        return;

      TraceMessageItem item = TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info, null /*=sender*/,
                                 "---------- Start trace for: {0}, version: {1} ----------",
                                 new string[] { AssemblyInfoReader.GetAssemblyTitle(assembly), AssemblyInfoReader.GetAssemblyFileVersion(assembly) });

      TraceMessage traceMessage = TraceMessageCreator.CreateTraceMessage(-1, item);

      item = TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info, null /*=sender*/,
          "Location: {0}, PID: {1}, AssemblyArchitecture: {2}",
          new string[] { assembly.Location, Process.GetCurrentProcess().Id.ToString(), assembly.GetName().ProcessorArchitecture.ToString() });
      traceMessage.AddDetailMessage(item);

      item = TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info, null /*=sender*/,
          "Trace level: " + TraceLevel.ToString());
      traceMessage.AddDetailMessage(item);

      if (logFileHeader != null)
      {
        // The delegate is called once per Init. Each string in the returned list becomes one
        // detail line, and an empty list adds none.
        var lines = logFileHeader();
        foreach (var line in lines)
        {
          item = TraceMessageCreator.CreateTraceMessageItem(TraceLevel.Info, null /*=sender*/, (String)line);
          traceMessage.AddDetailMessage(item);
        }
      }

      Message(traceMessage);
    }

    /// <summary>
    /// Reports through System.Diagnostics.Trace rather than this tracer's listener, so a failing
    /// listener is not used again to report its own failure.
    /// </summary>
    private static void InternalError(Exception exception, string message, params string[] messageArgs)
    {
      try
      {
        // string.Format runs even when there are no args, so a message containing literal braces
        // would throw here and surface as a TraceException.
        message = string.Format(message, messageArgs);

        Trace.TraceError(message);
        if (exception != null)
        {
          Trace.TraceError(exception.ToString());
        }
        Trace.Flush();
      }
      catch (Exception ex)
      {
        // This is the only path by which a failed trace call throws out of the Generate methods.
        throw new TraceException("Tracer could not create message. Details: " + ex.Message, ex);
      }
    }

    private bool ForwardToStandardTracer { get; set; }
    private bool DetailedExceptions { get; set; }
    private System.Diagnostics.TraceListener Listener { get; set; }
    private TraceLevel TraceLevel { get; set; }
    private Object SyncRoot { get; set; }
  }
}
