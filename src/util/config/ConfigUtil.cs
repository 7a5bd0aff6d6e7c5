using System;
using System.IO;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.util.config
{
    /// <summary>
    /// Folder locations and text-to-boolean conversion for the configuration layer.
    /// </summary>
    public static class ConfigUtil
    {
        /// <summary>
        /// The per-user folder (ApplicationData/SAP/NWBC) or the machine-wide folder
        /// (CommonApplicationData/SAP/NWBC). The folder is created when missing; a failure to
        /// create it is logged and the path is still returned.
        /// </summary>
        public static string GetAppDataPath(bool perUser)
        {
            var root = Environment.GetFolderPath(perUser
                ? Environment.SpecialFolder.ApplicationData
                : Environment.SpecialFolder.CommonApplicationData);
            var path = Path.Combine(root, "SAP", "NWBC");
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception e)
            {
                Log.Warn("Application data folder could not be created: ", path, " ", e.Message);
            }
            return path;
        }

        /// <summary>
        /// "true"/"1" -> true, "false"/"0" -> false (any casing, trimmed); null for other text.
        /// </summary>
        public static bool? ToBool(this string value)
        {
            if (value == null)
            {
                return null;
            }
            var text = value.Trim();
            if (text == "1" || text.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            if (text == "0" || text.Equals(bool.FalseString, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return null;
        }

        /// <summary>As <see cref="ToBool(string)"/>, with defaultValue for non-boolean text.</summary>
        public static bool ToBool(this string value, bool defaultValue)
        {
            return ToBool(value) ?? defaultValue;
        }
    }
}
