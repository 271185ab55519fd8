/*
 * These tests drive the static tracer against a log file in a new temporary folder and read the
 * file back after each call. Every checked line has the form
 * Timestamp;Type;Module;Method;Unit;"Message": a schema line comes first and a start-trace header
 * follows it. The tracer is static, so Dispose closes it after each test and the next InitTracer
 * starts fresh. The tests cover level filtering, output for Status and exceptions, changing the
 * level, reopening after the listeners are removed, trimming old log files and closing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.UltraCam.Core.Managed;
using Xunit;

namespace ManagedCore.Tests
{
    public class TracerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own log folder.
        /// </summary>
        private readonly string m_Folder = TestFolder.Create();

        public void Dispose()
        {
            Tracer.Close();
        }

        /// <summary>
        /// The callback adds one custom header line, and historySize caps how many App*.log files
        /// stay in the folder.
        /// </summary>
        private void Init(TraceLevel level, bool detailedExceptions = false, int historySize = 14)
        {
            Tracer.InitTracer(m_Folder, "App.log", typeof(TracerTests).Assembly, level,
                () => new List<string> { "custom header line" }, historySize, 1, false, detailedExceptions);
        }

        private static string[] ReadLog()
        {
            // FileShare.ReadWrite is needed because the tracer may still hold the log open for
            // writing; without it this open could fail with a sharing violation.
            using (var stream = new FileStream(Tracer.LogFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                // Empty entries are dropped, so the trailing newline leaves no blank last element
                // and Last() is the last line written.
                return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        [Fact]
        public void WritesSchemaAndDefaultHeader()
        {
            Tracer.InitTracer(m_Folder, "App.log", typeof(TracerTests).Assembly, TraceLevel.Info);
            Tracer.Info("first {0}", "message");
            string[] lines = ReadLog();
            // The file may begin with a UTF-8 byte order mark, which is trimmed before comparing.
            Assert.Equal("Timestamp;Type;Module;Method;Unit;Message", lines[0].TrimStart('\uFEFF'));
            Assert.Contains("---------- Start trace for:", lines[1]);
            // System-information header lines leave the Module, Method and Unit fields empty.
            Assert.Contains(lines, l => l.StartsWith(";INF;;;;\"OS: "));
            Assert.Contains(lines, l => l.StartsWith(";INF;;;;\"PhysicalMemory: "));
            // Module is the calling assembly's file name, Method is the calling method's name, and
            // "{0}" has been filled with "message".
            Assert.EndsWith(";INF;ManagedCore.Tests.dll;WritesSchemaAndDefaultHeader;;\"first message\"", lines.Last());
        }

        [Fact]
        public void InitWithoutAssemblyWritesHeader()
        {
            // A null assembly still produces the start-trace header.
            Tracer.InitTracer(m_Folder, "App.log", null, TraceLevel.Info);
            Tracer.Info("no assembly");
            string[] lines = ReadLog();
            Assert.Contains("---------- Start trace for:", lines[1]);
            Assert.EndsWith("\"no assembly\"", lines.Last());
        }

        [Fact]
        public void LeavesOutMessagesUnderTheLevel()
        {
            Init(TraceLevel.Warning);
            Tracer.Info("info line");
            Tracer.Verbose("verbose line");
            Tracer.Warning("warning line");
            string[] lines = ReadLog();
            Assert.DoesNotContain(lines, l => l.Contains("info line") || l.Contains("verbose line"));
            // Only the warning passes the Warning level, so it is the last line.
            Assert.Contains(";WRN;", lines.Last());
        }

        [Fact]
        public void StatusWritesDescriptionAndItems()
        {
            Init(TraceLevel.Info);
            var status = new Status("loading failed");
            status.AddError(ComponentType.NOT_DEFINED, 5, "disk full");
            status.AddWarning("slow");
            Tracer.Error(status, "load");
            // The last four lines hold, in order, the call's message, the status description, and
            // one line per item. The error item has its component in the Unit field and its code
            // added as "(error_code=5)". The warning item is written as WRN although it was logged
            // through Error.
            string[] lines = ReadLog().Reverse().Take(4).Reverse().ToArray();
            Assert.EndsWith(";ERR;ManagedCore.Tests.dll;StatusWritesDescriptionAndItems;;\"load\"", lines[0]);
            Assert.Equal(";ERR;;;;\"loading failed\"", lines[1]);
            Assert.Equal(";ERR;;;NOT_DEFINED;\"disk full (error_code=5)\"", lines[2]);
            Assert.Equal(";WRN;;;NOT_DEFINED;\"slow\"", lines[3]);
        }

        [Fact]
        public void ExceptionWritesMessageOrWholeText()
        {
            var exception = new InvalidOperationException("outer", new Exception("inner"));
            Init(TraceLevel.Info);
            Tracer.Error(exception, "failed");
            string[] lines = ReadLog();
            // The line returned by Init's header callback is written as an INF line.
            Assert.Contains(";INF;;;;\"custom header line\"", lines);
            // Without detailed exceptions, the exception and its inner exception each get their
            // own line carrying only the message.
            Assert.Contains(";ERR;;;;\"Exception: outer\"", lines);
            Assert.Contains(";ERR;;;;\"InnerException: inner\"", lines);
            Tracer.Close();

            Init(TraceLevel.Info, true);
            Tracer.Warning(exception, "failed again");
            // With detailed exceptions, the whole exception text, including the "--->" inner
            // chain, is written at the call's level, here WRN.
            Assert.Contains(ReadLog(), l => l.StartsWith(";WRN;;;;\"System.InvalidOperationException: outer ---> System.Exception: inner"));
        }

        [Fact]
        public void SetTraceLevelNeedsInit()
        {
            // Before any InitTracer, SetTraceLevel returns false.
            Assert.False(Tracer.SetTraceLevel(TraceLevel.Verbose));
            Init(TraceLevel.Error);
            Assert.True(Tracer.SetTraceLevel(TraceLevel.Verbose));
            Tracer.Verbose("now visible");
            Assert.Contains("now visible", ReadLog().Last());
        }

        [Fact]
        public void RemovedListenerReopensTheFile()
        {
            Init(TraceLevel.Info);
            // Closing and clearing every listener takes the tracer's output away; the next call
            // reopens the file and logs "Reinitialized tracer" before the message.
            foreach (TraceListener listener in Trace.Listeners)
            {
                listener.Close();
            }
            Trace.Listeners.Clear();
            Tracer.Info("after removal");
            string[] lines = ReadLog();
            Assert.Contains(lines, l => l.Contains("Reinitialized tracer"));
            Assert.Contains("after removal", lines.Last());
        }

        [Fact]
        public void HistoryPileKeepsItsSize()
        {
            for (int i = 0; i < 5; i++)
            {
                // Five older files match App*.log before init.
                File.WriteAllText(Path.Combine(m_Folder, "App_old" + i + ".log"), "");
            }
            Init(TraceLevel.Info, false, 3);
            // With a history size of 3, old files are removed until three App*.log files remain,
            // counting the new log.
            Assert.Equal(3, Directory.GetFiles(m_Folder, "App*.log").Length);
        }

        [Fact]
        public void CloseEndsTheWriting()
        {
            Init(TraceLevel.Info);
            Tracer.Info("before close");
            Tracer.Close();
            Tracer.Info("after close");
            string[] lines = ReadLog();
            // The message sent after Close is not written, so "before close" is still the last
            // line.
            Assert.Contains("before close", lines.Last());
        }
    }
}
