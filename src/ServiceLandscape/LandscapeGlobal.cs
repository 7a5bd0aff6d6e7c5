/*
 * Keeps the administrator's (global) landscape as one shared instance, created by the static
 * constructor. Its message servers, web dispatchers and routers live in static collections that
 * Initialize creates anew. Initialize finds the file path through CfgUtil and loads the content
 * when a path is set. It can then re-save the data into a common folder with a backup, and it
 * passes the default workspace GUID and the config path to NwbcConfiguration as admin options.
 * ResetInstance clears services, includes, the path and the cached default GUID, then runs
 * Initialize again. AddServicesAndWorkspacesFromIncludes merges each include's content into the
 * shared instance.
 */
using System;
using System.Collections.Generic;
using com.sap.nw.nwbc.service;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using com.sap.nw.nwbc.translation.api;
using System.Windows.Forms;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.settings;
using com.sap.nw.nwbc.model.api.runtime.simulator;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class LandscapeGlobal : LandscapeAccessor
    {
        /// <summary>
        /// Per-instance include list, returned through IncludesInternal and emptied by
        /// ResetInstance.
        /// </summary>
        private List<LandscapeInclude> _includes = new List<LandscapeInclude>();
        /// <summary>
        /// The static constructor creates _routers, so RoutersInternal is never null.
        /// _messageServers and _webDispatchers stay null until the first Initialize call.
        /// </summary>
        static LandscapeGlobal()
        {
            _instance = new LandscapeGlobal();
            _routers = new List<Router>();
        }

        private static LandscapeGlobal _instance;
        /// <summary>
        /// Cache filled by DefaultWorkspaceGuid on first read. ResetInstance clears it so the next
        /// read queries the reloaded document.
        /// </summary>
        private string _defaultUuid;

        /// <summary>
        /// static instance
        /// </summary>
        public static LandscapeGlobal Instance
        {
            get { return _instance; }
        }

        //support for global message servers
        private static Dictionary<string, MessageServer> _messageServers;

        private static Dictionary<string, WebDispatcher> _webDispatchers;

        /// <summary>
        /// Provides the "default" attribute from the "/Landscape/Workspaces" node to determine the default workspace.
        /// </summary>
        public string DefaultWorkspaceGuid
        {
            get
            {
                if (!_defaultUuid.IsSet())
                {
                    // Takes the first /Landscape/Workspaces element. The result is null when no
                    // document is loaded or the node is absent.
                    XElement e = LandscapeAsXDocument != null && LandscapeAsXDocument.XPathSelectElements("/Landscape/Workspaces").IsAny() ? LandscapeAsXDocument.XPathSelectElements("/Landscape/Workspaces").First() : null;
                    // A missing "default" attribute yields null. The getter repeats this lookup on
                    // every read while the cached value is not set.
                    _defaultUuid = e != null && e.Attribute("default") != null ?  e.Attribute("default").Value : null;
                }
                return _defaultUuid;
            }
        }

        /// <summary>
        /// Raw path. LandscapeFilePath returns it unless the simulator supplies content.
        /// </summary>
        internal static string _landscapeFilePath;
        private static List<Router> _routers;

        /// <summary>
        /// Runs in this order: reset the collections, initialize the base, resolve and load the
        /// file, optionally move the file to the common folder, publish the admin options. The
        /// include path is updated and the measurement stopped even if an earlier step fails.
        /// </summary>
        internal async  Task Initialize()
        {
            // New collections each call, so entries from an earlier initialization are dropped.
            _messageServers = new Dictionary<string, MessageServer>();
            _webDispatchers = new Dictionary<string, WebDispatcher>();
            _routers = new List<Router>();
            Instance.InitializeBase();
            var kpiMask = new PerformanceKpiBits();
            kpiMask.Set(PerformanceKpiBits.END_TO_END_RESPONSE_TIME);
            kpiMask.Set(PerformanceKpiBits.CPU_MEMORY_CHANGES);
            PerformanceMeasurement.StartMeasurement(PerformanceMeasurement.MeasurementScenario.LANDSCAPE_GLOBAL_INDEX, kpiMask);
            try
            {
                using (new Footprint<Ambits.Configuration>(kpiMask, "Initialize global(admin) SAP UI landscape data"))
                {
                    // Key says whether the data must be written to the common folder; Value is the
                    // resolved path.
                    var result = await CfgUtil.GetLandscapeGlobalFilePath();
                    bool needsToBeStoredInCommon = result.Key;
                    _landscapeFilePath = result.Value;
                    PerformanceMeasurement.LogToMeasurement(PerformanceMeasurement.MeasurementScenario.LANDSCAPE_GLOBAL_INDEX, "Get landscape global path: " + _landscapeFilePath);
                    // Checks LandscapeFilePath, not _landscapeFilePath, so a simulator path also
                    // causes content to be loaded.
                    if (Instance.LandscapeFilePath.IsSet())
                    {
                        await GetLandscapeContent();
                    }
                    PerformanceMeasurement.LogToMeasurement(PerformanceMeasurement.MeasurementScenario.LANDSCAPE_GLOBAL_INDEX, "File is loaded: ");
                    if (needsToBeStoredInCommon)
                    {
                        // The path is switched before Save so that Save writes to the common
                        // folder. The backup after it is then taken of that new location.
                        _landscapeFilePath = CfgUtil.LandscapeGlobalCommonFolderPath;

                        Instance.Save();

                        //we need here a backup because we need to staore the common file also with the backup
                        FileBackup.MakeBackup(Instance.LandscapeFilePath, FileBackupConfig.LandscapeGlobalRoaming);
                    }
                    if (Instance.DefaultWorkspaceGuid.IsSet())
                    {
                        NwbcConfiguration.Instance.SetSingleOptionsByAdmin(CfgEnums.NWBC_PROPERTY_DEFAULT_SELECTED_WORKSPACE_GUID, CfgUtil.CustomAttributeID.Value, Instance.DefaultWorkspaceGuid);
                    }
                    // Uses the originally resolved path from result.Value, not the common folder
                    // path that may have replaced it.
                    if (result.Value.IsSet())
                    {
                        NwbcConfiguration.Instance.SetSingleOptionsByAdmin(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH, CfgUtil.CustomAttributeID.Value, result.Value);
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed, so the caller always continues and the
                // steps below still run.
                Log<Ambits.Configuration>.LogException(e, "Failed to initialize Landscape Global");
            }
            // Runs after failures too, when _landscapeFilePath may still be null.
            CfgUtil.UpdateIncludeByGlobalLandscapePath(_landscapeFilePath);
            PerformanceMeasurement.StopMeasurement(PerformanceMeasurement.MeasurementScenario.LANDSCAPE_GLOBAL_INDEX);
        }

        /// <summary>
        /// Clears the services, includes, path, cached default GUID and XML document, then rebuilds
        /// everything through Initialize.
        /// </summary>
        internal async Task ResetInstance()
        {
            await base.ResetInstance();
            if (Instance.Services != null)
            {
                Instance.Services.Clear();
            }
            if (Instance.IncludesInternal != null)
            {
                Instance.IncludesInternal.Clear();
            }
            _landscapeFilePath = null;
            _defaultUuid = null;
            ResetLandscapeAsXDocument();
            await Initialize();
        }

        /// <summary>
        /// Include content is added with AddRange, with no duplicate check, unlike AddService.
        /// Nested includes are flattened into this instance, and each include's configuration
        /// parameters are copied over too.
        /// </summary>
        internal override void AddServicesAndWorkspacesFromIncludes()
        {
            foreach (var include in IncludesInternal)
            {
                if (include.Services.IsAny())
                {
                    Instance.Services.AddRange(include.Services);
                }

                if (include.Workspaces.IsAny())
                {
                    Instance.Workspaces.AddRange(include.Workspaces);
                }

                if (include.IncludesInternal.IsAny())
                {
                    include.AddtServicesAndWorkspacesIntoTopLevelParent(Instance);
                }

                CfgUtil.AddConfigParametersFromInclude(include.ConfigurationParameters, Instance);
            }
        }

        /// <summary>
        /// Builds message servers from the ini name/host pairs, with a description looked up by
        /// server name. A new GUID is created for each entry. Entries are added to
        /// MessageServersInternal, which is null until Initialize has run.
        /// </summary>
        private static void MigrateGlobalDataFromLocalIniFiles()
        {
            using (new Footprint<Ambits.Configuration>("Migrate ini files into global landscape file "))
            {
                try
                {
                    var messageServers = LandscapeParser.GetMessageServersFromIniFileAsValuePairs();
                    if (messageServers == null)
                    {
                        // A null list means there is nothing to migrate.
                        return;
                    }

                    foreach ( var messageServersFromFile in  messageServers)
                    {
                        var description = LandscapeParser.GetMessageServerDescriptionByServerName(messageServersFromFile.Key);
                        MessageServer messageServer = new MessageServer(true) { Name = messageServersFromFile.Key, Host = messageServersFromFile.Value, Description = description };
                        
                        var tcpIpService = TcpIpServices.Instance.GetServiceBySystemId(messageServer.Name);
                        // An entry is kept only when TcpIpServices knows a port for a system id
                        // equal to the server name. Otherwise it is skipped.
                        if (tcpIpService != null && tcpIpService.PortNumber !=null)
                        {
                            messageServer.Port = tcpIpService.PortNumber;
                            Instance.MessageServersInternal.Add(messageServer.GUID, messageServer);
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure ends the loop, but servers added before it remain.
                    Log<Ambits.Configuration>.LogException(e, " Migration of global landscape date from ini files failed");
                }
            }
        }

        public override void AddService(LandscapeService service)
        {
            // Prevents duplicates by Equals, so a second object of the same type with the same
            // GUID is not added.
            if (!Instance.Services.Contains(service))
            {
                Instance.Services.Add(service);
            }
        }

        /// <summary>
        /// By the simulator the content for the global landscape file will be simulated.
        /// </summary>
        public override string LandscapeFilePath
        {
            get
            {
                // When the simulator is active and has "landscapeglobal" content, that path
                // replaces the real one for every reader of this property.
                if (TestContentSimulator.UseSimulator && TestContentSimulator.Instance.GetSimulationContentAsPath("landscapeglobal") != null)
                {
                    return TestContentSimulator.Instance.GetSimulationContentAsPath("landscapeglobal");
                }
                else
                {
                    return _landscapeFilePath;
                }
            }
        }

        /// <summary>
        /// These return the static collections. The message server and web dispatcher collections
        /// are null before the first Initialize call.
        /// </summary>
        internal override Dictionary<string, MessageServer> MessageServersInternal => _messageServers;

        internal override Dictionary<string, WebDispatcher> WebDispatchersInternal => _webDispatchers;

        internal override List<Router> RoutersInternal => _routers;

        internal override List<LandscapeInclude> IncludesInternal => _includes;
        /// <summary>
        /// Returns the first router whose name is set and equals the argument exactly
        /// (case-sensitive), or null when none matches.
        /// </summary>
        public Router GetRouterByName(string name)
        {
            return RoutersInternal.FirstOrDefault(router => router.Name.IsSet() && (router.Name.Equals(name)));
        }
    }
}
