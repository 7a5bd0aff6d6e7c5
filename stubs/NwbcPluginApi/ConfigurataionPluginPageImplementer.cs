// Stand-in for the plugin configuration page that the client ships in NwbcPluginApi.dll. Written from
// its one caller, CfgPluginHelper.LoadPlugins: that looks the type up by this exact name (spelling
// included), creates it with the argument "NwbcPluginConfiguration" and casts it to ConfigurationObject.
using com.sap.nw.nwbc.config;

namespace com.sap.nw.nwbc.plugin_api
{
    public class ConfigurataionPluginPageImplementer : ConfigurationObject
    {
        public ConfigurataionPluginPageImplementer(string name) : base(true)
        {
            Name = name;
        }

        /// <summary>The name of the configuration page, as given by the loader.</summary>
        public string Name { get; }
    }
}
