using com.sap.nw.nwbc.config;

namespace com.sap.nw.nwbc.plugin_api
{
    /// <summary>
    /// A node of a plugin configuration page.
    /// </summary>
    public class ConfigurationNode
    {
        public ConfigurationNode(ConfigurationObject page)
        {
            Page = page;
        }

        /// <summary>The configuration object of the page.</summary>
        public ConfigurationObject Page { get; }
    }
}
