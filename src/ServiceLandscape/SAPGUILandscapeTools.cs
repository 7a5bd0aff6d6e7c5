namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using com.sap.nw.nwbc.util;
    using com.sap.nw.nwbc.util.trace;
    using com.sap.nw.nwbc.util.trace.ambit;
    using Log = com.sap.nw.nwbc.util.trace.Log<com.sap.nw.nwbc.util.trace.ambit.Ambits.Configuration>;
    using SapguiEnvironment = com.sap.nw.nwbc.sapgui_com.api.SapguiEnvironment;

    /// <summary>
    /// Migration from sapgui install dir
    /// </summary>
    public static class SAPGUILandscapeTools
    {
        /// <summary>
        /// A system landscape migration tool file which comes with the NWBC by itself
        /// </summary>
        private const string MigrationToolDll = "landscape_migration.dll";

        /// <summary>
        /// Flag to validate if migration check has already done
        /// </summary>
        private static bool _checkAlreadyDone;

        /// <summary>
        /// A system landscape migration exe wrapper to execute the actual landscape migration process on 32 bit
        /// </summary>
        private const string LandscapeMigrationWrapper = "LandscapeMigration32Wrapper.exe";

        /// <summary>
        /// Validate Landscape exe
        /// </summary>
        private const string ValidateLandscapeExe = "LandscapeValidation.exe";

        /// <summary>
        /// The path to the Landscape Migration tool
        /// </summary>
        public static string SapGuiMigrationToolPath
        {
            get
            {
                // SapGuiDirPath is worked out once, in the static initializer. If
                // SapguiServerExePath has no directory part, or the SAP GUI install moves later,
                // this path stays as it was first computed. Example: a server exe in C:\X\gui.exe
                // gives C:\X\landscape_migration.dll.
                return SapGuiDirPath + System.IO.Path.DirectorySeparatorChar + MigrationToolDll;
            }
        }

        /// <summary>
        /// The path to the landscape validation exe
        /// </summary>
        public static string LandscapeValidationToolPath
        {
            get
            {
                return SapGuiDirPath + System.IO.Path.DirectorySeparatorChar + ValidateLandscapeExe;
            }
        }

        /// <summary>
        /// SAP GUI install directory
        /// </summary>
        private static readonly string SapGuiDirPath = Path.GetDirectoryName(SapguiEnvironment.SapguiServerExePath);

        /// <summary>
        /// Execute landscape migration check
        /// </summary>
        /// <returns>true if configuration updated, false if not</returns>
        public static bool ExecuteLandscapeMigrationCheck()
        {
            // The skip condition uses &&, which binds tighter than ||. The check is skipped either
            // when it has already run in this process, or when the stored migration state is
            // exactly "2". An unset state never skips it.
            string status = CfgUtil.GetLandscapeMigrationState();
            // Check whether landscape check was already done via remote system
            if (_checkAlreadyDone || status.IsSet() && status.Equals("2"))
            {
                com.sap.nw.nwbc.util.trace.Log.Verbose("Landscape migration check is reverted because check has been already done or migration state is equals 2 ");
                // A state of "2" also sets the flag, so later calls return straight away without
                // reading the state again.
                _checkAlreadyDone = true;
                return false;
            }

            try
            {
                Log.Verbose("Try to start external executable " + LandscapeMigrationWrapper);
                // Pass SAP GUI install directory as parameter
                var startInfo = new ProcessStartInfo(LandscapeMigrationWrapper, "\"" + SapGuiDirPath + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };

                using var process = new Process { StartInfo = startInfo };
                // e.Data is null once the output stream ends, so the last line logged may be null.
                process.OutputDataReceived += (sender, e) => Log.Verbose(e.Data);
                process.Start();
                process.BeginOutputReadLine();
                // WaitForExit has no timeout here: if the helper hangs, this call blocks the
                // caller with it. Output lines are read asynchronously so that a full stdout
                // buffer cannot stall the child process.
                process.WaitForExit();
                process.CancelOutputRead();
                int exitCode = process.ExitCode;
                // The flag is set only after a run that completes, so a start that throws allows
                // another try on the next call.
                _checkAlreadyDone = true;
                // Only a positive exit code means the configuration was updated. Zero and negative
                // codes both return false.
                return exitCode > 0;
            }
            catch (Exception ex)
            {
                com.sap.nw.nwbc.util.trace.Log.LogException(ex, "Something went wrong when trying to start external executable to do landscape migration: " + LandscapeMigrationWrapper);
            }

            return false;
        }

        /// <summary>
        /// Execute landscape validation and returns true if SAP GUI landscape already migrated
        /// </summary>
        /// <param name="excMessage">exception message</param>
        /// <param name="hideReport">whether the report of the execution should be hidden or not</param>
        /// <returns>true if migration has already happend, false if migration is not done or exception</returns>
        public static bool ExecuteLandscapeValidation(out string excMessage, bool hideReport = false)
        {
            // This starts out true, but it is always overwritten, either by the exit code or by
            // the catch block.
            bool landscapeMigratedFlag = true;
            excMessage = "";

            try
            {
                Log.Verbose("Try to start external executable " + LandscapeValidationToolPath);
                // Unlike the migration wrapper, the validation exe is started by its full path
                // inside the SAP GUI directory.
                var startInfo = new ProcessStartInfo(LandscapeValidationToolPath)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true
                };

                if (hideReport)
                {
                    // Hide report and progress
                    startInfo.Arguments = "hidereport hideprogress";
                }

                using var process = new Process { StartInfo = startInfo };
                process.OutputDataReceived += (sender, eventArgs) => Log.Verbose(eventArgs.Data);
                process.Start();
                process.BeginOutputReadLine();
                process.WaitForExit();
                process.CancelOutputRead();
                int exitCode = process.ExitCode;
                // Any exit code of zero or more counts as already migrated. Only a negative code,
                // or an exception when starting the process, gives false.
                landscapeMigratedFlag = exitCode >= 0;
            }
            catch (Exception ex)
            {
                // The full exception text, stack trace included, is handed back to the caller in
                // excMessage. On success it stays an empty string.
                excMessage = ex.ToString();
                landscapeMigratedFlag = false;
                com.sap.nw.nwbc.util.trace.Log.LogException(ex, "Something went wrong when trying to start external executable to do landscape validation: " + ValidateLandscapeExe);
            }

            return landscapeMigratedFlag;
        }
    }
}
