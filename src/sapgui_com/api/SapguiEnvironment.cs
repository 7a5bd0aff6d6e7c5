using System;
using System.IO;
using Microsoft.Win32;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.sapgui_com.api
{
    /// <summary>
    /// Where the separately installed GUI program keeps its binaries, from the registry value
    /// HKCU\Software\SAP\SAP Shared\SAPsysdir. Read at every call.
    /// </summary>
    /// <remarks>
    /// A run points this at another folder (e.g. one of stand-in programs) by writing that
    /// registry value.
    /// </remarks>
    public static class SapguiEnvironment
    {
        private const string SharedKeyPath = @"Software\SAP\SAP Shared";
        private const string SysDirValueName = "SAPsysdir";
        private const string ServerExeName = "sapfrontendsrv.exe";

        /// <summary>The server program in the binaries folder; null when the value is missing.</summary>
        public static string SapguiServerExePath
        {
            get
            {
                var folder = ReadSysDir();
                try
                {
                    return folder == null ? null : Path.Combine(folder, ServerExeName);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }

        /// <summary>True when the value is set and its folder exists.</summary>
        public static bool IsWinguiInstalled
        {
            get
            {
                var folder = ReadSysDir();
                try
                {
                    return folder != null && Directory.Exists(folder);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        private static string ReadSysDir()
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(SharedKeyPath, false))
                {
                    var folder = ConvertUtils.ConvertStringToPath(key?.GetValue(SysDirValueName, null) as string);
                    return string.IsNullOrEmpty(folder) ? null : folder;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
