namespace com.sap.nw.nwbc.util.cache
{
    /// <summary>The caches kept by the client; each has its own folder and index.</summary>
    public enum CacheManagerType
    {
        /// <summary>Remote options files.</summary>
        Landscape,

        /// <summary>Remote and included landscape files.</summary>
        CfgCacheManager
    }

    /// <summary>Where cached content is held.</summary>
    public enum NWBCCacheType
    {
        FILE,
        MEMORY
    }

    /// <summary>Cache mode of parallel browser instances.</summary>
    public enum ChromiumParallelCacheMode
    {
        /// <summary>Each parallel instance keeps its cache in memory.</summary>
        Memory,

        /// <summary>Each parallel instance keeps its cache on disk.</summary>
        Disk
    }
}
