namespace com.sap.nw.nwbc.util.cache
{
    /// <summary>
    /// One cached item: its key, the content file in the cache folder and its stamps.
    /// </summary>
    public class CacheEntry
    {
        /// <summary>The key the item is cached under (a trimmed path or URL).</summary>
        public string Key { get; set; }

        /// <summary>When the server was last asked, "yyyyMMddHHmmss" local time.</summary>
        public string lastContactWithServer;

        /// <summary>The Last-Modified stamp of the source when the content was stored.</summary>
        public string LastModified { get; set; }

        /// <summary>The content file name, relative to the cache folder.</summary>
        public string FileName { get; set; }

        /// <summary>True when the content was stored as a stream (returned as a stream).</summary>
        public bool IsStream { get; set; }
    }

    /// <summary>Entry type handed out by <see cref="CacheManager"/>.</summary>
    public class CfgCacheEntry : CacheEntry
    {
    }
}
