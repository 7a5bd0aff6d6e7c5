namespace com.sap.nw.nwbc.plugin_api.data_container
{
    /// <summary>
    /// Keeps this namespace present for the using line in CfgSingleOptions.cs.
    /// </summary>
    internal static class DataContainerPlaceholder
    {
    }
}
