using System;
using System.Diagnostics;
using System.Globalization;
using com.sap.nw.nwbc.util.trace.ambit;

namespace com.sap.nw.nwbc.util.trace
{
    /// <summary>
    /// Traces entry, exit and elapsed time of a block: <c>using (new Footprint("text")) { ... }</c>.
    /// </summary>
    public class Footprint : IDisposable
    {
        private readonly FootprintRecorder _recorder;

        /// <summary>
        /// Writes the entry line; without parts the calling method is named.
        /// </summary>
        public Footprint(params object[] parts)
        {
            _recorder = new FootprintRecorder(TraceFile.DefaultAmbitName, null, parts);
        }

        /// <summary>
        /// Writes the exit line with the elapsed time.
        /// </summary>
        public void Dispose()
        {
            _recorder.Finish();
        }
    }

    /// <summary>
    /// Traces entry, exit and elapsed time of a block under the ambit <typeparamref name="TAmbit"/>.
    /// </summary>
    public class Footprint<TAmbit> : IDisposable where TAmbit : Ambit
    {
        private static readonly string AmbitName = typeof(TAmbit).Name;
        private readonly FootprintRecorder _recorder;

        /// <summary>
        /// Writes the entry line; without parts the calling method is named.
        /// </summary>
        public Footprint(params object[] parts)
        {
            _recorder = new FootprintRecorder(AmbitName, null, parts);
        }

        /// <summary>
        /// As above, and also records the KPIs selected in <paramref name="kpi"/> (may be null).
        /// </summary>
        public Footprint(PerformanceKpiBits kpi, params object[] parts)
        {
            _recorder = new FootprintRecorder(AmbitName, kpi, parts);
        }

        /// <summary>
        /// Writes the exit line with the elapsed time.
        /// </summary>
        public void Dispose()
        {
            _recorder.Finish();
        }
    }

    /// <summary>
    /// Shared work of the footprint classes.
    /// </summary>
    internal sealed class FootprintRecorder
    {
        private readonly string _ambitName;
        private readonly string _text;
        private readonly string _kpiText;
        private readonly Stopwatch _stopwatch;
        private readonly ResourceSnapshot _resources;
        private bool _finished;

        internal FootprintRecorder(string ambitName, PerformanceKpiBits kpi, object[] parts)
        {
            _ambitName = ambitName;
            try
            {
                _text = TraceFile.HasContent(parts) ? TraceFile.Join(parts) : TraceFile.DescribeCaller();
                if (kpi != null && kpi.Bits != 0)
                {
                    _kpiText = " [KPI " + kpi + "]";
                    if (kpi.IsSet(PerformanceKpiBits.CPU_MEMORY_CHANGES))
                    {
                        _resources = ResourceSnapshot.Take();
                    }
                }

                TraceFile.WriteLine(TraceSeverity.Verbose, _ambitName, "Enter: " + _text + _kpiText);
            }
            catch
            {
                // Tracing must never disturb the caller.
            }

            _stopwatch = Stopwatch.StartNew();
        }

        internal void Finish()
        {
            if (_finished)
            {
                return;
            }

            _finished = true;
            try
            {
                _stopwatch.Stop();
                var line = string.Format(
                    CultureInfo.InvariantCulture,
                    "Exit: {0}{1} (elapsed {2} ms)",
                    _text,
                    _kpiText,
                    _stopwatch.ElapsedMilliseconds);
                if (_resources != null)
                {
                    line += ", " + _resources.DescribeChangeUntilNow();
                }

                TraceFile.WriteLine(TraceSeverity.Verbose, _ambitName, line);
            }
            catch
            {
                // Tracing must never disturb the caller.
            }
        }
    }
}
