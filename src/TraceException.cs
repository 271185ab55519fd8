/*
 * Defines the exception the tracer throws when it cannot initialize or cannot report an internal
 * error, wrapping the cause as its inner exception.
 */
using System;
using System.Runtime.Serialization;

namespace Microsoft.UltraCam.Core.Managed
{
    [Serializable]
    public class TraceException : Exception
    {
        public TraceException()
            : base()
        {
        }

        public TraceException(string message)
            : base(message)
        {
        }

        public TraceException(string message, Exception innerEx)
            : base(message, innerEx)
        {
        }

        /// <summary>
        /// Rebuilds the exception during deserialization, as the Serializable attribute requires.
        /// </summary>
        protected TraceException(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
        }
    }
}
