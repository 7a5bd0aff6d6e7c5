using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.util.cache
{
    /// <summary>
    /// A file cache in one folder: an index file (XML) maps each key to its entry, and each
    /// entry's content lives in its own file. The index is written by <see cref="SaveAll"/> and
    /// read again by a new manager for the same folder.
    /// </summary>
    public class CacheManager
    {
        private const string IndexFileName = "CacheIndex.xml";
        private const string ContentFileExtension = ".cache";

        private readonly object _sync = new object();
        private readonly Dictionary<string, CacheEntry> _entries = new Dictionary<string, CacheEntry>(StringComparer.Ordinal);
        private static readonly UTF8Encoding Utf8NoBom = new UTF8Encoding(false);

        internal CacheManager(CacheManagerType type, string cacheFolder)
        {
            Type = type;
            CacheFolder = cacheFolder;
            LoadIndex();
        }

        /// <summary>The cache this manager serves.</summary>
        internal CacheManagerType Type { get; }

        /// <summary>The folder holding the index and the content files.</summary>
        internal string CacheFolder { get; }

        private string IndexFilePath => Path.Combine(CacheFolder, IndexFileName);

        /// <summary>The entry stored under key, or null when there is none.</summary>
        public CacheEntry GetCacheEntry(string key)
        {
            if (key == null)
            {
                return null;
            }
            lock (_sync)
            {
                CacheEntry entry;
                return _entries.TryGetValue(key, out entry) ? entry : null;
            }
        }

        /// <summary>The entry stored under key; a new empty entry is registered when missing.</summary>
        public CacheEntry GetOrCreateCacheEntry(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (_sync)
            {
                CacheEntry entry;
                if (!_entries.TryGetValue(key, out entry))
                {
                    entry = new CfgCacheEntry { Key = key, FileName = NewFileName() };
                    _entries.Add(key, entry);
                }
                return entry;
            }
        }

        /// <summary>
        /// True when the entry's content file exists; with lastModified, also only when the
        /// entry carries exactly that stamp. False for null.
        /// </summary>
        public bool IsCacheFileExistsForEntry(CacheEntry e, string lastModified = null)
        {
            if (e == null || string.IsNullOrEmpty(e.FileName))
            {
                return false;
            }
            if (lastModified != null && !string.Equals(e.LastModified, lastModified, StringComparison.Ordinal))
            {
                return false;
            }
            try
            {
                return File.Exists(ContentPath(e));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The cached content: a string, or a MemoryStream at position 0 when it was stored as a
        /// stream. Null when the entry or its file is missing or unreadable.
        /// </summary>
        public object GetContent(CacheEntry e)
        {
            if (!IsCacheFileExistsForEntry(e))
            {
                return null;
            }
            try
            {
                var path = ContentPath(e);
                if (e.IsStream)
                {
                    return new MemoryStream(File.ReadAllBytes(path), false);
                }
                return File.ReadAllText(path, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                Log.LogException(ex, "Cached content could not be read for: ", e.Key);
                return null;
            }
        }

        /// <summary>
        /// Stores content as UTF-8 text (a stream or byte array is stored as a stream) and
        /// stamps the entry with lastModified. The index is written by SaveAll.
        /// </summary>
        public void AddContent(CacheEntry e, string lastModified, object content)
        {
            if (content is Stream || content is byte[])
            {
                AddContentAsStream(e, lastModified, content);
                return;
            }
            var text = content as string ?? content?.ToString() ?? string.Empty;
            Store(e, lastModified, false, path => File.WriteAllText(path, text, Utf8NoBom));
        }

        /// <summary>
        /// Stores content as bytes: a stream is copied (rewound before and after when
        /// seekable), a byte array written, text written as UTF-8. Read back as a stream.
        /// </summary>
        public void AddContentAsStream(CacheEntry e, string lastModified, object content)
        {
            Store(e, lastModified, true, path =>
            {
                using (var file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var stream = content as Stream;
                    if (stream != null)
                    {
                        if (stream.CanSeek)
                        {
                            stream.Position = 0;
                        }
                        stream.CopyTo(file);
                        if (stream.CanSeek)
                        {
                            stream.Position = 0;
                        }
                        return;
                    }
                    var bytes = content as byte[] ?? Utf8NoBom.GetBytes(content?.ToString() ?? string.Empty);
                    file.Write(bytes, 0, bytes.Length);
                }
            });
        }

        /// <summary>Writes the index file with every entry.</summary>
        public void SaveAll()
        {
            lock (_sync)
            {
                try
                {
                    Directory.CreateDirectory(CacheFolder);
                    var index = new XElement("CacheIndex",
                        new XAttribute("type", Type.ToString()),
                        _entries.Values.Select(entry =>
                        {
                            var element = new XElement("Entry",
                                new XAttribute("key", entry.Key ?? string.Empty),
                                new XAttribute("isStream", entry.IsStream ? "true" : "false"));
                            if (entry.FileName != null)
                            {
                                element.SetAttributeValue("fileName", entry.FileName);
                            }
                            if (entry.LastModified != null)
                            {
                                element.SetAttributeValue("lastModified", entry.LastModified);
                            }
                            if (entry.lastContactWithServer != null)
                            {
                                element.SetAttributeValue("lastContactWithServer", entry.lastContactWithServer);
                            }
                            return element;
                        }));
                    // Written beside the index first, so a failed write leaves the old index intact.
                    var temporary = IndexFilePath + ".tmp";
                    new XDocument(index).Save(temporary);
                    if (File.Exists(IndexFilePath))
                    {
                        File.Delete(IndexFilePath);
                    }
                    File.Move(temporary, IndexFilePath);
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, "Cache index could not be written: ", IndexFilePath);
                }
            }
        }

        private void Store(CacheEntry e, string lastModified, bool isStream, Action<string> write)
        {
            if (e == null)
            {
                Log.Warn("No cache entry given; content not cached in ", CacheFolder);
                return;
            }
            lock (_sync)
            {
                try
                {
                    if (e.Key != null)
                    {
                        // An entry made elsewhere replaces the registered one for its key.
                        _entries[e.Key] = e;
                    }
                    if (string.IsNullOrEmpty(e.FileName))
                    {
                        e.FileName = NewFileName();
                    }
                    Directory.CreateDirectory(CacheFolder);
                    write(ContentPath(e));
                    e.LastModified = lastModified;
                    e.IsStream = isStream;
                }
                catch (Exception ex)
                {
                    Log.LogException(ex, "Content could not be cached for: ", e.Key);
                }
            }
        }

        private string ContentPath(CacheEntry e)
        {
            // Only the file name part is used, so an index entry cannot point outside the folder.
            return Path.Combine(CacheFolder, Path.GetFileName(e.FileName));
        }

        private static string NewFileName()
        {
            return Guid.NewGuid().ToString("N") + ContentFileExtension;
        }

        private void LoadIndex()
        {
            try
            {
                if (!File.Exists(IndexFilePath))
                {
                    return;
                }
                var document = XDocument.Load(IndexFilePath);
                foreach (var element in document.Root?.Elements("Entry") ?? Enumerable.Empty<XElement>())
                {
                    var key = (string)element.Attribute("key");
                    if (key == null)
                    {
                        continue;
                    }
                    _entries[key] = new CfgCacheEntry
                    {
                        Key = key,
                        FileName = (string)element.Attribute("fileName"),
                        LastModified = (string)element.Attribute("lastModified"),
                        lastContactWithServer = (string)element.Attribute("lastContactWithServer"),
                        IsStream = string.Equals((string)element.Attribute("isStream"), "true", StringComparison.OrdinalIgnoreCase)
                    };
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, "Cache index could not be read, starting empty: ", IndexFilePath);
                _entries.Clear();
            }
        }
    }
}
