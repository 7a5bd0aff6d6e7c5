/*
 * Runs an external wrapper executable to migrate the landscape, passing it the quoted directory of
 * SapguiEnvironment.SapguiServerExePath. The check is skipped when it already completed in this
 * process or when the stored migration state is "2".
 */
using System;
using System.Diagnostics;
using System.IO;
using com.sap.nw.nwbc.sapgui_com.api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public static class LandscapeMigrationTool
	{
		private const string MigrationToolDll = "landscape_migration.dll";

		private static readonly string SapGuiDirPath = Path.GetDirectoryName(SapguiEnvironment.SapguiServerExePath);

		/// <summary>
		/// Set after the process exits and on the skip path. An exception leaves it false, so the
		/// next call tries again.
		/// </summary>
		private static bool _checkAlreadyDone;

		private const string LandscapeMigrationWrapper = "LandscapeMigration32Wrapper.exe";

		public static string SapGuiMigrationToolPath => SapGuiDirPath + "\\" + MigrationToolDll;

		public static bool ExecuteLandscapeMigrationCheck()
		{
			string landscapeMigrationState = CfgUtil.GetLandscapeMigrationState();
			if (_checkAlreadyDone || (landscapeMigrationState.IsSet() && landscapeMigrationState.Equals("2")))
			{
				Log.Verbose("Landscape migration check is reverted because check has been already done or migration state is equals 2 ");
				_checkAlreadyDone = true;
				return false;
			}
			try
			{
				Log<Ambits.Configuration>.Verbose("Try to start external executable " + LandscapeMigrationWrapper);
				ProcessStartInfo processStartInfo = new ProcessStartInfo(LandscapeMigrationWrapper, "\"" + SapGuiDirPath + "\"")
				{
					UseShellExecute = false,
					CreateNoWindow = true,
					RedirectStandardOutput = true
				};
				using Process process = new Process
				{
					StartInfo = processStartInfo
				};
				process.OutputDataReceived += delegate(object sender, DataReceivedEventArgs e)
				{
					Log<Ambits.Configuration>.Verbose(e.Data);
				};
				process.Start();
				process.BeginOutputReadLine();
				// Blocks until the process ends; meanwhile the handler logs each output line.
				process.WaitForExit();
				process.CancelOutputRead();
				int exitCode = process.ExitCode;
				_checkAlreadyDone = true;
				// Only a positive exit code returns true. Zero, a negative code, a skip or an
				// exception all return false.
				return exitCode > 0;
			}
			catch (Exception ex)
			{
				Log.LogException(ex, "Something went wrong when trying to start external executable to do landscape migration: " + LandscapeMigrationWrapper);
			}
			return false;
		}
	}
}
