/*
 * Holds one log entry: a timestamp, the calling module and method, a main item, and detail items
 * the tracer writes as extra lines after it.
 */
using System;
using System.Collections.Generic;

namespace Microsoft.UltraCam.Core.Managed
{
    public class TraceMessage
    {
        public DateTime TimeStamp { get; set; }
        public string ModuleName { get; set; }
        public string MethodName { get; set; }
        public TraceMessageItem Message { get; set; }
        public IList<TraceMessageItem> DetailMessageList { get; set; }

        public void AddDetailMessage(TraceMessageItem detailTraceMessage)
        {
            if (DetailMessageList == null)
            {
                // Created on first use, so a message built without a list can still take details.
                DetailMessageList = new List<TraceMessageItem>();
            }

            DetailMessageList.Add(detailTraceMessage);
        }
    }
}
