using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.sap.nw.nwbc.util.config;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.settings
{
    /// <summary>
    /// Per-user key/value store, one XML file per section under
    /// &lt;per-user app data&gt;/Settings/&lt;section&gt;.xml. Sections are cached after the first read.
    /// </summary>
    public class Settings
    {
        /// <summary>The single instance.</summary>
        public static readonly Settings INSTANCE = new Settings();

        /// <summary>Section mapping a connection's GUID to its user name.</summary>
        public const string ConnectionUsers = "ConnectionUsers";

        private const string DefaultSection = "General";
        private const string FolderName = "Settings";

        private readonly object _sync = new object();
        private readonly Dictionary<string, CachedSection> _cache =
            new Dictionary<string, CachedSection>(StringComparer.OrdinalIgnoreCase);

        private sealed class CachedSection
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.Ordinal);
            public DateTime LoadedAt;
        }

        private Settings()
        {
        }

        /// <summary>The stored value of key in the section (null -> "General"), or defaultValue.</summary>
        public string Fetch(string key, string defaultValue = null, string section = null)
        {
            if (key == null)
            {
                return defaultValue;
            }
            lock (_sync)
            {
                string value;
                return GetSection(section).Values.TryGetValue(key, out value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Stores value under key in the section and writes the section file at once; a null
        /// value removes the key.
        /// </summary>
        public void Store(string key, string value, string section = null)
        {
            if (key == null)
            {
                Log.Warn("Settings: no key given, nothing stored");
                return;
            }
            lock (_sync)
            {
                var name = SectionName(section);
                // Read the file again so that changes made by another process are kept.
                var cached = LoadSection(name);
                if (value == null)
                {
                    cached.Values.Remove(key);
                }
                else
                {
                    cached.Values[key] = value;
                }
                WriteSection(name, cached);
                cached.LoadedAt = DateTime.Now;
                _cache[name] = cached;
            }
        }

        /// <summary>Last write time of the section file; null when the file is missing.</summary>
        public DateTime? GetLastWriteTime(string section)
        {
            try
            {
                var path = SectionFilePath(SectionName(section));
                return File.Exists(path) ? File.GetLastWriteTime(path) : (DateTime?)null;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Settings: write time unknown for section ", section);
                return null;
            }
        }

        /// <summary>When the cached section was loaded (or last stored); null when not cached.</summary>
        public DateTime? GetLastUpdateTime(string section)
        {
            lock (_sync)
            {
                CachedSection cached;
                return _cache.TryGetValue(SectionName(section), out cached) ? cached.LoadedAt : (DateTime?)null;
            }
        }

        /// <summary>Drops the cached section; the next Fetch reads its file again.</summary>
        public void DeleteSettingsInCache(string section)
        {
            lock (_sync)
            {
                _cache.Remove(SectionName(section));
            }
        }

        private CachedSection GetSection(string section)
        {
            var name = SectionName(section);
            CachedSection cached;
            if (!_cache.TryGetValue(name, out cached))
            {
                cached = LoadSection(name);
                _cache[name] = cached;
            }
            return cached;
        }

        private static CachedSection LoadSection(string name)
        {
            var cached = new CachedSection();
            var path = SectionFilePath(name);
            try
            {
                if (File.Exists(path))
                {
                    var document = XDocument.Load(path);
                    foreach (var entry in document.Root?.Elements("Entry") ?? Enumerable.Empty<XElement>())
                    {
                        var key = (string)entry.Attribute("key");
                        var value = (string)entry.Attribute("value");
                        if (key != null && value != null)
                        {
                            cached.Values[key] = value;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Settings file could not be read: ", path);
                cached.Values.Clear();
            }
            cached.LoadedAt = DateTime.Now;
            return cached;
        }

        private static void WriteSection(string name, CachedSection cached)
        {
            var path = SectionFilePath(name);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var document = new XDocument(
                    new XElement("Settings",
                        new XAttribute("section", name),
                        cached.Values.OrderBy(pair => pair.Key, StringComparer.Ordinal)
                            .Select(pair => new XElement("Entry",
                                new XAttribute("key", pair.Key),
                                new XAttribute("value", pair.Value)))));
                document.Save(path);
            }
            catch (Exception e)
            {
                Log.LogException(e, "Settings file could not be written: ", path);
            }
        }

        private static string SectionName(string section)
        {
            if (string.IsNullOrWhiteSpace(section))
            {
                return DefaultSection;
            }
            // The section becomes a file name; characters a file name cannot hold are replaced.
            var invalid = Path.GetInvalidFileNameChars();
            return new string(section.Trim().Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        private static string SectionFilePath(string name)
        {
            return Path.Combine(ConfigUtil.GetAppDataPath(true), FolderName, name + ".xml");
        }
    }
}
