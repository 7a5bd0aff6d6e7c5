using System;
using com.sap.nw.nwbc.util.trace.ambit;

namespace com.sap.nw.nwbc.util.trace
{
    /// <summary>
    /// Writes trace messages without a specific ambit. Message parts are joined with " ".
    /// </summary>
    public static class Log
    {
        /// <summary>Writes a verbose message.</summary>
        public static void Verbose(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Verbose, TraceFile.DefaultAmbitName, parts);
        }

        /// <summary>Writes a debug message.</summary>
        public static void Debug(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Debug, TraceFile.DefaultAmbitName, parts);
        }

        /// <summary>Writes a warning.</summary>
        public static void Warn(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Warn, TraceFile.DefaultAmbitName, parts);
        }

        /// <summary>Writes an error.</summary>
        public static void Error(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Error, TraceFile.DefaultAmbitName, parts);
        }

        /// <summary>Writes an error with the message parts and the full exception text.</summary>
        public static void LogException(Exception e, params object[] parts)
        {
            TraceFile.WriteException(TraceFile.DefaultAmbitName, e, parts);
        }
    }

    /// <summary>
    /// Writes trace messages under the ambit <typeparamref name="TAmbit"/>.
    /// </summary>
    public static class Log<TAmbit> where TAmbit : Ambit
    {
        private static readonly string AmbitName = typeof(TAmbit).Name;

        /// <summary>Writes a verbose message.</summary>
        public static void Verbose(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Verbose, AmbitName, parts);
        }

        /// <summary>Writes a debug message.</summary>
        public static void Debug(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Debug, AmbitName, parts);
        }

        /// <summary>Writes a warning.</summary>
        public static void Warn(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Warn, AmbitName, parts);
        }

        /// <summary>Writes an error.</summary>
        public static void Error(params object[] parts)
        {
            TraceFile.Write(TraceSeverity.Error, AmbitName, parts);
        }

        /// <summary>Writes an error with the message parts and the full exception text.</summary>
        public static void LogException(Exception e, params object[] parts)
        {
            TraceFile.WriteException(AmbitName, e, parts);
        }
    }
}
