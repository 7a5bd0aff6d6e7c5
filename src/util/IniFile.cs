using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// Reader for INI files: [Section] headers, key=value lines and ';' comment lines.
    /// </summary>
    public static class IniFile
    {
        /// <summary>
        /// Section -> (key -> value), keys and names as written (case-sensitive). Blanks around
        /// names and values are trimmed; a repeated key keeps the last value. Lines before the
        /// first section are ignored. A missing or unreadable file gives an empty dictionary.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> ParseIniFile(string path)
        {
            var result = new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                return result;
            }
            try
            {
                Dictionary<string, string> section = null;
                // The byte order mark decides the encoding; without one the system code page is used.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream, Encoding.Default, true))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line.Length == 0 || line.StartsWith(";", StringComparison.Ordinal))
                        {
                            continue;
                        }
                        if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                        {
                            var name = line.Substring(1, line.Length - 2).Trim();
                            if (!result.TryGetValue(name, out section))
                            {
                                section = new Dictionary<string, string>(StringComparer.Ordinal);
                                result.Add(name, section);
                            }
                            continue;
                        }
                        var separator = line.IndexOf('=');
                        if (section == null || separator <= 0)
                        {
                            continue;
                        }
                        var key = line.Substring(0, separator).Trim();
                        if (key.Length > 0)
                        {
                            section[key] = line.Substring(separator + 1).Trim();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "INI file could not be read: ", path);
                result.Clear();
            }
            return result;
        }
    }
}
