using System;
using System.Globalization;
using Microsoft.Win32;

namespace com.sap.nw.nwbc.util.config
{
    /// <summary>
    /// Reads developer switches from HKCU\Software\SAP\NWBC\Config. It is used while types
    /// initialise, so it depends on nothing else of the configuration and never throws.
    /// </summary>
    public sealed class ConfigManager
    {
        private const string ConfigKeyPath = @"Software\SAP\NWBC\Config";

        /// <summary>The single instance.</summary>
        public static readonly ConfigManager Instance = new ConfigManager();

        private ConfigManager()
        {
        }

        /// <summary>
        /// The registry value named like the entry, converted to T (bool from "1"/"true" or a
        /// non-zero DWORD). default(T) when the value is missing or cannot be converted.
        /// </summary>
        public T ReadValue<T>(ConfigEntry entry)
        {
            try
            {
                object raw;
                using (var key = Registry.CurrentUser.OpenSubKey(ConfigKeyPath, false))
                {
                    raw = key?.GetValue(entry.ToString(), null);
                }
                if (raw == null)
                {
                    return default(T);
                }
                var converted = Convert(raw, typeof(T));
                return converted == null ? default(T) : (T)converted;
            }
            catch (Exception)
            {
                // Logging is not used here: the trace may not be ready while types initialise.
                return default(T);
            }
        }

        private static object Convert(object raw, Type target)
        {
            target = Nullable.GetUnderlyingType(target) ?? target;
            if (target.IsInstanceOfType(raw))
            {
                return raw;
            }
            if (target == typeof(bool))
            {
                if (raw is int || raw is long)
                {
                    return System.Convert.ToInt64(raw, CultureInfo.InvariantCulture) != 0;
                }
                var flag = (raw as string).ToBool();
                return flag.HasValue ? (object)flag.Value : null;
            }
            if (target.IsEnum)
            {
                var text = raw as string;
                return text != null
                    ? Enum.Parse(target, text.Trim(), true)
                    : Enum.ToObject(target, raw);
            }
            if (raw is string[] lines && target == typeof(string))
            {
                return string.Join(Environment.NewLine, lines);
            }
            return System.Convert.ChangeType(raw, target, CultureInfo.InvariantCulture);
        }
    }
}
