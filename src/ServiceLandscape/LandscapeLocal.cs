/*
 * Keeps the user's (local) landscape as one shared instance. Initialize finds and loads the local
 * file, records the load time and makes a backup. It turns connections read-only when the file is
 * a URL, cannot be accessed or is configured read-only, and applies admin read-only flags to
 * search providers and side panels. By default it then initializes the global landscape.
 * ResetIfNeeded compares file and settings timestamps with the cached state and reloads through
 * ResetInstance. Other methods edit the loaded XML document or parse single service, message
 * server and workspace item elements into objects on demand.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;
using com.sap.nw.nwbc.language;
using com.sap.nw.nwbc.model.api.desktop;
using System.Xml.Serialization;
using com.sap.nw.nwbc.util;
using System.Windows.Forms;
using com.sap.nw.nwbc.translation.api;
using System.Collections;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util.trace.ambit;
using com.sap.nw.nwbc.model.api.runtime.simulator;
using System.Security.Principal;
using com.sap.nw.nwbc.settings;
using com.sap.nw.nwbc.config.ServiceLandscape.ServicesParser;
using com.sap.nw.nwbc.landscape;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    /// <summary>
    /// The local landscape has no message servers, web dispatchers or routers of its own; those
    /// members return null.
    /// </summary>
    public class LandscapeLocal : LandscapeAccessor
    {
        /// <summary>
        /// The path starts as null and is set by Initialize, ResetInstance or the setter of
        /// LandscapeFilePath.
        /// </summary>
        static LandscapeLocal()
        {
            _instance = new LandscapeLocal();
            _landscapeFilePath = null;
        }
        private static LandscapeLocal _instance;

        /// <summary>
        /// static instance
        /// </summary>
        public static LandscapeLocal Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Set to true by ResetInstance; nothing in this class sets it back to false.
        /// </summary>
        public bool ResetWasDone = false;
        private static string _landscapeFilePath;
        private List<LandscapeInclude> _includes = new List<LandscapeInclude>();

        /// <summary>
        /// initializeGlobal defaults to true, so a normal start also loads the global landscape
        /// after the local one. ResetInstance passes false unless told otherwise.
        /// </summary>
        internal static async Task Initialize(NwbcConfiguration nwbcConfiguration, bool initializeGlobal=true)
        {
            try
            {
                var kpiMask = new PerformanceKpiBits();
                kpiMask.Set(PerformanceKpiBits.END_TO_END_RESPONSE_TIME);
                kpiMask.Set(PerformanceKpiBits.CPU_MEMORY_CHANGES);
                PerformanceMeasurement.StartMeasurement(PerformanceMeasurement.MeasurementScenario.NWBC_START_MS_INDEX, kpiMask);
                using (new Footprint<Ambits.Configuration>("Initialize local(user) SAP UI landscape data"))
                {
                    _landscapeFilePath = await CfgUtil.GetLandscapeLocalFilePath();
                    Instance.InitializeBase();
                    // The timestamp is refreshed only after a successful load. ResetIfNeeded
                    // compares the file's write time against it.
                    var loaded = await Instance.LoadLandscapeFile();
                    if (loaded)
                    {
                        LastUpdateTimeOfLocalLandscapeFile = DateTime.Now;
                    }
                    // The backup is attempted even when loading failed.
                    FileBackup.MakeBackup(Instance.LandscapeFilePath, FileBackupConfig.LandscapeLocalRoaming);

                    // Any one condition makes every connection read-only: a URL destination, a
                    // file that cannot be accessed, or the read-only option already on.
                    if ( WebUtil.IsUrlDestination(Instance.LandscapeFilePath) || !CfgUtil.IsFileAccessible(Instance.LandscapeFilePath) || CfgUtil.ShowConnectionsAsReadOnly )
                    {
                        string path = Instance.LandscapeFilePath;
                        Exception accessException = null;
                        // A second access check captures the exception. The warning dialog appears
                        // only when the file really cannot be accessed, not in the URL-only or
                        // option-only cases.
                        if (!CfgUtil.IsFileAccessible(path, out accessException))
                        {
                            string title = Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
                            string text = Translation.Get(NwbcTextID.SH_LANDSCAPEFILE_ACCESSDENIES, path);
                            string okText = Translation.Get(NwbcTextID.SH_OK_BUTTON);

                            if (nwbcConfiguration.DialogInterface != null)
                            {
                                // Without a dialog interface the user sees nothing, but the
                                // verbose log entry below is still written.
                                nwbcConfiguration.DialogInterface.Show(title, text, MessageIcon.Warning, true, okText, "AccessDeniedForSapUiLandscapeFile", true, false, default(TimeSpan), new string[] { okText });
                            }
                            Log<Ambits.Configuration>.Verbose("Landscape file : " + path + " is not accessible, exception message : " + accessException.Message);
                        }
                        // The read-only state is applied to the config path options and the
                        // show-connections option. The workspaces and the CfgUtil flag are updated
                        // to match.
                        NwbcConfiguration.Instance.SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH, CfgUtil.CustomAttributeID.IsReadOnly, true);
                        NwbcConfiguration.Instance.SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH, CfgUtil.CustomAttributeID.IsReadOnly, true);
                        NwbcConfiguration.Instance.SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTIONS_AS_READ_ONLY, CfgUtil.CustomAttributeID.Value, true);
                        Instance.SetAllWorkspacesAsReadOnly();
                        CfgUtil.ShowConnectionsAsReadOnly = true;
                    }

                    // The admin option is read with false as the default and cast to bool.
                    if ((bool)NwbcConfiguration.Instance.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SEARCH_PROVIDERS_AS_READ_ONLY, false))
                    {
                        Instance.SetAllSearchProvidersAsReadOnly();
                    }

                    if ((bool)NwbcConfiguration.Instance.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SIDE_PANELS_AS_READ_ONLY, false))
                    {
                        Instance.SetAllSidePanelsAsReadOnly();
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are swallowed here, so the global landscape is still initialized and
                // the measurement stopped.
                Log.LogException(e, "Failed to initialize Landscape Local");
            }

            if (initializeGlobal)
            {
                await LandscapeGlobal.Instance.Initialize();
            }
            PerformanceMeasurement.StopMeasurement(PerformanceMeasurement.MeasurementScenario.NWBC_START_MS_INDEX);
        }

        internal override List<LandscapeInclude> IncludesInternal => _includes;

        /// <summary>
        /// Edits only the loaded XML document. It creates the Includes and Include elements when
        /// they are missing, then points the first include at the given path as an absolute URI,
        /// with index "0". It does nothing when no document is loaded or the converted path is not
        /// set.
        /// </summary>
        internal void SetLandscapeFileOnServerPathAsInclude(string extendedConfigFilePath)
        {
            try
            {
                extendedConfigFilePath = ConvertUtils.ConvertStringToPath(extendedConfigFilePath);
                if (Instance.LandscapeAsXDocument == null || !extendedConfigFilePath.IsSet()) { return; }
                XElement landscape = Instance.LandscapeAsXDocument.XPathSelectElement("/Landscape");
                if (landscape == null) { return; }
                XElement includes = landscape.XPathSelectElement("Includes");
                if (includes == null)
                {
                    includes = new XElement("Includes");
                    landscape.Add(includes);
                }
                XElement include = CfgUtil.GetFirstIncludeAsXElement(includes, true);
                if (include == null)
                {
                    include = new XElement("Include");
                    includes.Add(include);
                }
                Log.Verbose("Set include path to : " + extendedConfigFilePath);
                Uri absPath = ConvertUtils.CreateUriAndDotEscape(extendedConfigFilePath);
                include.SetAttributeValue("url", absPath.AbsoluteUri);
                include.SetAttributeValue("description", "SAP Reserved");
                include.SetAttributeValue("index", "0");
            }
            catch (Exception e)
            {
                // A failure after the Includes element was created leaves that element in the
                // document.
                Log.LogException(e, "Not possible to set include url :" + extendedConfigFilePath);
            }
        }

        /// <summary>
        /// By the simulator the content for the local landscape file will be simulated.
        /// </summary>
        public override string LandscapeFilePath
        {
            get
            {
                if (TestContentSimulator.UseSimulator && TestContentSimulator.Instance.GetSimulationContentAsPath("landscapelocal") != null)
                {
                    return TestContentSimulator.Instance.GetSimulationContentAsPath("landscapelocal");
                }
                else
                {
                    return _landscapeFilePath;
                }
            }
            // Setting this changes the shared static path; it does not change simulator content.
            protected internal set { _landscapeFilePath = value;  }
        }

        /// <summary>
        /// Always null for the local landscape, so callers must handle a null collection.
        /// </summary>
        public override IEnumerable<MessageServer> MessageServers => null;

        public override IEnumerable<WebDispatcher> WebDispatchers => null;

        internal override List<Router> RoutersInternal => null;

        /// <summary>
        /// Null workspace entries are skipped. Each remaining workspace and all its items are
        /// flagged read-only.
        /// </summary>
        public void SetAllWorkspacesAsReadOnly()
        {
            foreach(Workspace workspace in Workspaces)
            {
                if (workspace != null)
                {
                    workspace.IsReadOnly = true;
                    workspace.SetAllItemsToReadOnly();
                }
            }
        }
       
        /// <summary>
        /// Unlike the global reset, the path is resolved again before Initialize (which resolves it
        /// once more). The global landscape is reloaded only when initializeGlobal is true.
        /// </summary>
        internal async Task ResetInstance(bool initializeGlobal = false)
        {
            await base.ResetInstance();
            ResetWasDone = true;
            if (Instance.Services != null)
            {
                Instance.Services.Clear();
            }
            IncludesInternal.Clear();
            _landscapeFilePath = await CfgUtil.GetLandscapeLocalFilePath();
            ResetLandscapeAsXDocument();
            await Initialize(NwbcConfiguration.Instance, initializeGlobal);
        }

        public void SetAllSearchProvidersAsReadOnly()
        {
            // The services come from Landscape.Instance, not from this object. A null result means
            // there is nothing to flag.
            List<LandscapeServiceSearchProvider> services = Landscape.Instance.GetServices<LandscapeServiceSearchProvider>();
            if( services == null )
            {
                return;
            }

            foreach( var s in services )
            {
               s.IsReadOnly = true;
            }
        }
        
        /// <summary>
        /// Include services and workspace items are marked not to be saved before they are added.
        /// Nested includes are flattened into this instance. Unlike the global merge, configuration
        /// parameters from includes are not copied.
        /// </summary>
        internal override void AddServicesAndWorkspacesFromIncludes()
        {
            foreach (var include in IncludesInternal)
            {
                if (include.Services.IsAny())
                {
                    foreach (var service in include.Services)
                    {
                        service.ToBeSaved = false;
                        Instance.Services.Add(service);
                    }
                }

                if (include.Workspaces.IsAny())
                {
                    foreach (var workspace in include.Workspaces)
                    {
                        workspace.SetAllItemsToNotToBeSaved();
                        Instance.Workspaces.Add(workspace);
                    }
                }
                if (include.IncludesInternal.IsAny())
                {
                    include.AddtServicesAndWorkspacesIntoTopLevelParent(Instance);
                }
            }
        }

        public void SetAllSidePanelsAsReadOnly()
        {
            List<LandscapeServiceSidePanel> services = Landscape.Instance.GetServices<LandscapeServiceSidePanel>();
            if (services == null)
            {
                return;
            }

            foreach (var s in services)
            {
                s.IsReadOnly = true;
            }
        }
        /// <summary>
        /// Removes the Workspace from the landscape instance.
        /// </summary>
        /// <param name="guid">guid of the Workspace which will be removed</param>
        /// <returns>True when the Workspace was found in the landscape instance.</returns>
        public bool RemoveWorkspace(string guid)
        {
            foreach (Workspace workspace in Workspaces)
            {
                if (workspace != null && workspace.GUID.IsSet() && workspace.GUID.Equals(guid))
                {
                    List<WorkspaceNode> nodes = workspace.NodesInternal.IsAny() ? workspace.NodesInternal.ToList() : null;
                    if (nodes != null)
                    {
                        foreach (var node in nodes)
                        {
                            workspace.RemoveChildNode(node);
                        }
                    }
                    CfgUtil.DeleteWorkspaceFromXDocument(workspace);
                    return Workspaces.Remove(workspace);
                }
            }
            return false;
        }

        public async Task ResetIfNeeded()
        {
            try
            {
                // URL destinations and files that cannot be accessed are never checked for
                // changes.
                if (WebUtil.IsUrlDestination(LandscapeFilePath) || !CfgUtil.IsFileAccessible(Instance.LandscapeFilePath))
                {
                    return;
                }
                DateTime writeTimeOfLandscapeFile = System.IO.File.GetLastWriteTime(Instance.LandscapeFilePath);
                DateTime? writeTimeFromSettings = Settings.INSTANCE.GetLastWriteTime(Settings.ConnectionUsers);
                DateTime? lastUpdateFromSettings = Settings.INSTANCE.GetLastUpdateTime(Settings.ConnectionUsers);

                // Equal times count as newer. For example, a file written at 10:00:00 and loaded
                // at 10:00:00 still causes a reset; one loaded at 10:00:05 does not.
                var isLandscapeNewerThenCache = writeTimeOfLandscapeFile.CompareTo(LastUpdateTimeOfLocalLandscapeFile) >= 0;
                // The settings check applies only when both times exist. It fires when the last
                // write is at or after the last update.
                var isSettingsNewerThenCache = lastUpdateFromSettings.HasValue && writeTimeFromSettings.HasValue && writeTimeFromSettings.Value.CompareTo(lastUpdateFromSettings.Value) >= 0;

                if (isLandscapeNewerThenCache || isSettingsNewerThenCache)
                {
                    Log.Verbose("Reset of settings and landscape file because landscape or settings file is not sync with cached data");
                    // The cached connection settings are deleted before the reload, so they are
                    // rebuilt from the files. ResetInstance is called without reloading the global
                    // landscape.
                    Settings.INSTANCE.DeleteSettingsInCache(Settings.ConnectionUsers);
                    await ResetInstance();
                }

            }
            catch (Exception e)
            {
                // Errors are logged only, and the landscape stays as it was.
                Log.LogException(e, "Reset check for landscape local was not possible");
            }
        }

        /// <summary>
        /// The XML document is loaded on demand. The service element with the given GUID is parsed
        /// again into the existing service object, which is returned. The result is null when the
        /// XML has no such element.
        /// </summary>
        internal async Task<LandscapeService> ModifyExistingServiceByIdFromXml(string uuid, string itemUuid = null)
        {
            // load landscapes in the case they where not already loaded
            await LoadLandscapeAsXDocument();

            XElement servicesElement = Instance.LandscapeAsXDocument.XPathSelectElement("/Landscape/Services");
            XElement serviceElement = CfgUtil.GetServiceAsXElementByGuid(uuid, servicesElement);

            if (serviceElement == null)
            {
                // no xml service element found for uuid uuid
                return null;
            }

            var landscapeService = GetServiceById(uuid);
            LandscapeParser.ParseServiceAttributesIntoExistingService(serviceElement, landscapeService);

            return landscapeService;
        }

        internal void UpdateMessageServersByNewlyCreated(LandscapeServiceSapGui existingService)
        {
            // Runs only when the service has no message server object and none with its id is
            // known yet. The element is parsed from /Landscape/Messageservers, and a parsed server
            // is added only if its GUID is not already a key.
            if (existingService != null && existingService.MsgServer ==null&&  Landscape.Instance.GetMessageServerByUuid(existingService.MsgServerID) == null)
            {
                var msgServersElement = Instance.LandscapeAsXDocument.XPathSelectElement("/Landscape/Messageservers");
                var msgServerElement = CfgUtil.GetMessageServerAsXElementByGuid(msgServersElement, existingService.MsgServerID);
                MessageServer msgServer = null;
                LandscapeParser.ParseMessageServerAttributes(msgServerElement, ref msgServer);
                if(msgServer != null && !Landscape.Instance.MessageServersInternal.ContainsKey(msgServer.GUID))
                {
                    Landscape.Instance.MessageServersInternal.Add(msgServer.GUID, msgServer);
                }
            }
        }

        /// <summary>
        /// Parses the service element with the given GUID into a new service and adds it directly
        /// to _services, raising the added event. When itemUuid is set, it also parses the matching
        /// workspace item element and attaches it to its parent node. That step runs even if the
        /// service could not be parsed. It returns the new service, or null.
        /// </summary>
        internal async Task<LandscapeService> GetNewServiceByIdFromXml(string uuid, string itemUuid = null)
        {
            // load landscapes in the case they where not already loaded
            await LoadLandscapeAsXDocument();

            XElement servicesElement = Instance.LandscapeAsXDocument.XPathSelectElement("/Landscape/Services");
            XElement serviceElement = CfgUtil.GetServiceAsXElementByGuid(uuid, servicesElement);

            if (serviceElement == null)
            {
                // no xml service element found for uuid uuid
                return null;
            }

            LandscapeService handledService = LandscapeParser.ParseServiceAttributes(serviceElement, this);

            if (handledService != null)
            {
                // insert service into landscape
                _services.Add(handledService);

                NwbcConfiguration.Instance.AddServiceAddedEvent(handledService);
            }

            // itemUuid is not null when opening a menu in the treeview
            if (itemUuid.IsSet())
            {
                IEnumerable<XElement> workspaces = Instance.LandscapeAsXDocument.XPathSelectElements("/Landscape/Workspaces/Workspace");

                // try to find the xelement of the parent workspace item of the recently requested service xelement
                foreach (XElement workspace in workspaces)
                {
                    string parentNodeUuid;
                    // parentNodeUuid comes back through the out parameter. The node object with
                    // that id must already exist for the item to be attached.
                    XElement workspaceItemElement = CfgUtil.GetWorkspaceItemAsXElementByGuid(workspace, itemUuid, out parentNodeUuid);

                    if (workspaceItemElement != null)
                    {
                        WorkspaceNode node = GetWorkspaceNodeById(parentNodeUuid);

                        if (node != null)
                        {
                            // No GUID is generated and ToBeSaved is true; the GUID and other
                            // values come from the parsed element.
                            WorkspaceItem workspaceItemObject = new WorkspaceItem(false, true);

                            LandscapeParser.ParseWorkspaceItemAttributes(workspaceItemElement, ref workspaceItemObject);

                            node.ItemsInternal.Add(workspaceItemObject);

                            // The search stops at the first workspace where both the item element
                            // and its parent node were found.
                            break;
                        }
                    }
                }
            }

            if (handledService != null)
            {
                // Events before save fire only when a service was actually added.
                NwbcConfiguration.Instance.FireEventsBeforeSave();
            }
            return handledService;
        }

    }
}
