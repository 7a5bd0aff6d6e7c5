using System;
using System.IO;
using Xunit;

// The library keeps process-wide state (options, landscapes, caches), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.sap.nw.nwbc.config.tests
{
    /// <summary>
    /// Points the per-user folders of this test process at a fresh temporary folder, so that the
    /// options, settings, cache and landscape files of a run never touch the real user's files.
    /// Call Init() first in every test class.
    /// </summary>
    internal static class TestEnv
    {
        public static readonly string Root =
            Path.Combine(Path.GetTempPath(), "nwbc-tests-" + Guid.NewGuid().ToString("N"));

        static TestEnv()
        {
            Directory.CreateDirectory(Root);
            // ApplicationData and LocalApplicationData follow these variables under Mono.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Root, "data"));
        }

        public static void Init()
        {
        }

        /// <summary>A new empty folder below the test root.</summary>
        public static string NewDir(string name)
        {
            var dir = Path.Combine(Root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
