namespace com.sap.nw.nwbc.plugin_api
{
    /// <summary>
    /// A node of a plugin configuration page.
    /// </summary>
    public class ConfigurationNode
    {
    }
}
