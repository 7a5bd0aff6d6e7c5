using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace com.sap.nw.nwbc.util.trace
{
    /// <summary>
    /// Severity written into each trace line.
    /// </summary>
    internal enum TraceSeverity
    {
        Verbose,
        Debug,
        Warn,
        Error
    }

    /// <summary>
    /// Appends trace lines to the per-user trace file. Thread-safe; never throws.
    /// </summary>
    internal static class TraceFile
    {
        /// <summary>
        /// Ambit name used by the non-generic trace classes.
        /// </summary>
        internal const string DefaultAmbitName = "General";

        /// <summary>
        /// Above this size the file is moved to a ".old" copy and a new one is started.
        /// </summary>
        private const long MaxFileSize = 10L * 1024 * 1024;

        private static readonly object SyncRoot = new object();
        private static readonly Encoding FileEncoding = new UTF8Encoding(false);
        private static string _path;

        /// <summary>
        /// Full path of the trace file; settable so tests can redirect it.
        /// </summary>
        internal static string TraceFilePath
        {
            get
            {
                lock (SyncRoot)
                {
                    if (_path == null)
                    {
                        var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create);
                        if (string.IsNullOrEmpty(appData))
                        {
                            // Only on hosts without a user profile folder.
                            appData = Path.GetTempPath();
                        }

                        _path = Path.Combine(appData, "SAP", "NWBC", "Traces", "config.trc");
                    }

                    return _path;
                }
            }
            set
            {
                lock (SyncRoot)
                {
                    _path = value;
                }
            }
        }

        /// <summary>
        /// Writes the joined parts as one trace line.
        /// </summary>
        internal static void Write(TraceSeverity severity, string ambitName, object[] parts)
        {
            try
            {
                WriteLine(severity, ambitName, Join(parts));
            }
            catch
            {
                // Tracing must never disturb the caller.
            }
        }

        /// <summary>
        /// Writes the joined parts followed by the full exception text.
        /// </summary>
        internal static void WriteException(string ambitName, Exception exception, object[] parts)
        {
            try
            {
                var message = Join(parts);
                var exceptionText = exception != null ? exception.ToString() : "(no exception given)";
                WriteLine(TraceSeverity.Error, ambitName, message.Length > 0 ? message + " " + exceptionText : exceptionText);
            }
            catch
            {
                // Tracing must never disturb the caller.
            }
        }

        /// <summary>
        /// Writes one line: time, level, ambit name and message.
        /// </summary>
        internal static void WriteLine(TraceSeverity severity, string ambitName, string message)
        {
            try
            {
                var line = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}",
                    DateTime.Now,
                    severity.ToString().ToUpperInvariant(),
                    string.IsNullOrEmpty(ambitName) ? DefaultAmbitName : ambitName,
                    message ?? string.Empty);

                lock (SyncRoot)
                {
                    var path = TraceFilePath;
                    if (string.IsNullOrEmpty(path))
                    {
                        return;
                    }

                    var folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }

                    RollOverIfTooLarge(path);

                    using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    using (var writer = new StreamWriter(stream, FileEncoding))
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            catch
            {
                // Tracing must never disturb the caller.
            }
        }

        /// <summary>
        /// Joins the parts with " "; an exception part is written with its ToString().
        /// </summary>
        internal static string Join(object[] parts)
        {
            if (parts == null || parts.Length == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                if (builder.Length > 0)
                {
                    builder.Append(' ');
                }

                builder.Append(PartToString(part));
            }

            return builder.ToString();
        }

        /// <summary>
        /// True when at least one part is not null.
        /// </summary>
        internal static bool HasContent(object[] parts)
        {
            return parts != null && parts.Any(p => p != null);
        }

        /// <summary>
        /// Names the first method on the stack outside the trace classes, e.g. "NwbcConfiguration.Save".
        /// </summary>
        internal static string DescribeCaller()
        {
            try
            {
                var frames = new StackTrace(1, false).GetFrames() ?? new StackFrame[0];
                foreach (var frame in frames)
                {
                    var method = frame.GetMethod();
                    var type = method?.DeclaringType;
                    if (type == null || type.Namespace == typeof(TraceFile).Namespace)
                    {
                        continue;
                    }

                    var methodName = method.Name;
                    // Async and iterator bodies live in generated types named "<Method>d__N".
                    if (type.Name.StartsWith("<", StringComparison.Ordinal) && type.DeclaringType != null)
                    {
                        var end = type.Name.IndexOf('>');
                        methodName = end > 1 ? type.Name.Substring(1, end - 1) : methodName;
                        type = type.DeclaringType;
                    }

                    return type.Name + "." + methodName;
                }
            }
            catch
            {
                // Fall through to the generic name.
            }

            return "(unknown block)";
        }

        private static string PartToString(object part)
        {
            if (part == null)
            {
                return "null";
            }

            if (part is Exception exception)
            {
                return exception.ToString();
            }

            if (part is string text)
            {
                return text;
            }

            return Convert.ToString(part, CultureInfo.InvariantCulture);
        }

        private static void RollOverIfTooLarge(string path)
        {
            var info = new FileInfo(path);
            if (!info.Exists || info.Length < MaxFileSize)
            {
                return;
            }

            var oldPath = path + ".old";
            if (File.Exists(oldPath))
            {
                File.Delete(oldPath);
            }

            File.Move(path, oldPath);
        }
    }

    /// <summary>
    /// Memory and processor time at one moment, for KPI deltas.
    /// </summary>
    internal sealed class ResourceSnapshot
    {
        private readonly long _memoryBytes;
        private readonly TimeSpan _processorTime;

        private ResourceSnapshot(long memoryBytes, TimeSpan processorTime)
        {
            _memoryBytes = memoryBytes;
            _processorTime = processorTime;
        }

        /// <summary>
        /// Takes a snapshot of the current process.
        /// </summary>
        internal static ResourceSnapshot Take()
        {
            long memory = 0;
            var processorTime = TimeSpan.Zero;
            try
            {
                memory = GC.GetTotalMemory(false);
                using (var process = Process.GetCurrentProcess())
                {
                    processorTime = process.TotalProcessorTime;
                }
            }
            catch
            {
                // Some platforms do not report processor time.
            }

            return new ResourceSnapshot(memory, processorTime);
        }

        /// <summary>
        /// Describes the change since this snapshot.
        /// </summary>
        internal string DescribeChangeUntilNow()
        {
            var now = Take();
            return string.Format(
                CultureInfo.InvariantCulture,
                "managed memory change {0:+#,0;-#,0;0} KB, CPU time {1:0} ms",
                (now._memoryBytes - _memoryBytes) / 1024,
                (now._processorTime - _processorTime).TotalMilliseconds);
        }
    }
}
