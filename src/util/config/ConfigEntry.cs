namespace com.sap.nw.nwbc.util.config
{
    /// <summary>
    /// Developer switches read by <see cref="ConfigManager"/>; the registry value is named like
    /// the member.
    /// </summary>
    public enum ConfigEntry
    {
        /// <summary>bool: every option counts as visible.</summary>
        NWBC_CFG_SHOW_INVISIBLE_PROPERTIES,

        /// <summary>bool: the external landscape migration check is skipped.</summary>
        DontUseSapGuiMigrationTool,

        /// <summary>string: hours a cached remote landscape is used without asking its server.</summary>
        LandscapeCacheExpiryPeriod
    }
}
