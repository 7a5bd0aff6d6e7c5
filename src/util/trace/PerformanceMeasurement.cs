using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace com.sap.nw.nwbc.util.trace
{
    /// <summary>
    /// Named, process-wide time measurements written to the trace. Thread-safe; never throws.
    /// </summary>
    public static class PerformanceMeasurement
    {
        /// <summary>
        /// The scenarios that can be measured; each runs at most once at a time.
        /// </summary>
        public enum MeasurementScenario
        {
            Configuration,
            NWBC_START_MS_INDEX,
            LANDSCAPE_GLOBAL_INDEX
        }

        private const string AmbitName = "Performance";
        private static readonly object SyncRoot = new object();
        private static readonly Dictionary<MeasurementScenario, RunningMeasurement> Running =
            new Dictionary<MeasurementScenario, RunningMeasurement>();

        /// <summary>
        /// Starts (or restarts) the measurement of <paramref name="scenario"/>.
        /// </summary>
        public static void StartMeasurement(MeasurementScenario scenario, PerformanceKpiBits kpi)
        {
            try
            {
                bool restarted;
                lock (SyncRoot)
                {
                    restarted = Running.ContainsKey(scenario);
                    Running[scenario] = new RunningMeasurement(kpi);
                }

                Write(scenario, (restarted ? "restarted" : "started") + " [KPI " + (kpi != null ? kpi.ToString() : "none") + "]");
            }
            catch
            {
                // Measuring must never disturb the caller.
            }
        }

        /// <summary>
        /// Writes a step of a running measurement with the time elapsed since its start.
        /// </summary>
        public static void LogToMeasurement(MeasurementScenario scenario, string text)
        {
            try
            {
                RunningMeasurement measurement;
                lock (SyncRoot)
                {
                    Running.TryGetValue(scenario, out measurement);
                }

                if (measurement == null)
                {
                    Write(scenario, "(not started): " + text);
                    return;
                }

                Write(scenario, string.Format(CultureInfo.InvariantCulture, "at {0} ms: {1}", measurement.ElapsedMilliseconds, text));
            }
            catch
            {
                // Measuring must never disturb the caller.
            }
        }

        /// <summary>
        /// Stops the measurement and writes the total elapsed time (and resource changes if requested).
        /// </summary>
        public static void StopMeasurement(MeasurementScenario scenario)
        {
            try
            {
                RunningMeasurement measurement;
                lock (SyncRoot)
                {
                    if (Running.TryGetValue(scenario, out measurement))
                    {
                        Running.Remove(scenario);
                    }
                }

                if (measurement == null)
                {
                    Write(scenario, "stop requested, but it was not started");
                    return;
                }

                Write(scenario, measurement.DescribeStop());
            }
            catch
            {
                // Measuring must never disturb the caller.
            }
        }

        private static void Write(MeasurementScenario scenario, string text)
        {
            TraceFile.WriteLine(TraceSeverity.Verbose, AmbitName, "Measurement " + scenario + " " + text);
        }

        /// <summary>
        /// State of one running measurement.
        /// </summary>
        private sealed class RunningMeasurement
        {
            private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
            private readonly ResourceSnapshot _resources;

            internal RunningMeasurement(PerformanceKpiBits kpi)
            {
                if (kpi != null && kpi.IsSet(PerformanceKpiBits.CPU_MEMORY_CHANGES))
                {
                    _resources = ResourceSnapshot.Take();
                }
            }

            internal long ElapsedMilliseconds => _stopwatch.ElapsedMilliseconds;

            internal string DescribeStop()
            {
                _stopwatch.Stop();
                var text = string.Format(CultureInfo.InvariantCulture, "stopped after {0} ms", _stopwatch.ElapsedMilliseconds);
                return _resources != null ? text + ", " + _resources.DescribeChangeUntilNow() : text;
            }
        }
    }
}
