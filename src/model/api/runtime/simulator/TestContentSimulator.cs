using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.config.ServiceLandscape;

namespace com.sap.nw.nwbc.model.api.runtime.simulator
{
    /// <summary>
    /// Test hook: supplies simulated landscape files, extra connections and records dialog texts.
    /// </summary>
    public class TestContentSimulator
    {
        private static readonly object SyncRoot = new object();
        private static TestContentSimulator _instance;

        private TestContentSimulator()
        {
            DialogTexts = new Dictionary<string, string>();
            ServicesLocal = new List<object>();
            ServicesGlobal = new List<object>();
        }

        /// <summary>
        /// True when the simulated content is used instead of the real files (default false).
        /// </summary>
        public static bool UseSimulator { get; set; }

        /// <summary>
        /// The shared instance, created on first use.
        /// </summary>
        public static TestContentSimulator Instance
        {
            get
            {
                lock (SyncRoot)
                {
                    return _instance ?? (_instance = new TestContentSimulator());
                }
            }
        }

        /// <summary>
        /// Dialog messages shown while simulating, mapped to their titles.
        /// </summary>
        public Dictionary<string, string> DialogTexts { get; set; }

        /// <summary>
        /// Extra connections added to the user's landscape; non-connection items are ignored.
        /// </summary>
        public IEnumerable<object> ServicesLocal { get; set; }

        /// <summary>
        /// Extra connections added to the administrator's landscape; non-connection items are ignored.
        /// </summary>
        public IEnumerable<object> ServicesGlobal { get; set; }

        /// <summary>
        /// Path of the simulated file for "landscapelocal" or "landscapeglobal"; null for other keys
        /// or when no file is registered.
        /// </summary>
        public string GetSimulationContentAsPath(string key)
        {
            LandscapeSimulationType type;
            if (string.Equals(key, "landscapelocal", StringComparison.OrdinalIgnoreCase))
            {
                type = LandscapeSimulationType.Landscape;
            }
            else if (string.Equals(key, "landscapeglobal", StringComparison.OrdinalIgnoreCase))
            {
                type = LandscapeSimulationType.LandscapeGlobal;
            }
            else
            {
                return null;
            }

            return LandscapeFileSimulator.Instance.GetSimulationContentAsPath(type);
        }
    }
}
