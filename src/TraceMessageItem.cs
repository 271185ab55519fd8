/*
 * One traced line: its level, an optional sender written through ToString, and its text.
 */
using System.Diagnostics;

namespace Microsoft.UltraCam.Core.Managed
{
    public class TraceMessageItem
    {
        public TraceLevel Level { get; set; }
        public object Sender { get; set; }
        public string Message { get; set; }
    }
}
