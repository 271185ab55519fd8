/*
 * Drives LocalTracer against a TextWriterTraceListener over a StringWriter, so the output can be
 * split into lines and checked against the semicolon-separated format. That output is a header, a
 * start banner, lines from the extra callback, then one line per message plus one per status item.
 * The third test forwards to the process-wide Tracer, which must be initialised first and closed
 * before its log file is read.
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
    public class LocalTracerTests
    {
        /// <summary>
        /// Splits on the platform newline and drops empty entries, so a trailing newline does not
        /// add an empty last element.
        /// </summary>
        private static string[] Lines(StringWriter writer)
        {
            return writer.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void WritesToTheListenerInTheTracerFormat()
        {
            var writer = new StringWriter();
            var tracer = new LocalTracer();
            // Logged before Init, this warning does not reach the listener; the count of 7 lines
            // asserted below depends on that.
            tracer.Warning("before init");
            tracer.Init(new TextWriterTraceListener(writer), TraceLevel.Info, typeof(LocalTracerTests).Assembly,
                () => new List<string> { "extra" }, false);
            var status = new Status();
            status.AddDebugInfo(ComponentType.NOT_DEFINED, "detail");
            // The expected text is "value 7", so of the trailing values only "7" fills {0}; the
            // status adds its debug item as a separate line after the message.
            tracer.Info(status, "value {0}", 2, "7");
            // Verbose is below the Info level passed to Init and is dropped.
            tracer.Verbose("left out");

            string[] lines = Lines(writer);
            Assert.Equal("Timestamp;Type;Module;Method;Unit;Message", lines[0]);
            Assert.Contains("---------- Start trace for: ", lines[1]);
            // Index 4 is the callback's "extra" entry, written with empty timestamp, module,
            // method and unit fields and the message in quotes; indices 2 and 3 are not checked.
            Assert.Equal(";INF;;;;\"extra\"", lines[4]);
            // EndsWith skips the timestamp; the module is the assembly file name and the method is
            // the calling test's name.
            Assert.EndsWith(";INF;ManagedCore.Tests.dll;WritesToTheListenerInTheTracerFormat;;\"value 7\"", lines[5]);
            // The component name of the status item goes into the Unit field.
            Assert.Equal(";INF;;;NOT_DEFINED;\"detail\"", lines[6]);
            Assert.Equal(7, lines.Length);
        }

        [Fact]
        public void LeavesOutMessagesUnderTheLevel()
        {
            var writer = new StringWriter();
            var tracer = new LocalTracer();
            // A null callback is accepted, and no extra lines are written.
            tracer.Init(new TextWriterTraceListener(writer), TraceLevel.Warning, typeof(LocalTracerTests).Assembly, null, false);
            tracer.Info("info line");
            tracer.Warning("warning line");
            string[] lines = Lines(writer);
            Assert.DoesNotContain(lines, l => l.Contains("info line"));
            // Only the last line is checked, because the header lines come before the warning.
            Assert.Contains(";WRN;", lines.Last());
        }

        [Fact]
        public void ForwardsToTheTracer()
        {
            string folder = TestFolder.Create();
            // The Tracer must be initialised before a LocalTracer can forward to it; here it
            // writes Forward.log in a fresh folder at level Info.
            Tracer.InitTracer(folder, "Forward.log", typeof(LocalTracerTests).Assembly, TraceLevel.Info, null, 14, 1, false, false);
            try
            {
                var tracer = new LocalTracer();
                // With a null listener and the last argument true, messages go to the Tracer's log
                // file instead of a listener.
                tracer.Init(null, TraceLevel.Info, typeof(LocalTracerTests).Assembly, null, true);
                tracer.Error("forwarded");
            }
            finally
            {
                // Runs even if Error throws, and comes before the log file is read below.
                Tracer.Close();
            }
            string[] lines = File.ReadAllLines(Tracer.LogFilePath);
            Assert.EndsWith(";ERR;ManagedCore.Tests.dll;ForwardsToTheTracer;;\"forwarded\"", lines.Last());
            // A single start banner shows that the forwarding LocalTracer does not write its own
            // banner into the shared log.
            Assert.Single(lines, l => l.Contains("Start trace for"));
        }
    }
}
