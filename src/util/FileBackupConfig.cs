namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// The kind of file a backup is made of.
    /// </summary>
    public enum FileBackupConfig
    {
        /// <summary>The user's (local) landscape file.</summary>
        LandscapeLocalRoaming,

        /// <summary>The admin's (global) landscape file copied to the common folder.</summary>
        LandscapeGlobalRoaming
    }
}
