using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.IO;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config
{
    public static class CfgPluginHelper
    {
        /// <summary>
        /// Full type name looked up in the plugin assembly; it must match that type's namespace and
        /// spelling exactly, including "Configurataion".
        /// </summary>
        public static string _pageClassname = "com.sap.nw.nwbc.plugin_api.ConfigurataionPluginPageImplementer";

        #region Plugin
        /// <summary>
        /// Filled lazily on first read of ConfigurationPlugin and then reused.
        /// </summary>
        private static List<ConfigurationNode> __configurationPlugin;

        public static List<ConfigurationNode> ConfigurationPlugin
        {
            get
            {
                // A null result from LoadPlugins is stored too, so every read retries loading
                // until one succeeds.
                if (__configurationPlugin == null)
                {
                    __configurationPlugin = LoadPlugins();
                }

                return __configurationPlugin;
            }
        }

        /// <summary>
        /// Fills the list of available Cmd plugin pages
        /// </summary>
        public static List<ConfigurationNode> LoadPlugins()
        {
            List<ConfigurationNode> pluginList = new List<ConfigurationNode>();

            using (new Footprint())
            {
                try
                {
                    // The file name is fixed in code and resolved only against the main assembly's
                    // folder.
                    List<string> dlls = new List<string>
                    {
                        "NwbcPluginApi.dll" // do not make this a configurable value(file IO-Re, checkmarx): e.g. loading "MyGreatPluginApi.dll" 
                    };

                    // Load the plugin
                    foreach (string dll in dlls)
                    {
                        // Path.GetDirectoryName returns null for a root path; that case is
                        // skipped.
                        string location = SystemUtil.GetMainAssembly().Location;
                        string directory = Path.GetDirectoryName(location);
                        if (directory != null)
                        {
                            string path = Path.Combine(directory, dll);
                            ConfigurationObject page;
                            // Fails if the file is missing or cannot be loaded; the catch below
                            // logs it and the method returns null.
                            Assembly assembly = Assembly.LoadFile(path);
                            // Null if the type is absent; Activator.CreateInstance then throws and
                            // the method returns null.
                            Type pageType = assembly.GetType(_pageClassname);
                            object[] args = new object[1];
                            args[0] = "NwbcPluginConfiguration";
                            // createNew is true, so a fresh instance replaces any cached one on
                            // each load. The returned list holds a node for it.
                            page = (ConfigurationObject)GetInstance(pageType, args, true);
                            pluginList.Add(new ConfigurationNode(page));
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.LogException(e, "Failed to instantiate configuration plugin");
                    // Callers get null on failure and the list of pages otherwise.
                    return null;
                }
            }
            return pluginList;
        }
        #endregion
        
        #region Cfg Plugin Instance Management

        /// <summary>
        /// this Hashtable contains all instances created for plugins so far
        /// </summary>
        private static readonly Hashtable __pluginInstances = new Hashtable();

        /// <summary>
        /// creates a new instance of the given type by using the type's standard constructor.
        /// An existing instance is returned for a given type as long as createNew equals false.
        /// </summary>
        /// <param name="type">the type of the object, that needs to be instantiated.</param>
        /// <param name="parameters">the parameters of the constructor.</param>
        /// <param name="createNew">must equal to true, if and only if a new instance of the given object type needs to be created.</param>
        /// <returns>an instance of an object of the given type.</returns>
        public static object GetInstance(Type type, object[] parameters, bool createNew)
        {
            // Hashtable returns null for a missing key, which triggers creation.
            object pluginInstance = __pluginInstances[type];
            if (pluginInstance == null || createNew)
            {
                // Chooses the constructor that matches the given arguments. A new instance
                // overwrites the cached one for the same type. Not synchronized.
                pluginInstance = Activator.CreateInstance(type, parameters);
                __pluginInstances[type] = pluginInstance;
            }
            return pluginInstance;
        }

        #endregion Cfg Plugin Instance Management
    }
}
