using System;
using System.Collections.Generic;
using System.IO;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.util.cache
{
    /// <summary>
    /// Hands out one <see cref="CacheManager"/> per cache type and cache location. Each manager
    /// works in the subfolder &lt;CacheLocation&gt;/&lt;type&gt;.
    /// </summary>
    public static class CacheManagerFactory
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, CacheManager> Managers =
            new Dictionary<string, CacheManager>(Path.DirectorySeparatorChar == '\\'
                ? StringComparer.OrdinalIgnoreCase
                : StringComparer.Ordinal);
        private static string _cacheLocation;

        /// <summary>
        /// Root folder of all caches; default LocalApplicationData/SAP/NWBC/Cache. Setting null
        /// or blank restores the default. Managers fetched afterwards work in the new folder.
        /// </summary>
        public static string CacheLocation
        {
            get
            {
                lock (Sync)
                {
                    return _cacheLocation ?? DefaultCacheLocation;
                }
            }
            set
            {
                lock (Sync)
                {
                    _cacheLocation = string.IsNullOrWhiteSpace(value) ? null : ConvertUtils.ConvertStringToPath(value);
                }
            }
        }

        private static string DefaultCacheLocation =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SAP", "NWBC", "Cache");

        /// <summary>
        /// The manager of the given type for the current location; never null. With create,
        /// its folder is created at once (otherwise on the first write).
        /// </summary>
        public static CacheManager GetCacheManager(CacheManagerType t, bool create = false)
        {
            CacheManager manager;
            lock (Sync)
            {
                var folder = Path.Combine(Path.GetFullPath(_cacheLocation ?? DefaultCacheLocation), t.ToString());
                if (!Managers.TryGetValue(folder, out manager))
                {
                    manager = new CacheManager(t, folder);
                    Managers.Add(folder, manager);
                }
            }
            if (create)
            {
                try
                {
                    Directory.CreateDirectory(manager.CacheFolder);
                }
                catch (Exception e)
                {
                    Log.LogException(e, "Cache folder could not be created: ", manager.CacheFolder);
                }
            }
            return manager;
        }
    }
}
