using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using com.sap.nw.nwbc.model.api.runtime.simulator;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api;
using com.sap.nw.nwbc.settings;
using com.sap.nw.nwbc.translation.api;
using com.sap.nw.nwbc.util.config;
using com.sap.nw.nwbc.util.trace.ambit;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.util;
using Configuration = com.sap.nw.nwbc.util.trace.ambit.Ambits.Configuration;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    /// <summary>
    /// Holds no state apart from the four ini caches below. Every method is static and works on the
    /// objects passed in or on the singletons LandscapeLocal.Instance and Landscape.Instance.
    /// </summary>
    internal static class LandscapeParser
    {
        /// <summary>
        /// Cache of the ini file that CfgUtil.GetIniFilePath returns for
        /// NwbcConnectionTypeID.SAPGUI, mapping section name to a key/value dictionary. It is null
        /// until SapLogonIniFileData first reads it and is never cleared, so later edits to the
        /// file are not seen by this process.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _iniFileData;
        /// <summary>
        /// Cache of the ini file that CfgUtil.GetIniFilePath returns for
        /// NwbcConnectionTypeID.SAPGUI_SHORTCUT, filled on first use by ShortCutsIniFileData and
        /// kept afterwards.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _shortCutsFileData;
        /// <summary>
        /// Cache of the message server ini file at a fixed path under the Windows directory, filled
        /// on first use by MessageServersIniFileData.
        /// </summary>
        private static Dictionary<string,Dictionary<string, string>> _messageServersFileData;
        /// <summary>
        /// Cache of the router ini file at a fixed path under the Windows directory, filled on
        /// first use by RotersIniFileData.
        /// </summary>
        private static Dictionary<string,Dictionary<string, string>> _routersFileData;

        /// <summary>
        /// Reads every section of landscapeXDocument and merges the results into landscape. Parsing
        /// and merging are two phases: the lists are filled inside the try block and added to the
        /// landscape afterwards. Because each list is assigned as soon as its own section is done,
        /// a section that throws leaves its own list and every later one empty, while the sections
        /// parsed before it are still merged. Includes are read last and are the only awaited step.
        /// </summary>
        internal static async System.Threading.Tasks.Task ParseLandscape(XDocument landscapeXDocument, LandscapeAccessor landscape)
        {
            // Every list starts empty rather than null, so the merge phase below can run unchanged
            // even when the try block fails before reaching a section.
            List<LandscapeService> services = new List<LandscapeService>();
            List<MessageServer> messServers = new List<MessageServer>();
            List<WebDispatcher> webDispatchers = new List<WebDispatcher>();
            List<LandscapeService> serviceTemplates = new List<LandscapeService>();
            List<Router> routers = new List<Router>();
            List<LandscapeInclude> includes = new List<LandscapeInclude>();
            Dictionary<string, string> configParameters = new Dictionary<string, string>();
            string landscapeType;

            // The Footprint scope covers only the parsing phase; the merge steps after the using
            // block run outside it.
            using (new Footprint<Configuration>("Parsing of landscape for: " + landscape))
            {
                try
                {
                    // parsing of LINQ
                    Log<Configuration>.Verbose("Parsing of landscape for: " + landscape);

                    // The XPath paths are absolute and XML names are case-sensitive, so only
                    // elements exactly under /Landscape/<Section> are read. A document whose root
                    // is not Landscape yields empty sequences and therefore nothing to merge.
                    var landscapeConfigParameters = landscapeXDocument.XPathSelectElements("/Landscape/Configuration/Parameter");
                    // The parameters are only collected at this point; they reach CfgUtil at the
                    // very end, after all other sections are merged.
                    configParameters = ParseConfigurationParameters(landscapeConfigParameters);  

                    // read message servers
                    var landscapeMessageServers = landscapeXDocument.XPathSelectElements("/Landscape/Messageservers/Messageserver");
                    // Message servers are only collected here; duplicates by GUID are filtered
                    // later, when they are added to MessageServersInternal.
                    messServers = ParseMessageServers(landscapeMessageServers);

                    var landscapeWebDispatchers = landscapeXDocument.XPathSelectElements("/Landscape/Webdispatchers/Webdispatcher");
                    // Web dispatchers follow the same pattern as message servers: collected now,
                    // filtered by GUID during the merge.
                    webDispatchers = ParseWebDispatchers(landscapeWebDispatchers); 

                    var landscapeServiceTemplates = landscapeXDocument.XPathSelectElements("/Landscape/ServiceTemplates/ServiceTemplate");
                    // Templates go through the same ParseServiceAttributes as services, so a
                    // template without a uuid attribute also gets one written into the document,
                    // and a template without a name also shows the error and ends the process.
                    serviceTemplates = ParseServiceTemplates(landscapeServiceTemplates, landscape);

                    // read services and add them to landscape
                    var landscapeServices = landscapeXDocument.XPathSelectElements("/Landscape/Services/Service");
                    // Service elements that cannot be turned into a service are left out of the
                    // list; ParseServiceAttributes has already logged or reported them.
                    services = ParseServices(landscapeServices, landscape);

                    // read the workspaces
                    var workspaces = landscapeXDocument.XPathSelectElements("/Landscape/Workspaces/Workspace");
                    // Unlike the other sections, workspaces are added straight into
                    // landscape.Workspaces while parsing, so workspaces added before an exception
                    // stay in the landscape even though later sections are lost.
                    ParseWorkspaces(null, workspaces, landscape);
                    
                    var landscapeRouters = landscapeXDocument.XPathSelectElements("/Landscape/Routers/Router");
                    // Routers are parsed for every kind of landscape, but the merge below keeps
                    // them only when the landscape is not LandscapeLocal.
                    routers = ParseRoutersByLinq(landscapeRouters);

                    var xmlIncludes =  landscapeXDocument.XPathSelectElements("/Landscape/Includes/Include");
                    // Each include is created in document order, one await after the other, so a
                    // slow include delays the ones after it.
                    includes = await ParseIncludes(xmlIncludes,landscape);
                 }
                 catch (XmlException xe)
                 {
                    // Both catch blocks only log; the method does not rethrow and goes on to merge
                    // whatever was parsed.
                    Log<Configuration>.LogException(xe, "Failed to parse XML");
                 }
                 catch (Exception e)
                 {
                    Log<Configuration>.LogException(e, "Failed to parse! ");
                }
            }

            // This message is logged even after a failure, because the catch blocks above do not
            // return.
            Log<Configuration>.Verbose("Landscape file: " + landscape.LandscapeFilePath + " parsed !!!");

            // Prefix for the count messages below. Any accessor that is not LandscapeGlobal,
            // including an include, is logged with the local wording.
            landscapeType = (landscape is LandscapeGlobal)
                                ? "        Global(Admin) SAP UI Landscape contains "
                                : "        Local(User) SAP UI Landscape contains ";

           // Services from the global file and from includes are marked read-only before they join
           // the landscape, while local services stay editable. Services are appended without a
           // duplicate check, unlike message servers and web dispatchers below.
           if (services != null && services.Count > 0)
            {
                if (landscape is LandscapeGlobal || landscape is LandscapeInclude)
                    SetToReadOnly(services);

                landscape.Services.AddRange(services);
                Log<Configuration>.Verbose(landscapeType + services.Count + " services");
            }

            // A message server whose GUID the landscape already holds is skipped, so the first one
            // registered for a GUID wins, whether it came from an earlier file or earlier in this
            // one. The count logged is the number parsed, not the number added: three parsed
            // servers of which one GUID already exists add two and log 3.
            if (messServers != null && messServers.Count > 0 && landscape.MessageServersInternal != null)
            {
                foreach(MessageServer messServer in messServers)
                {
                    if (!landscape.MessageServersInternal.ContainsKey(messServer.GUID))
                    {
                        landscape.MessageServersInternal.Add(messServer.GUID, messServer);
                    }
                }
                Log<Configuration>.Verbose(landscapeType + messServers.Count + " message servers");
            }

            // Same first-wins rule by GUID as for message servers; the logged count is again the
            // parsed count.
            if (webDispatchers != null && webDispatchers.Count > 0)
            {
                foreach (WebDispatcher webDispatcher in webDispatchers)
                {
                    if (!landscape.WebDispatchersInternal.ContainsKey(webDispatcher.GUID))
                    {
                        landscape.WebDispatchersInternal.Add(webDispatcher.GUID, webDispatcher);
                    }
                }
                Log<Configuration>.Verbose(landscapeType + webDispatchers.Count + " web dispatchers");
            }

            // Templates are appended as they are, without a duplicate check.
            if (serviceTemplates != null && serviceTemplates.Count > 0)
            {
                landscape.ServiceTemplates.AddRange(serviceTemplates);
                Log<Configuration>.Verbose(landscapeType + serviceTemplates.Count + " service templates");
            }

            // Routers from a LandscapeLocal are dropped here; only global and include landscapes
            // contribute routers.
            if (routers != null && routers.Count > 0 && !(landscape is LandscapeLocal))
            {
                  landscape.RoutersInternal.AddRange(routers);
                  Log<Configuration>.Verbose(landscapeType + routers.Count + " routers");
            }
    

            // Parameters are handed to CfgUtil with null as second argument whatever kind of
            // landscape this is.
            if (configParameters != null && configParameters.Count > 0)
            {
                // Add these to existing configurationParameters
                CfgUtil.AddConfigParametersFromInclude(configParameters, null);
            }

            // includes is never null here, because ParseIncludes always returns a list.
            // AddServicesAndWorkspacesFromIncludes runs after the includes are stored, so it sees
            // the complete set for this landscape.
            if (includes.Count > 0)
            {
                landscape.IncludesInternal.AddRange(includes);
                landscape.AddServicesAndWorkspacesFromIncludes();
                Log<Configuration>.Verbose(landscapeType + includes.Count + " includes");
            }
        }

        /// <summary>
        /// Marks each given item read-only; used for services of global and include landscapes.
        /// </summary>
        private static void SetToReadOnly(IEnumerable<ILandscapeItem> items)
        {
            foreach (var landscapeItem in items )
            {
                landscapeItem.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Builds workspace trees from XML. With parentNode null each element becomes a top-level
        /// Workspace added to landscape.Workspaces; with a parent, each becomes a WorkspaceNode
        /// added to that parent. Item children go onto the node, Node children are parsed here one
        /// level down, and deeper Node levels recurse with the child as parent.
        /// </summary>
        private static void ParseWorkspaces(WorkspaceNode parentNode, IEnumerable<XElement> childWorkspaceNodesAsElements, LandscapeAccessor landscape)
        {
            foreach (var workspaceNodeAsElement in childWorkspaceNodesAsElements)
            {
                // The object made here for the top level may be replaced inside
                // ParseWorkspaceAttributes by an existing node with the same uuid; for nested
                // levels it is always replaced by ParseWorkspaceNodeAttributes, so its only role
                // there is to select the branch.
                WorkspaceNode workspaceNode = parentNode == null ?
                                new Workspace(false) :
                                 new WorkspaceNode(false)  ;

                if (workspaceNode is Workspace)
                {
                    // Passed by ref so that a workspace the landscape already holds under the same
                    // uuid is updated in place instead of a second object being built.
                    ParseWorkspaceAttributes(workspaceNodeAsElement, ref workspaceNode, landscape);
                }
                else if(workspaceNode != null)
                {
                    // Nested nodes become read-only for global and include landscapes, matching
                    // the rule for services.
                    bool doSetReadOnly = ( landscape is LandscapeGlobal || landscape is LandscapeInclude  );
                    workspaceNode = ParseWorkspaceNodeAttributes(workspaceNodeAsElement, doSetReadOnly);
                }

                // Item children are attached before the Node children are processed, so a node's
                // own items come first in ItemsInternal.
                AddChildItems(workspaceNodeAsElement, workspaceNode, landscape);

                // Each Node child is handled in this loop: its attributes, its own Node children
                // through recursion, and its Item children. The recursive call therefore receives
                // the grandchildren of the current element as its elements, never the direct
                // children.
                var childNodesOfParrent = workspaceNodeAsElement.Elements("Node");

                foreach (var childNodeOfParrent in childNodesOfParrent)
                {
                    var childNode = ParseWorkspaceNodeAttributes(childNodeOfParrent, landscape is LandscapeGlobal || landscape is LandscapeInclude);
                    // The child node is attached to the current node before its subtree is built;
                    // the recursion then adds to it through the parentNode argument.
                    workspaceNode.NodesInternal.Add(childNode);

                    bool anyElementNodes = childNodeOfParrent.Elements("Node").IsAny();

                    if (anyElementNodes)
                    {
                        // Recursion only happens when grandchild Node elements exist; a leaf child
                        // stops here.
                        ParseWorkspaces(childNode, childNodeOfParrent.Elements("Node"), landscape);
                    }

                    bool anyElementItems = childNodeOfParrent.Elements("Item").IsAny();
                    if (anyElementItems)
                    {
                        // Items of the child are added after its nested nodes, the reverse of the
                        // order used for the current node.
                        AddChildItems(childNodeOfParrent, childNode, landscape);
                    }
                }

                // The node is attached only after its whole subtree has been built. At the top
                // level it is cast to Workspace, which holds because parentNode null means the
                // object came from the Workspace branch.
                if (parentNode == null)
                {
                    landscape.Workspaces.Add((Workspace)workspaceNode);
                }
                else
                {
                    parentNode.NodesInternal.Add(workspaceNode);
                }
             }
        }

        /// <summary>
        /// Appends a WorkspaceItem for every Item child of the element. Only LandscapeGlobal makes
        /// items read-only, so items of an include landscape stay editable although its nodes are
        /// read-only.
        /// </summary>
        private static void AddChildItems(XElement itemsAsXElements, WorkspaceNode parentWorkspaceNode  , LandscapeAccessor landscape)
        {
            IEnumerable<XElement> childItems = itemsAsXElements.Elements("Item");
            foreach (var itemAsChildNode in childItems)
            {
                WorkspaceItem item = new WorkspaceItem(false, true);
                // Read-only is set before the attributes are parsed; ParseWorkspaceItemAttributes
                // has no attribute that changes it.
                item.IsReadOnly = (landscape is LandscapeGlobal);
                ParseWorkspaceItemAttributes(itemAsChildNode, ref item);
                parentWorkspaceNode.ItemsInternal.Add(item);
            }
        }


        /// <summary>
        /// When the element has a non-empty uuid, the landscape's node with that id replaces
        /// workspace; if none is found a new Workspace is made. The attributes are then written
        /// over the result, so a workspace met again takes the values of every attribute present in
        /// this element and keeps the rest.
        /// </summary>
        private static void ParseWorkspaceAttributes(XElement workspaceAsXElement, ref WorkspaceNode workspace, LandscapeAccessor landscape)
        {
            // A missing uuid attribute gives null, which skips the lookup below.
            string guid = workspaceAsXElement.Attribute("uuid") != null ? workspaceAsXElement.Attribute("uuid").Value : null;

            if(guid.IsSet())
            {
                workspace = landscape.GetWorkspaceNodeById(guid);
            }

            if (workspace == null)
            {
                workspace = new Workspace(false);
            }

            // Read-only is applied before the attributes, and no attribute below resets it.
            if (landscape is LandscapeGlobal || landscape is LandscapeInclude )
                workspace.IsReadOnly = true;

            var attributes = workspaceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                // Attribute names match case-sensitively here, unlike the service Fill methods,
                // which lowercase the name before the switch.
                switch (attribute.Name.LocalName)
                {
                    case "uuid":
                        // The uuid is written again even when the node was found by it, so the
                        // value keeps the element's exact spelling.
                        workspace.GUID = attribute.Value;
                        break;
                    case "name":
                        workspace.Name = attribute.Value;
                        break;
                    case "description":
                        workspace.Description = attribute.Value;
                        break;
                    case "master":
                        workspace.Master = attribute.Value;
                        break;
                    case "expanded":
                        workspace.Expanded = ConfigUtil.ToBool(attribute.Value, false);
                        break;

                    case "hidden":
                        workspace.Hidden = ConfigUtil.ToBool(attribute.Value, false);
                        break;

                    case "language":
                        workspace.Language = attribute.Value;
                        break;
                    case "timestamp":
                        workspace.Timestamp = attribute.Value;
                        break;
                    default:
                        // ignore any other attributes
                        break;
                }
            }
        }

        /// <summary>
        /// Always builds a new WorkspaceNode; unlike ParseWorkspaceAttributes it does not look for
        /// an existing node with the same uuid, and it reads no master attribute.
        /// </summary>
        private static WorkspaceNode ParseWorkspaceNodeAttributes(XElement workspaceAsXElement, bool isNodeReadOnly)
        {
            // read-only is set first and no attribute in the switch changes it.
            WorkspaceNode workspace = new WorkspaceNode(true);
            workspace.IsReadOnly = isNodeReadOnly;

            var attributes = workspaceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "uuid":
                        workspace.GUID = attribute.Value;
                        break;
                    case "name":
                        workspace.Name = attribute.Value;
                        break;
                    case "description":
                        workspace.Description = attribute.Value;
                        break;
                    case "expanded":
                        workspace.Expanded = ConfigUtil.ToBool(attribute.Value, false);
                        break;
                    case "hidden":
                        workspace.Hidden = ConfigUtil.ToBool(attribute.Value, false);
                        break;
                    case "language":
                        workspace.Language = attribute.Value;
                        break;
                    case "timestamp":
                        workspace.Timestamp = attribute.Value;
                        break;
                    default:
                        // ignore any other attributes
                        break;
                }
            }
            return workspace;
        }

        /// <summary>
        /// Builds a service from one Service or ServiceTemplate element, choosing the subclass from
        /// the type attribute compared without regard to case against the enum names. It returns
        /// null for a missing or unrecognised type and for any exception, which is logged. A
        /// service without a name shows an error and ends the process; a service whose msid equals
        /// its own uuid only shows a warning and is still returned.
        /// </summary>
        internal static LandscapeService ParseServiceAttributes(XElement serviceAsXElement, LandscapeAccessor accessor)
        {
            try
            {
                // Only services of the local landscape are marked ToBeSaved; global and include
                // services are not.
                bool toBeSaved = accessor is LandscapeLocal;
                
                // Without a type attribute the method returns null at once, without reading the
                // memo or checking the name.
                string type = serviceAsXElement.Attribute("type") != null ? serviceAsXElement.Attribute("type").Value : null;

                if (type != null)
                {
                    // The memo is read before the type branch but is applied only if a service
                    // results.
                    string memo = ReadMemoByLinq(serviceAsXElement);
                    LandscapeService service = null;

                    // Branch order matters. A SAPGUI element with shortcut="1" skips the plain
                    // SapGui branch and is caught by the SAPGUI_SHORTCUT branch, which also
                    // accepts shortcut="1" on any type that reaches it. Example: type="SapGui"
                    // shortcut="1" gives a LandscapeServiceShortcut, while type="NWBC"
                    // shortcut="1" still gives an NWBC service because that branch is tested
                    // first.
                    if (type.ToLowerInvariant().Equals(LandscapeServiceType.NWBC.ToString().ToLowerInvariant() ))
                    {
                        // An NWBC service gets connection type R3; FillServiceNwbcWithProperties
                        // never sets Type, so this value stays.
                        LandscapeServiceNwbc landscapeServiceNWBC = new LandscapeServiceNwbc() { ToBeSaved = toBeSaved,
                                                                                                 IsInvisible = false,
                                                                                                 Type = NwbcConnectionTypeID.R3                                                                                                  
                                                                                                 };
                        FillServiceNwbcWithProperties(landscapeServiceNWBC, serviceAsXElement);
                        service = landscapeServiceNWBC;
                    }
                    else if (type.ToLowerInvariant().Equals(LandscapeServiceType.FIORI.ToString().ToLowerInvariant()))
                    {
                        LandscapeServiceFiori landscapeServiceFiori = new LandscapeServiceFiori() { ToBeSaved = toBeSaved };
                        FillServiceFioriWithProperties(landscapeServiceFiori, serviceAsXElement);
                        service = landscapeServiceFiori;
                    }
                    else if (type.ToLowerInvariant().Equals(LandscapeServiceType.SAPGUI.ToString().ToLowerInvariant() ) && (serviceAsXElement.Attribute("shortcut") == null || !serviceAsXElement.Attribute("shortcut").Value.Equals("1") ))
                    {
                        // Reached only when shortcut is absent or not exactly "1"; shortcut="0"
                        // still gives a plain SapGui service.
                        LandscapeServiceSapGui landscapeServiceSapGui = new LandscapeServiceSapGui() { ToBeSaved = toBeSaved, IsInvisible = false };
                        FillServiceSapGuiWithProperties(landscapeServiceSapGui, serviceAsXElement);
                        service = landscapeServiceSapGui;
                    }
                    else if(type.ToLowerInvariant().Equals(LandscapeServiceType.SAPGUI_SHORTCUT.ToString().ToLowerInvariant() ) || serviceAsXElement.Attribute("shortcut") != null && serviceAsXElement.Attribute("shortcut").Value.Equals("1") )
                    {
                        // A shortcut is filled by the SapGui method, since
                        // LandscapeServiceShortcut is accepted where a LandscapeServiceSapGui is
                        // expected.
                        LandscapeServiceShortcut landscapeServiceShortcut = new LandscapeServiceShortcut() { ToBeSaved = toBeSaved, 
                                                                                                             IsInvisible = false,
                                                                                                             Type = NwbcConnectionTypeID.SAPGUI_SHORTCUT
                                                                                                           };
                        FillServiceSapGuiWithProperties(landscapeServiceShortcut, serviceAsXElement);
                        service = landscapeServiceShortcut;
                    }
                    else if (type.ToLowerInvariant().Equals(LandscapeServiceType.SEARCH.ToString().ToLowerInvariant()))
                    {
                        LandscapeServiceSearchProvider landscapeServiceSearchProvider = new LandscapeServiceSearchProvider() { ToBeSaved = toBeSaved };
                        FillServiceSearchProviderWithProperties(landscapeServiceSearchProvider, serviceAsXElement);
                        service = landscapeServiceSearchProvider;
                    }
                    else if (type.ToLowerInvariant().Equals(LandscapeServiceType.SIDEPANEL.ToString().ToLowerInvariant()))
                    {
                        LandscapeServiceSidePanel landscapeServiceSidePanel = new LandscapeServiceSidePanel() { ToBeSaved = toBeSaved };
                        FillServiceSidePanelWithProperties(landscapeServiceSidePanel, serviceAsXElement);
                        service = landscapeServiceSidePanel;
                    }
                    else if (type.ToLowerInvariant().Equals(LandscapeServiceType.PORTAL.ToString().ToLowerInvariant()))
                    {
                        // PORTAL builds the same class as NWBC and differs only in Type being
                        // PortalSuite, which the Fill method below leaves untouched.
                        LandscapeServiceNwbc landscapeServiceNWBC = new LandscapeServiceNwbc() { ToBeSaved = toBeSaved, IsInvisible = false };
                        landscapeServiceNWBC.Type  = NwbcConnectionTypeID.PortalSuite;                    
                        FillServiceNwbcWithProperties(landscapeServiceNWBC, serviceAsXElement);
                        service = landscapeServiceNWBC;
                    }
                    else if (type.ToLowerInvariant().Equals(LandscapeServiceType.Reference.ToString().ToLowerInvariant()))
                    {
                        // The Reference type yields a favourite, which only carries a name, a uuid
                        // and the uuid of the service it refers to.
                        LandscapeServiceFavorite landscapeServiceFavorit = new LandscapeServiceFavorite() { ToBeSaved = toBeSaved };
                        FillServiceFavoriteWithProperties(landscapeServiceFavorit, serviceAsXElement);
                        service = landscapeServiceFavorit;
                    }

                    // The memo is applied after filling, so a Memo child overrides any comment
                    // attribute the SapGui or NWBC Fill method set.
                    if (service != null && memo.IsSet())
                    {
                        service.Comment = memo;
                    }

                    // A service without uuid keeps the GUID it was given, so a save updates this element.
                    if (service != null && serviceAsXElement.Attribute("uuid") == null)
                    {
                        serviceAsXElement.SetAttributeValue("uuid", service.GUID);
                    }

                    // Unknown types end here with null, before the name and msid checks.
                    if (service == null)
                        return service;

                    // A service without a name is treated as fatal: the message box is shown
                    // first, then the current process is closed and killed, so parsing never
                    // continues past this point in that case.
                    if (!service.Name.IsSet())
                    {
                        string errorTitle = Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
                        string errorMessage = Translation.Get(NwbcTextID.SH_PARSE_LANDSCAPE_FILE_FAILED, accessor.LandscapeFilePath);
                        ShowMessage(errorTitle, errorMessage, MessageBoxIcon.Error);
                        Log.Warn("Error while parsing landscape: service does not contain name. Kill the process.");
                        System.Diagnostics.Process.GetCurrentProcess().Close();
                        System.Diagnostics.Process.GetCurrentProcess().Kill();
                    }

                    // For a service that is not a LandscapeServiceNwbc the as-cast gives null and
                    // the check is skipped.
                    string msgServerID = (service as LandscapeServiceNwbc)?.MsgServerID;
                    if (msgServerID != null && msgServerID.Equals(service.GUID))
                    {
                        string title = Translation.Get(NwbcTextID.SH_MESSAGE_TYPE_WARNING);
                        string errorMessage = Translation.Get(NwbcTextID.SH_PARSE_LANDSCAPE_FILE_DOUBLE_UUID, new object[] { accessor.LandscapeFilePath, msgServerID });
                        errorMessage = errorMessage + "\n" + Translation.Get(NwbcTextID.SH_NO_CONTENT_TEXT);
                        // The warning does not stop parsing; the service is still returned and
                        // merged.
                        ShowMessage(title, errorMessage, MessageBoxIcon.Exclamation);
                        Log.Warn("Error while parsing landscape: service contains message server with a same id");
                    }

                    return service;
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                // The element itself is written into the log message, which helps locate the
                // failing service in the file.
                Log.LogException(ex, "Exception occured while parsing service attribute " + serviceAsXElement);
            }
            return null;
        }

        /// <summary>
        /// Maps the WinForms icon to MessageIcon: Exclamation becomes Warning and every other icon,
        /// including the default Hand, becomes Error. The configured DialogInterface is used when
        /// there is one; otherwise a standard MessageBox with a single OK button is shown.
        /// </summary>
        private static void ShowMessage(string title, string message, MessageBoxIcon boxIcon = System.Windows.Forms.MessageBoxIcon.Hand)
        {
            MessageIcon messageIcon = MessageIcon.Error;
            if (boxIcon == System.Windows.Forms.MessageBoxIcon.Exclamation)
            {
                messageIcon = MessageIcon.Warning;
            }

            IMessageBox msgBox = NwbcConfiguration.Instance.DialogInterface;
            if ( msgBox !=null)
            {
                string buttonText = Translation.Get(NwbcTextID.SH_OK_BUTTON);
                // The translated OK text is passed both as the button text and as the last
                // argument.
                msgBox.Show(title, message, messageIcon, true, buttonText, "", true, false, TimeSpan.Zero, buttonText);
            }
            else
            {
                // MessageBox.Show takes the text before the caption, which is why message comes
                // first here.
                System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.OK, boxIcon);
            }
        }

        /// <summary>
        /// Refreshes an existing service object from its element instead of creating a new one. A
        /// branch runs only when the element's type fits the service's class; if none fits, the
        /// service is marked invisible and only name and uuid are copied. No name check or uuid
        /// write-back happens here, unlike ParseServiceAttributes.
        /// </summary>
        internal static void ParseServiceAttributesIntoExistingService(XElement serviceAsXElement, LandscapeService service)
        {
            string type = serviceAsXElement.Attribute("type") != null ? serviceAsXElement.Attribute("type").Value : null;
            Log.Verbose("Reset of settings file because settings file needs to be read from original source and not from cache");
            // The cached ConnectionUsers settings are dropped before any Fill method runs, because
            // the uuid handlers fetch the stored user through Settings.INSTANCE.Fetch and need the
            // current value.
            Settings.INSTANCE.DeleteSettingsInCache(Settings.ConnectionUsers);

            if (type != null)
            {
                string memo = ReadMemoByLinq(serviceAsXElement);

                if (type.ToLowerInvariant().Equals(LandscapeServiceType.NWBC.ToString().ToLowerInvariant()) && service is LandscapeServiceNwbc)
                {
                    FillServiceNwbcWithProperties(service as LandscapeServiceNwbc, serviceAsXElement);
                }
                else if (type.ToLowerInvariant().Equals(LandscapeServiceType.SAPGUI.ToString().ToLowerInvariant()) && serviceAsXElement.Attribute("shortcut") == null && service is LandscapeServiceSapGui && service is LandscapeServiceSapGui)
                {
                    FillServiceSapGuiWithProperties(service as LandscapeServiceSapGui, serviceAsXElement);
                }
                else if ((type.ToLowerInvariant().Equals(LandscapeServiceType.SAPGUI_SHORTCUT.ToString().ToLowerInvariant())) || serviceAsXElement.Attribute("shortcut") != null && serviceAsXElement.Attribute("shortcut").Value.Equals("1") && service is LandscapeServiceShortcut)
                {
                    FillServiceSapGuiWithProperties(service as LandscapeServiceShortcut, serviceAsXElement);
                }
                else if (type.ToLowerInvariant().Equals(LandscapeServiceType.SEARCH.ToString().ToLowerInvariant()) && service is LandscapeServiceSearchProvider)
                {
                    FillServiceSearchProviderWithProperties(service as LandscapeServiceSearchProvider, serviceAsXElement);
                }
                else if (type.ToLowerInvariant().Equals(LandscapeServiceType.SIDEPANEL.ToString().ToLowerInvariant()) && service is LandscapeServiceSidePanel)
                {
                    FillServiceSidePanelWithProperties(service as LandscapeServiceSidePanel, serviceAsXElement);
                }
                else if (type.ToLowerInvariant().Equals(LandscapeServiceType.FIORI.ToString().ToLowerInvariant()) && service is LandscapeServiceFiori)
                {
                    FillServiceFioriWithProperties(service as LandscapeServiceFiori, serviceAsXElement);
                }
                else if (type.ToLowerInvariant().Equals(LandscapeServiceType.PORTAL.ToString().ToLowerInvariant()) && service is LandscapeServiceNwbc)
                {
                    FillServiceNwbcWithProperties(service as LandscapeServiceNwbc, serviceAsXElement);
                }
                else if (type.ToLowerInvariant().Equals(LandscapeServiceType.Reference.ToString().ToLowerInvariant()) && service is LandscapeServiceFavorite)
                {
                    FillServiceFavoriteWithProperties(service as LandscapeServiceFavorite, serviceAsXElement);
                }
                else
                {
                    // The service stays in the landscape but is hidden; its other fields keep
                    // their previous values.
                    service.IsInvisible = true;

                    if (serviceAsXElement.Attribute("name") != null)
                        service.Name = serviceAsXElement.Attribute("name").Value;
                    if (serviceAsXElement.Attribute("uuid") != null)
                        service.GUID = serviceAsXElement.Attribute("uuid").Value;
                }

                // As in ParseServiceAttributes, a non-empty Memo child overrides any comment
                // attribute; an empty memo leaves Comment as it was.
                if (service != null && memo.IsSet())
                {
                    service.Comment = memo;
                }
            }
        }

        /// <summary>
        /// Attribute names are lowercased before matching, so NAME and name both work; names that
        /// are empty are skipped.
        /// </summary>
        private static void FillServiceSearchProviderWithProperties(LandscapeServiceSearchProvider service, XElement serviceAsXElement)
        {
            var attributes = serviceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "uuid":
                            service.GUID = attribute.Value;
                            break;
                        case "name":
                            service.Name = attribute.Value;
                            break;
                        case "mnemonic":
                            service.Mnemonic = attribute.Value;
                            break;
                        case "url":
                            service.Url = attribute.Value;
                            break;
                        case "description":
                            service.Description = attribute.Value;
                            break;
                        case "canvasapptype":
                            SearchCanvasAppType enumVal;
                            // If Enum.TryParse cannot read the value, enumVal holds the enum's
                            // default value and that is what Type receives; no ignoreCase flag is
                            // passed, so the match is case-sensitive.
                            System.Enum.TryParse(attribute.Value, out enumVal);
                            service.Type = enumVal;
                            break;
                        default:
                            // ignore any other attributes
                            break;
                    }
                }
            }
        }

        private static void FillServiceSidePanelWithProperties(LandscapeServiceSidePanel service, XElement serviceAsXElement)
        {
            var attributes = serviceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "uuid":
                            service.GUID = attribute.Value;
                            break;
                        case "name":
                        case "title":
                            // name and title both set Name; whichever comes later in the element
                            // wins.
                            service.Name = attribute.Value;
                            break;
                        case "url":
                            service.Url = attribute.Value;
                            break;
                        case "description":
                            service.Description = attribute.Value;
                            break;
                        default:
                            // ignore any other attributes
                            break;
                    }
                }
            }
        }

        private static void FillServiceFioriWithProperties(LandscapeServiceFiori service, XElement serviceAsXElement)
        {
            var attributes = serviceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "uuid":
                            service.GUID = attribute.Value;
                            // Reading uuid also loads the user stored in Settings under that GUID.
                            // A user attribute after uuid overrides it, one before is overwritten:
                            // uuid="g" user="u" ends with u, while user="u" uuid="g" ends with
                            // whatever Fetch returns for g.
                            service.User = Settings.INSTANCE.Fetch(service.GUID, "", Settings.ConnectionUsers);
                            break;
                        case "name":
                        case "title":
                            service.Name = attribute.Value;
                            break;
                        case "url":
                            service.Url = attribute.Value;
                            break;
                        case "description":
                            service.Description = attribute.Value;
                            break;
                        case "client":
                            service.Client = attribute.Value;
                            break;
                        case "language":
                            service.Language = attribute.Value;
                            break;
                        case "sapguitype":
                            service.SapGuiType = ConvertToSapGuiType(attribute);
                            break;
                        case "user":
                            // Unlike the SapGui and NWBC methods, a Fiori service takes the user
                            // attribute directly and does not move it into Settings.
                            service.User = attribute.Value;
                            break;
                        case "system_id":
                        case "systemid":
                            service.SystemID = attribute.Value;
                            break;
                        case "server":
                            service.AppServer = attribute.Value;
                            break;
                        case "msid":
                            service.MsgServerID = attribute.Value;
                            break;
                        case "sapguiid":
                            service.SaplogonDescr = attribute.Value;
                            break;
                        case "temporary":
                            service.IsTemporary = ConfigUtil.ToBool(attribute.Value, false);
                            // A temporary service is also made invisible; nothing here ever sets
                            // IsInvisible back to false.
                            if(service.IsTemporary)
                                service.IsInvisible = true;
                            break;
                        case "slc":
                            // Only the exact strings "true" and "1" count as true, since Equals
                            // compares case-sensitively; "True" gives false.
                            service.UseSecureLoginClient = (attribute.Value.Equals("true") || attribute.Value.Equals("1"));
                            break;
                        case "uses_webdispatcher":
                            service.UsesWebDispatcher = (attribute.Value.Equals("true") || attribute.Value.Equals("1"));
                            break;
                        default:
                            // ignore any other attributes
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Enum.Parse is case-sensitive here and also accepts numeric strings; anything it rejects
        /// is logged as a warning and mapped to FlpSapGuiTypeID.Fallback.
        /// </summary>
        private static FlpSapGuiTypeID ConvertToSapGuiType(XAttribute xAttribute)
        {
            try
            {
                return (FlpSapGuiTypeID)Enum.Parse(typeof(FlpSapGuiTypeID), xAttribute.Value);
            }
            catch(Exception e)
            {
                Log.Warn(e, "not possible to convert " + xAttribute.Value + " to FlpSapGuiTypeID");
            }
            return FlpSapGuiTypeID.Fallback;
        }

        /// <summary>
        /// A favourite stores only uuid, name and the uuid of the referenced service; sapguiid and
        /// link are two spellings for that reference.
        /// </summary>
        private static void FillServiceFavoriteWithProperties(LandscapeServiceFavorite service, XElement serviceAsXElement)
        {
            var attributes = serviceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "uuid":
                            service.GUID = attribute.Value;
                            break;
                        case "sapguiid":
                        case "link":
                            service.SapGuiUuid = attribute.Value;
                            break;
                        case "name":
                            service.Name = attribute.Value;
                            break;
                        default:
                            // ignore any other attributes
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Fills a SapGui or shortcut service from the element's attributes, lowercasing names
        /// first. Unlike the other Fill methods there is no default branch, but unknown attributes
        /// still fall out of the switch unchanged. After the loop, a user attribute that was moved
        /// into Settings is removed from the element.
        /// </summary>
        private static void FillServiceSapGuiWithProperties(LandscapeServiceSapGui service, XElement serviceAsXElement)
        {

            // aliasUser holds the user stored in Settings for this GUID. It stays empty until the
            // uuid attribute is read, so the migration check under user depends on uuid coming
            // before user in the element.
            string aliasUser = "";
            bool isUserOverTaken = false;
            var attributes = serviceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "type":
                            // type is listed only so that it is ignored explicitly; it was already
                            // used to choose the class.
                            break;
                        case "uuid":
                            service.GUID = attribute.Value;
                            // The stored user replaces any user set earlier on the service object,
                            // including one set by a user attribute placed before uuid.
                            aliasUser = Settings.INSTANCE.Fetch(service.GUID, "", Settings.ConnectionUsers);
                            service.User = aliasUser;
                            break;
                        case "name":
                            service.Name = attribute.Value;
                            break;
                        case "user":
                            // old file format, so move user attribute to settings file
                            if (!aliasUser.IsSet() && attribute.Value.IsSet())
                            {
                                // move user attribute from XML to settig file
                                LandscapeAccessor.StoreUserInSettings(service.GUID, attribute.Value, serviceAsXElement, false);
                                // The file's user is kept on the service and flagged so the
                                // attribute is removed after the loop. When Settings already hold
                                // a user for this GUID, the file's user attribute is ignored and
                                // left in the element.
                                service.User = attribute.Value; isUserOverTaken = true;
                            }
                            break;
                        case "url":
                            service.Url = attribute.Value;
                            break;
                        case "description":
                            service.Description = attribute.Value;
                            break;
                        case "client":
                            service.Client = attribute.Value;
                            break;
                        case "language":
                            service.Language = attribute.Value;
                            break;
                        case "comment":
                            service.Comment = attribute.Value;
                            break;
                        case "msid":
                            service.MsgServerID = attribute.Value;
                            break;
                        case "server":
                        case "app_server":
                            // server and app_server are two spellings for AppServer; the later one
                            // in the element wins.
                            service.AppServer = attribute.Value;
                            break;
                        case "msg_server":
                            service.MsgServer = attribute.Value;
                            break;
                        case "system_id":
                        case "systemid":
                            service.SystemID = attribute.Value;
                            break;

                        case "routerid":
                            service.RouterID = attribute.Value;
                            break;

                        // The three shortcut attributes below all write ShortcutString, so whichever
                        // of them comes last in the element wins.
                        case "shortcut_string":
                            service.ShortcutString = attribute.Value;
                            break;
                        case "shortcut_to":
                            service.ShortcutString = attribute.Value;
                            break;
                        case "shortcut_by":
                            service.ShortcutString = attribute.Value;
                            break;

                        case "encoding_id":
                        case "encodingid":
                            service.EncodingID = attribute.Value;
                            break;
                        case "utf_8_off":
                        case "uncoff":
                            // Only the presence of utf_8_off or uncoff matters; any value, even
                            // "0", sets Utf8Off to true.
                            service.Utf8Off = true;
                            break;
                        case "origin":
                            service.Origin = attribute.Value;
                            break;
                        case "codepage_index":
                            service.CodepageIndex = attribute.Value;
                            break;
                        case "codepage":
                            // codepage and sapcpg both write SapCpg, so when both appear the later
                            // attribute wins.
                            service.SapCpg = attribute.Value;
                            break;
                        case "database":
                            service.Database = attribute.Value;
                            break;
                        case "sncop":
                            try
                            {
                                // Convert.ToInt32 throws on empty, non-numeric or too large text;
                                // SncChoice is then 0 and the error is logged. Example: sncop="9"
                                // gives 9, sncop="x" gives 0.
                                service.SncChoice = Convert.ToInt32(attribute.Value);
                            }
                            catch (Exception e)
                            {
                                Log<Configuration>.LogException(e, "ParseServiceAttributes: Failed to parse and convert SNC Options");
                                service.SncChoice = 0;
                            }
                            break;

                        case "trace":
                            service.TraceLevel = attribute.Value;
                            break;
                        case "cmd_type":
                            service.CommandType = attribute.Value;
                            break;
                        case "winmax":
                            // An empty value gives false; otherwise only the exact strings "true"
                            // and "1" give true.
                            service.WindowSize = attribute.Value.IsSet() ? (attribute.Value.Equals("true") || attribute.Value.Equals("1")) : false;
                            break;

                        case "work_dir":
                            service.WorkDirectory = attribute.Value;
                            break;
                        case "cmd":
                            service.Command = attribute.Value;
                            break;
                        case "ok_command":
                            service.OkCommand = attribute.Value;
                            break;
                        case "link":
                            service.LinkTo = attribute.Value;
                            break;
                        case "dcpg":
                            service.DcPg = attribute.Value;
                            break;
                        case "sapcpg":
                            service.SapCpg = attribute.Value;
                            break;
                        case "sncname":
                            service.SncName = attribute.Value;
                            break;
                    }
                }
            }

            // Removing the attribute after the loop keeps the attribute sequence unchanged while
            // it is being enumerated.
            if (isUserOverTaken)
                LandscapeAccessor.RemoveAttributeIfItExists(serviceAsXElement, "user");
        }

        /// <summary>
        /// Fills an NWBC or portal service; it follows the same user migration as the SapGui
        /// method, with uuid loading the stored user and a user attribute moved into Settings when
        /// none is stored.
        /// </summary>
        private static void FillServiceNwbcWithProperties(LandscapeServiceNwbc service, XElement serviceAsXElement)
        {
            string aliasUser = "";
            bool isUserOverTaken = false;
            var attributes = serviceAsXElement.Attributes();
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "uuid":
                            service.GUID = attribute.Value;
                            // As for SapGui services, this overwrites any user set by an earlier
                            // user attribute.
                            aliasUser = Settings.INSTANCE.Fetch(service.GUID, "", Settings.ConnectionUsers);
                            service.User = aliasUser;
                            break;
                        case "name":
                            service.Name = attribute.Value;
                            break;
                        case "user":
                            // old file format, so move user attribute to settings file
                            if (!aliasUser.IsSet() && attribute.Value.IsSet())
                            {
                                 // move user attribute from XML to settig file
                                LandscapeAccessor.StoreUserInSettings(service.GUID, attribute.Value, serviceAsXElement, false);
                                // The migration happens only while no user is stored for this
                                // GUID; otherwise the attribute is ignored.
                                service.User = attribute.Value;
                                isUserOverTaken = true;
                            }
                            break;
                    
                        case "url":
                            service.Url = attribute.Value;
                            break;
                        case "description":
                            service.Description = attribute.Value;
                            break;
                        case "client":
                            service.Client = attribute.Value;
                            break;
                        case "language":
                            service.Language = attribute.Value;
                            break;
                        case "comment":
                            service.Comment = attribute.Value;
                            break;
                        case "msid":
                            service.MsgServerID = attribute.Value;
                            break;
                        case "msg_server":
                            service.MsgServer = attribute.Value;
                            break;
                        case "filterid":
                            // filterid sets PortalFilterId, which is read for NWBC and portal
                            // services alike.
                            service.PortalFilterId = attribute.Value;
                            break;
                        case "server":
                            service.AppServer = attribute.Value;
                            break;
                        case "temporary":
                            service.IsTemporary = ConfigUtil.ToBool(attribute.Value, false);
                            // A temporary service is hidden, as for Fiori services.
                            if (service.IsTemporary)
                                service.IsInvisible = true;
                            break;
                        case "system_id":
                        case "systemid":
                            service.SystemID = attribute.Value;
                            break;
                        case "sap_logon_desc":
                        case "saplogon_sys":
                        case "saplogon_systemid":
                        case "sapguiid":
                            // Four attribute spellings lead to SaplogonDescr; the last one in the
                            // element wins.
                            service.SaplogonDescr = attribute.Value;
                            break;
                        case "slc":
                            service.UseSecureLoginClient = (attribute.Value.Equals("true") || attribute.Value.Equals("1"));
                            break;
                        case "ssoparameter":
                            service.SsoParameter = attribute.Value;
                            break;
                        case "use_display_rules":
                            // use_display_rules, slc and uses_webdispatcher accept only the exact
                            // strings "true" and "1".
                            service.UseDisplayRules = (attribute.Value.Equals("true") || attribute.Value.Equals("1"));
                            break;
                        case "uses_webdispatcher":
                            service.UsesWebDispatcher = (attribute.Value.Equals("true") || attribute.Value.Equals("1"));
                            break;
                        default:
                            // ignore any other attributes
                            break;
                    }
                }
            }

            if(isUserOverTaken)
                LandscapeAccessor.RemoveAttributeIfItExists(serviceAsXElement, "user");
        }

        
        /// <summary>
        /// Builds services from Service elements, dropping null results. With the test simulator
        /// switched on, simulated services are appended through AddSimulatedLandscapeServices.
        /// </summary>
        private static List<LandscapeService> ParseServices(IEnumerable<XElement> servicesAsXElements, LandscapeAccessor landscape)
        {
            List<LandscapeService> services = new List<LandscapeService>();

            foreach (var serviceAsChildNode in servicesAsXElements)
            {
                LandscapeService service = ParseServiceAttributes(serviceAsChildNode, landscape);

                if (service != null)
                {
                    services.Add(service);
                }
            }

            if (TestContentSimulator.UseSimulator)
            {
                return AddSimulatedLandscapeServices(services, landscape);
            }

            return services;
        }


      

        /// <summary>
        /// Builds a new list: the parsed services first, then the simulator's global services when
        /// landscape is LandscapeGlobal or its local ones when it is LandscapeLocal; other kinds,
        /// such as includes, get none. OfType leaves out simulator entries that are not
        /// LandscapeService. Example: 2 parsed and 3 simulated global services give 5 for the
        /// global landscape and 2 for an include.
        /// </summary>
        private static List<LandscapeService> AddSimulatedLandscapeServices(List<LandscapeService> services, LandscapeAccessor landscape)
        {
            try
            {
                var servicesSimulatedGlobal = TestContentSimulator.Instance.ServicesGlobal;
                var simulatedServicesGlobal = servicesSimulatedGlobal != null ? servicesSimulatedGlobal.OfType<LandscapeService>().ToList() : null;


                var servicesSimulatedLocal = TestContentSimulator.Instance.ServicesLocal;
                var simulatedServicesLocal = servicesSimulatedLocal != null ? servicesSimulatedLocal.OfType<LandscapeService>().ToList() : null;

                var simulatedServices = new List<LandscapeService>();

                if (services != null)
                {
                    simulatedServices.AddRange(services);
                }

                if (landscape is LandscapeGlobal && simulatedServicesGlobal != null)
                {
                    simulatedServices.AddRange(simulatedServicesGlobal);
                }

                if (landscape is LandscapeLocal && simulatedServicesLocal != null)
                {
                    simulatedServices.AddRange(simulatedServicesLocal);
                }

                // If the combined list is empty, the original list is returned; that list is then
                // empty too, or null when null was passed in.
                return simulatedServices.IsAny() ? simulatedServices : services;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Failed to add simulated services");
            }
            // On any exception the parsed services are returned without simulated ones.
            return services;
        }


        /// <summary>
        /// A new MessageServer is made for each element and filled through the ref parameter; after
        /// it is added, a fresh one takes its place, so no two entries share an instance. An
        /// element without attributes still adds a server with nothing set from the file.
        /// </summary>
        private static List<MessageServer> ParseMessageServers(IEnumerable<XElement> messageServersAsXElements)
        {
            MessageServer messageServer = new MessageServer(false);
            List<MessageServer> messageServers = new List<MessageServer>();

            foreach (var messageServerAsChildNode in messageServersAsXElements)
            {
                // The object passed is never null, so ParseMessageServerAttributes fills it rather
                // than creating its own.
                ParseMessageServerAttributes(messageServerAsChildNode, ref messageServer);
                if (messageServer != null)
                {
                    messageServers.Add(messageServer);
                }
                messageServer = new MessageServer(false);
            }

            return messageServers;
        }

        /// <summary>
        /// Same pattern as ParseMessageServers: one fresh WebDispatcher per element, filled through
        /// ref and added.
        /// </summary>
        private static List<WebDispatcher> ParseWebDispatchers(IEnumerable<XElement> webDispatchersAsXElements)
        {
            WebDispatcher webDispatcher = new WebDispatcher(false);
            List<WebDispatcher> webDispatchers = new List<WebDispatcher>();

            foreach (var nwbcWebDispatcherAsChildNode in webDispatchersAsXElements)
            {
                ParseWebDispatcherAttributes(nwbcWebDispatcherAsChildNode, ref webDispatcher);
                if (webDispatcher != null)
                {
                    webDispatchers.Add(webDispatcher);
                }
                webDispatcher = new WebDispatcher(false);
            }

            return webDispatchers;
        }

       /// <summary>
       /// Parses ServiceTemplate elements exactly like services, including the name check, uuid
       /// write-back and simulator step.
       /// </summary>
       private static List<LandscapeService> ParseServiceTemplates (IEnumerable<XElement> serviceTemplatesAsXElements, LandscapeAccessor landscape)
        {
             List<LandscapeService> serviceTemplates = new List<LandscapeService>();

            foreach (var serviceTemplateAsChildNode in serviceTemplatesAsXElements)
            {
                LandscapeService service= ParseServiceAttributes(serviceTemplateAsChildNode, landscape);


                if (service != null)
                {
                    serviceTemplates.Add(service);
                }
            }

            if (TestContentSimulator.UseSimulator)
            {
                return AddSimulatedLandscapeServices(serviceTemplates, landscape);
            }

            return serviceTemplates;
        }

        /// <summary>
        /// Fills a MessageServer from uuid, name, description, host and port, the same way
        /// ParseMessageServerAttributes does. A null element leaves the target untouched; a null
        /// target is replaced by a new MessageServer(true) before filling. Attribute names match
        /// case-sensitively.
        /// </summary>
        internal static void ParseConfigurationParameterAttributes(XElement configurationParameterElement, 
                                                                   ref MessageServer configurationParameter)
        {
            if (configurationParameterElement == null)
                return;

            if (configurationParameter == null)
            {
                configurationParameter = new MessageServer(true);                
            }

            var attributes = configurationParameterElement.Attributes();

            foreach (var attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "uuid":
                        configurationParameter.GUID = attribute.Value;
                        break;
                    case "name":
                        configurationParameter.Name = attribute.Value;
                        break;
                    case "description":
                        configurationParameter.Description = attribute.Value;
                        break;
                    case "host":
                        configurationParameter.Host = attribute.Value;
                        break;
                    case "port":
                        configurationParameter.Port = attribute.Value;
                        break;
                    default:
                        // ignore any other attributes
                        break;
                }
            }
        }

        /// <summary>
        /// Collects key/value pairs from Parameter elements into one dictionary. Attribute order
        /// within an element does not matter: value="1" key="a" gives a=1 just as key="a" value="1"
        /// does. An element whose key or value is missing or empty adds nothing.
        /// </summary>
        private static Dictionary<string, string> ParseConfigurationParameters(IEnumerable<XElement> configurationParametersAsXElements)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();

            foreach (var nwbcParameterAsChildNode in configurationParametersAsXElements)
            {
                var attributes = nwbcParameterAsChildNode.Attributes();
                string key = null;
                string val = null;

                foreach (var attribute in attributes)
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "key":
                            key = attribute.Value;
                            break;
                        case "value":
                            val = attribute.Value;
                            break;
                        default:
                            // ignore any other attributes
                            break;
                    }
                    // The check runs after every attribute, so a pair is added as soon as both key
                    // and value are non-empty. A repeated key takes the later value.
                    if (key.IsSet() && val.IsSet())
                    {
                        parameters[key] = val;
                        key = null;
                        val = null;
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// A null element returns without creating anything. Otherwise a null target is replaced by
        /// new MessageServer(true) before filling; ParseMessageServers always passes one made with
        /// false. Attribute names match case-sensitively.
        /// </summary>
        internal static void ParseMessageServerAttributes(XElement messageServerElement, ref MessageServer messageServer)
        {
            if (messageServerElement == null)
                return;

            if (messageServer == null)
            {
                messageServer = new MessageServer(true);
            }

            var attributes = messageServerElement.Attributes();

            foreach (var attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "uuid":
                        messageServer.GUID = attribute.Value;
                        break;
                    case "name":
                        messageServer.Name = attribute.Value;
                        break;
                    case "description":
                        messageServer.Description = attribute.Value;
                        break;
                    case "host":
                        messageServer.Host = attribute.Value;
                        break;
                    case "port":
                        messageServer.Port = attribute.Value;
                        break;
                    default:
                        // ignore any other attributes
                        break;
                }
            }
        }

        /// <summary>
        /// Same rules as ParseMessageServerAttributes for web dispatchers: a null element is
        /// ignored and a null target becomes new WebDispatcher(true).
        /// </summary>
        private static void ParseWebDispatcherAttributes(XElement webDispatcherElement, ref WebDispatcher webDispatcher)
        {
            if (webDispatcherElement == null)
                return;

            if (webDispatcher == null)
            {
                webDispatcher = new WebDispatcher(true);
            }

            var attributes = webDispatcherElement.Attributes();

            foreach (var attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "uuid":
                        webDispatcher.GUID = attribute.Value;
                        break;
                    case "name":
                        webDispatcher.Name = attribute.Value;
                        break;
                    case "description":
                        webDispatcher.Description = attribute.Value;
                        break;
                    case "url":
                        webDispatcher.Url = attribute.Value;
                        break;
                    case "client":
                        webDispatcher.Client = attribute.Value;
                        break;
                    case "msid":
                        webDispatcher.MsId = attribute.Value;                        
                        break;
                    default:
                        // ignore any other attributes
                        break;
                }
            }
        }


        /// <summary>
        /// Returns null when the element has no url attribute, since name, description and index
        /// are only applied to an include that Create returned. Attribute names match
        /// case-sensitively.
        /// </summary>
        private static async System.Threading.Tasks.Task<LandscapeInclude> ParseIncludeAttributes(XElement includeAsXElement)
        { 
            LandscapeInclude include = null;

            // The url is read first, because the include object only exists once it has been read.
            var attributes = includeAsXElement.Attributes().OrderBy(attribute => attribute.Name.LocalName != "url");

            // OrderBy on a bool key puts false before true and is a stable sort, so url is handled
            // first and the other attributes follow in document order.
            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "url":
                            // When Create returns null, the attributes that follow are skipped and
                            // the method returns null.
                            include = await LandscapeInclude.Create(attribute.Value);
                            break;
                        case "name":
                            if (include != null)
                            {
                                include.Name = attribute.Value;
                            }
                            break;
                        case "description":
                            if (include != null)
                            {
                                include.Description = attribute.Value;
                            }
                            break;
                        case "index":
                            if (include != null)
                                include.Index = attribute.Value;
                            break;
                    }
                }
            }

            return include;
        }

        
        /// <summary>
        /// Fills a Router from its attributes, lowercasing names first. The ref parameter is never
        /// replaced here, so the caller's object is always the one filled.
        /// </summary>
        private static void ParseRouterAttributesByLinq(XElement routerAsXElement,  ref Router router)
        {
            var attributes = routerAsXElement.Attributes();

            foreach (var attribute in attributes)
            {
                if (attribute.Name.LocalName.IsSet())
                {
                     switch (attribute.Name.LocalName.ToLowerInvariant())
                    {
                        case "uuid":
                            router.GUID = attribute.Value;
                            break;
                        case "name":
                            router.Name = attribute.Value;
                            break;
                        case "description":
                            router.Description = attribute.Value;
                            break;
                        case "router":
                            // The router attribute becomes RouterString; the other names map to
                            // fields of the same name.
                            router.RouterString = attribute.Value;
                            break;

                        default:
                            // ignore any other attributes
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// For a local landscape, includes with index "0" are skipped: first by the element's
        /// attribute, before anything is created, so Create is never awaited for them, and again by
        /// the parsed Index. Includes whose LandscapeFilePath is empty are dropped. Each kept
        /// include gets the landscape as ParentInclude, which is null when the accessor is not a
        /// Landscape.
        /// </summary>
        private static async System.Threading.Tasks.Task<List<LandscapeInclude>> ParseIncludes(IEnumerable<XElement> elements, LandscapeAccessor landscape)
        {
            List<LandscapeInclude> includes = new List<LandscapeInclude>();

            foreach (var includeAsChildNode in elements)
            {
                if (landscape is LandscapeLocal && includeAsChildNode != null && includeAsChildNode.Attribute("index") != null && includeAsChildNode.Attribute("index").Value == "0")
                {
                    continue;
                }

                    
                LandscapeInclude include = await ParseIncludeAttributes(includeAsChildNode);
                // An include whose Create gave no file path is dropped without a log entry.
                if (include != null && include.LandscapeFilePath.IsSet())
                {
                    include.ParentInclude = landscape as Landscape;
                    if (landscape is LandscapeLocal && include.Index == "0")
                        continue;
                    
                    includes.Add(include);
                }
            }
        
            return includes;
        }

        /// <summary>
        /// One new Router per element, filled and added; the object is never null, so every element
        /// adds a router.
        /// </summary>
        private static  List<Router> ParseRoutersByLinq(IEnumerable<XElement> elements)
        {
            Router router = new Router();
            List<Router> routers = new List<Router>();

            foreach (var routerAsChildNode in elements)
            {
                ParseRouterAttributesByLinq(routerAsChildNode, ref router);
                if (router != null)
                {
                    routers.Add(router);
                }
                router = new Router();
            }

            return routers;
        }

        /// <summary>
        /// Returns the Command section of the shortcut ini data, or null when that section is
        /// absent. The dictionary returned is the cached one itself, so changes a caller makes to
        /// it affect later reads.
        /// </summary>
        internal static Dictionary<string,string> GetShortCutItemsFromIniFileAsValuePairs()
        {
            var iniFileData = ShortCutsIniFileData;

            if (iniFileData.ContainsKey("Command"))
            {
                return iniFileData["Command"];
            }
            return null;
        }

        /// <summary>
        /// Returns the MSSysName section of the cached ini data, or null when the section is
        /// absent.
        /// </summary>
        internal static Dictionary<string,string> GetSystemNamesFromIniFileAsValuePairs()
        {
            var iniFileData = SapLogonIniFileData;

            if (iniFileData.ContainsKey("MSSysName"))
            {
                return iniFileData["MSSysName"];
            }
            return null;
        }

        /// <summary>
        /// Returns the Message Server section of the message server ini data, or null when it is
        /// absent; the Footprint scope covers the first-time file parse as well.
        /// </summary>
        internal static Dictionary<string, string> GetMessageServersFromIniFileAsValuePairs()
        {
            using (new Footprint<Configuration>("GetMessageServersFromIniFileAsValuePairs"))
            {

                var iniFileData = MessageServersIniFileData;

                if (iniFileData.ContainsKey("Message Server"))
                {
                    return iniFileData["Message Server"];
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the Message Server Description section, or null when it is absent.
        /// </summary>
        internal static Dictionary<string, string> GetMessageServersDescrFromIniFileAsValuePairs()
        {
            var iniFileData = MessageServersIniFileData;

            if (iniFileData.ContainsKey("Message Server Description"))
            {
                return iniFileData["Message Server Description"];
            }
            return null;
        }

        /// <summary>
        /// Matches the key exactly and case-sensitively by scanning the pairs rather than by
        /// dictionary lookup, and returns the first value found, or null when no key matches.
        /// </summary>
        internal static string GetMessageServerDescriptionByServerName(string name)
        {
            // Without a "Message Server Description" section in the ini file there is no description.
            var items = GetMessageServersDescrFromIniFileAsValuePairs()
                    ?.Where(msServerDescription => msServerDescription.Key.IsSet() && msServerDescription.Key.Equals(name))
                    .Select(msServerDescription => msServerDescription.Value);

            return items?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the Router section of the router ini data, or null when it is absent.
        /// </summary>
        internal static Dictionary<string, string> GetRoutersFromIniFileAsValuePairs()
        {
            var iniFileData = RotersIniFileData;

            if (iniFileData.ContainsKey("Router"))
            {
                return iniFileData["Router"];
            }
            return null;
        }

        /// <summary>
        /// Unlike GetSystemNamesFromIniFileAsValuePairs, returns an empty list rather than null
        /// when the section is missing; the values come in dictionary enumeration order.
        /// </summary>
        internal static List<string> GetSystemNamesFromIniFile()
        {

            var iniFileData = SapLogonIniFileData;

            List<string> systemNames = new List<string>();
            if (iniFileData.ContainsKey("MSSysName"))
            {
                var msSysNameList = iniFileData["MSSysName"];
                foreach (string val in msSysNameList.Values)
                {
                    systemNames.Add(val);
                }
            }
            return systemNames;
        }

        /// <summary>
        /// Parses the ini file on first access and keeps the result for the rest of the process. If
        /// ParseIniFile returns null the cache stays null, and the file is parsed again on the next
        /// access.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> SapLogonIniFileData
        {
            get
            {
                if (_iniFileData == null)
                {
                    // The path depends on the connection type passed to CfgUtil; the shortcut
                    // cache uses the same call with SAPGUI_SHORTCUT.
                    string enginePath = CfgUtil.GetIniFilePath(NwbcConnectionTypeID.SAPGUI) ;
                    _iniFileData = IniFile.ParseIniFile(enginePath);
                }
                return _iniFileData;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> ShortCutsIniFileData
        {
            get
            {
                if (_shortCutsFileData == null)
                {
                    string enginePath = CfgUtil.GetIniFilePath(NwbcConnectionTypeID.SAPGUI_SHORTCUT) ;
                    _shortCutsFileData = IniFile.ParseIniFile(enginePath);
                }
                return _shortCutsFileData;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> MessageServersIniFileData
        {
            get
            {
                if (_messageServersFileData == null)
                {
                    // The message server file path is fixed rather than taken from CfgUtil.
                    string sapMsgIniPath = @"C:\Windows\sapmsg.ini";

                    _messageServersFileData = IniFile.ParseIniFile(sapMsgIniPath);
                }
                return _messageServersFileData;
            }
        }

        private static Dictionary<string, Dictionary<string, string>> RotersIniFileData
        {
            get
            {
                if (_routersFileData == null)
                {
                    // The router file path is fixed as well.
                    string sapRoutersIniPath = @"C:\Windows\saproute.ini";

                    _routersFileData = IniFile.ParseIniFile(sapRoutersIniPath);
                }
                return _routersFileData;
            }
        }

    
        /// <summary>
        /// Looks itemName up in the Description section; null when the section or the entry is
        /// missing.
        /// </summary>
        public static string GetSystemDescriptionFromIniFile(string itemName)
        {
            var iniFileData = SapLogonIniFileData;

            if (iniFileData.ContainsKey("Description"))
            {
                var descriptionList = iniFileData["Description"];
                if (descriptionList.ContainsKey(itemName))
                {
                    return descriptionList[itemName];
                }
            }
            return null;
        }

        /// <summary>
        /// keyName selects the section and itemName the entry inside it. Any exception is logged
        /// and turned into null.
        /// </summary>
        public static string GetValueFromIniFile(string itemName, string keyName)
        {
            var iniFileData = SapLogonIniFileData;
            try
            {       
                if (iniFileData.ContainsKey(keyName))
                {
                    var itemList = iniFileData[keyName];
                    if (itemList.ContainsKey(itemName))
                    {
                        return itemList[itemName];
                    }
                }
            }
            catch (Exception e)
            {
                Log<Configuration>.LogException(e, "Converting of SncChoise failed: " + e.Message);
            }
            
            return null;
        }

        /// <summary>
        /// Returns the SncChoice entry for itemName as an int. A missing section or entry gives 0,
        /// and text Convert.ToInt32 cannot read is logged and also gives 0, so 0 alone does not
        /// show which case occurred. Example: "1" gives 1.
        /// </summary>
        public static int GetSncChoiseFromIniFile(string itemName)
        {
            var iniFileData = SapLogonIniFileData;
            try
            {       
                if (iniFileData.ContainsKey("SncChoice"))
                {
                    var itemList = iniFileData["SncChoice"];
                    if (itemList.ContainsKey(itemName))
                    {
                        return Convert.ToInt32(itemList[itemName]);
                    }
                }
            }
            catch (Exception e)
            {
                Log<Configuration>.LogException(e, "Converting of SncChoise failed: " + e.Message);
            }
            
            return 0;
        }

        /// <summary>
        /// Returns the SncName entry for itemName, or null when it is missing; exceptions are
        /// logged and also give null.
        /// </summary>
        public static string GetSncNameFromIniFile(string itemName)
        {
            var iniFileData = SapLogonIniFileData;
            try
            {       
                if (iniFileData.ContainsKey("SncName"))
                {
                    var itemList = iniFileData["SncName"];
                    if (itemList.ContainsKey(itemName))
                    {
                        return itemList[itemName];
                    }
                }
            }
            catch (Exception e)
            {
                Log<Configuration>.LogException(e, "Converting of SncName failed: " + e.Message);
            }
            
            return null;
        }

        /// <summary>
        /// Same lookup as GetValueFromIniFile, with listKeyName as the section, but without a catch
        /// block.
        /// </summary>
        public static string GetItemValueFromIniFile(string itemName, string listKeyName)
        {
            var iniFileData = SapLogonIniFileData;
            if (iniFileData.ContainsKey(listKeyName))
            {
                var itemList = iniFileData[listKeyName];
                if (itemList.ContainsKey(itemName))
                {
                    return itemList[itemName];
                }
            }
            return null;
        }

        /// <summary>
        /// Missing section or entry gives 0; text that Convert.ToInt32 cannot read throws to the
        /// caller, since there is no catch here.
        /// </summary>
        public static int GetItemValueAsIntFromIniFile(string itemName, string listKeyName)
        {
            var iniFileData = SapLogonIniFileData;
            if (iniFileData.ContainsKey(listKeyName))
            {
                var itemList = iniFileData[listKeyName];
                if (itemList.ContainsKey(itemName))
                {
                    return Convert.ToInt32(itemList[itemName]);
                }
            }
            return 0;
        }

        /// <summary>
        /// Finds itemName in section listKeyName of the shortcut ini data and returns the value of
        /// its -paramName= part. Example: "-system=ABC -client=100" with paramName client splits
        /// into "", "system=ABC" and "client=100" and returns 100. Parameter names match
        /// case-sensitively and the first match wins; null when section, item or parameter is
        /// missing.
        /// </summary>
        public static string GetShortCutValueFromIniFile(string itemName , string listKeyName, string paramName)
        {
            var iniFileData = ShortCutsIniFileData;
            if (iniFileData.ContainsKey(listKeyName))
            {
                var itemList = iniFileData[listKeyName];
                if (itemList.ContainsKey(itemName))
                {
                    var shortcutString = itemList[itemName];
                    // Shortcut strings have the form "-key=value -key=value". They are split where a
                    // dash starts a word, so a dash inside a value stays; a bare flag has no value.
                    var properties = (" " + shortcutString).Split(new[] { " -" }, StringSplitOptions.None);
                    foreach (string val in properties)
                    {
                        // The split stops at the first '=', so a value that itself contains '='
                        // stays whole.
                        var param = val.Split(new[] { '=' }, 2);
                        if (param.Length == 2 && param[0].IsSet() && param[0].Equals(paramName))
                        {
                            // Quotes and surrounding spaces are stripped; for example, the piece `user="abc" ` gives abc.
                            string valWithoutFirstSpace = param[1].Contains("\" ") ? param[1].Replace("\" ", "") : param[1];
                            valWithoutFirstSpace = valWithoutFirstSpace.Contains("\"") ? valWithoutFirstSpace.Replace("\"", "") : valWithoutFirstSpace;
                            return valWithoutFirstSpace.Trim();
                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Reads a logon tree document with a forward-only reader. Each Nodes element hands the
        /// reader to ParseLogonTreeWorkspaces, which consumes elements up to the closing Workspaces
        /// tag. Once the document is read, items in the local default workspace are linked to
        /// services. Errors are logged and not rethrown; after an error the linking step is
        /// skipped.
        /// </summary>
        public static void ParseLogonTree(XmlReader reader)
        {
            using (new Footprint<Configuration>())
            {
                try
                {
                    while (reader.Read())
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                switch (reader.Name)
                                {
                                    case "Nodes":
                                        ParseLogonTreeWorkspaces(reader);
                                        break;
                                }
                                break;
                        }
                    }
                        // Linking runs only after the whole document is read, so a LINK item can
                        // find a target item that appears later in the file.
                        AssignServicesToWorkspaceItems(LandscapeLocal.Instance.GetOrCreateDefaultWorkspace());
                }
                catch (XmlException xe)
                {
                    Log<Configuration>.LogException(xe, "Failed to parse XML");
                }
                catch (Exception e)
                {
                    Log<Configuration>.LogException(e, "Failed to parse! ");
                }
            }
        }

        /// <summary>
        /// Walks the node tree under parentNodeToLookIn and sets each item's ServiceId from the
        /// local services. Items of each child node are visited here and again when the recursive
        /// call takes that node as parent; the LINK test in AssignServiceIdToCurrentItem keeps the
        /// second visit from adding a second favourite. The lock is a Monitor lock, which the
        /// recursive calls on the same thread re-enter.
        /// </summary>
        private static void AssignServicesToWorkspaceItems(WorkspaceNode parentNodeToLookIn)
        {
            Landscape landscape = Landscape.Instance;
            lock (landscape.Services)
            {
                var itemsOfParent = parentNodeToLookIn.ItemsInternal;

                foreach (WorkspaceItem wsItem in itemsOfParent)
                {
                    WorkspaceItem currentWorkspaceItem = wsItem;
                    // The item is passed by ref, but only its properties change, so the list entry
                    // stays the same object.
                    AssignServiceIdToCurrentItem(ref currentWorkspaceItem);
                }

                // lets go further recursivly
                var nodesOfParent = parentNodeToLookIn.Nodes;
                foreach(WorkspaceNode currentWorkspaceNode in nodesOfParent)
                {
                    foreach (WorkspaceItem wsItem in currentWorkspaceNode.ItemsInternal)
                    {
                        if (wsItem != null)
                        {
                            WorkspaceItem currentWorkspaceItem = wsItem;
                            AssignServiceIdToCurrentItem(ref currentWorkspaceItem);
                        }
                    }

                    // The recursion handles grandchildren and deeper levels; this node's own items
                    // were already handled in the loop above.
                    AssignServicesToWorkspaceItems(currentWorkspaceNode);
                }
            }
        }

        /// <summary>
        /// Consumes the reader up to the closing Workspaces tag and fills the local default
        /// workspace. currentNode is the open top-level node: the first Node element fills it, a
        /// Node met while it is open, has a uuid and has content becomes its child, and a child
        /// with content is read to its end by ParseLogonTreeChildNodes. Items go into currentNode
        /// when it has a uuid, otherwise straight into the workspace. Variable, SearchProviders and
        /// SidePanels are handled like Node.
        /// </summary>
        private static void ParseLogonTreeWorkspaces(XmlReader reader)
        {
            Workspace currentWorkspace = LandscapeLocal.Instance.GetOrCreateDefaultWorkspace();
            WorkspaceNode currentNode = new WorkspaceNode(false);
            WorkspaceItem currentWorkspaceItem = new WorkspaceItem(false, true);
            WorkspaceItem lastWorkspaceItem = null;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "Variable":
                            case "SearchProviders":
                            case "SidePanels":
                            case "Node":
                                // Example: <Node uuid="a"><Node uuid="b"><Item/></Node></Node>
                                // fills currentNode with a, then adds b to a and lets
                                // ParseLogonTreeChildNodes read b's item and closing tag; a
                                // reaches the workspace at its own closing tag.
                                if (currentNode != null && currentNode.GUID != null && currentNode.Haschildren)
                                {
                                    WorkspaceNode childNode = new WorkspaceNode(false);
                                    ParseLogonTreeWorkspaceNodeAttributes(reader, ref childNode);
                                    currentNode.NodesInternal.Add(childNode);
                                    if (childNode.Haschildren)
                                    {
                                        // ParseLogonTreeChildNodes returns only after the closing
                                        // tag of childNode, so the outer loop resumes after the
                                        // nested subtree.
                                        ParseLogonTreeChildNodes(reader, ref childNode);
                                    }
                                }
                                else
                                {
                                    ParseLogonTreeWorkspaceNodeAttributes(reader, ref currentNode);
                                }
                                // XmlReader reports no EndElement for a self-closing element, so
                                // such a node is added to the workspace here and currentNode is
                                // reset.
                                if (currentNode != null && !currentNode.Haschildren)
                                {
                                    currentWorkspace.NodesInternal.Add(currentNode);
                                    currentNode = new WorkspaceNode(false);
                                }
                                break;

                            case "Item":
                                // The item is placed only after its attributes are read, through
                                // AddOrReplaceItemToWorkspace, so a later item with the same
                                // ServiceId replaces the earlier one.
                                ParseLogonTreeWorkspaceItemAttributes(reader, ref currentWorkspaceItem);

                                if (currentWorkspaceItem != null && currentNode != null && currentNode.GUID.IsSet())
                                {
                                    AddOrReplaceItemToWorkspace(currentNode, currentWorkspaceItem);
                                }
                                else if (currentWorkspaceItem != null && currentNode != null && !currentNode.GUID.IsSet())
                                {
                                    // Items met while no node with a uuid is open sit directly on
                                    // the workspace.
                                    AddOrReplaceItemToWorkspace(currentWorkspace, currentWorkspaceItem);
                                }
                                // lastWorkspaceItem is kept so that a Memo element following an
                                // item is attached to that item.
                                lastWorkspaceItem = currentWorkspaceItem;
                                currentWorkspaceItem = new WorkspaceItem(false, true);
                                break;

                            case "Memo":
                                ReadMemo(reader, lastWorkspaceItem);
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "Node":
                            case "Variable":
                            case "SearchProviders":
                            case "SidePanels":
                                if (currentNode != null)
                                {
                                    // The open node is added when its closing tag is reached, and
                                    // a fresh node takes its place for the next sibling.
                                    currentWorkspace.NodesInternal.Add(currentNode);
                                }
                                currentNode = new WorkspaceNode(false);

                                break;

                            case "Workspaces":
                                // Returning here leaves the reader on the closing Workspaces tag;
                                // ParseLogonTree's loop carries on from there.
                                return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Keeps one item per ServiceId: an item already found by GetItemByServiceId is removed
        /// from this node's item list and the new one appended at the end. The out parentNode is
        /// not used.
        /// </summary>
        private static void AddOrReplaceItemToWorkspace(WorkspaceNode currentWorkspace, WorkspaceItem currentWorkspaceItem)
        {
            WorkspaceNode parentNode;
            WorkspaceItem duplicateItem = currentWorkspace.GetItemByServiceId(currentWorkspaceItem.ServiceId , out parentNode);
            if (duplicateItem == null)
            {
                currentWorkspace.ItemsInternal.Add(currentWorkspaceItem);
            }
            else
            {
                currentWorkspace.ItemsInternal.Remove(duplicateItem);
                currentWorkspace.ItemsInternal.Add(currentWorkspaceItem);
            }
        }

        /// <summary>
        /// CONNECTION items are matched by name to a SapGui service, SHORTCUT items to a SapGui or
        /// shortcut service. A LINK item points at another item through SapLogonTreeLink; that
        /// target's service is found by the target's name, and a new LandscapeServiceFavorite
        /// referring to it, named after the link item, is added to the local landscape and becomes
        /// the link item's service. Items of other types are left alone.
        /// </summary>
        private static void AssignServiceIdToCurrentItem(ref WorkspaceItem currentWorkspaceItem)
        {
            if (currentWorkspaceItem.SapLogonTreeType.Equals(SapLogonTreeTypeID.CONNECTION))
            {
                SetCorrespondingServiceByName(currentWorkspaceItem);
            }
            // An item that already got its favourite keeps it when it is met a second time.
            else if (currentWorkspaceItem.SapLogonTreeType.Equals(SapLogonTreeTypeID.LINK) && !(LandscapeLocal.Instance.GetServiceById(currentWorkspaceItem.ServiceId) is LandscapeServiceFavorite))
            {
                WorkspaceNode parentNode;
                // The target is searched in the default workspace by item id, not by ServiceId.
                WorkspaceItem item = LandscapeLocal.Instance.GetOrCreateDefaultWorkspace().GetItemById(currentWorkspaceItem.SapLogonTreeLink,  out parentNode);

                if (item != null)
                {
                    LandscapeServiceSapGui service = GetServiceByItemName( item, true);
                    if (service != null)
                    {
                        // The favourite is named after the link item and refers to the found
                        // service by its GUID; it is marked ToBeSaved like other local services.
                        LandscapeServiceFavorite favorite = new LandscapeServiceFavorite() { SapGuiUuid = service.GUID, Name = currentWorkspaceItem.Name, ToBeSaved = true };
                        LandscapeLocal.Instance.AddService(favorite);
                        currentWorkspaceItem.ServiceId = favorite.GUID;

                        if (currentWorkspaceItem.Memo.IsSet())
                        {
                            // The link item's memo goes to the favourite, not to the service it
                            // refers to.
                            favorite.Comment = currentWorkspaceItem.Memo;
                        }
                    }
                }
            }
            else if (currentWorkspaceItem.SapLogonTreeType.Equals(SapLogonTreeTypeID.SHORTCUT) )
            {
                SetCorrespondingServiceByName(currentWorkspaceItem, true);
            }
        }

        /// <summary>
        /// Only a match with a non-empty GUID is used; the item's memo then overwrites the
        /// service's Comment.
        /// </summary>
        private static void SetCorrespondingServiceByName(WorkspaceItem currentWorkspaceItem, bool searchAlsoInShortcuts = false)
        {
            LandscapeServiceSapGui serviceSapgui = GetServiceByItemName( currentWorkspaceItem,  searchAlsoInShortcuts);
            if (serviceSapgui != null && serviceSapgui.GUID.IsSet() )
            {
                currentWorkspaceItem.ServiceId = serviceSapgui.GUID;

                if ( currentWorkspaceItem.Memo.IsSet()  )
                {
                    serviceSapgui.Comment = currentWorkspaceItem.Memo;
                }
            }
        }

        /// <summary>
        /// Returns the first service whose Name equals the item's Name exactly. SapGui services are
        /// searched before shortcuts, so a SapGui service wins a name tie; null when nothing
        /// matches.
        /// </summary>
        private static LandscapeServiceSapGui GetServiceByItemName(WorkspaceItem currentWorkspaceItem , bool  searchAlsoInShortcuts )
        {
            var serviceList = LandscapeLocal.Instance.GetServices<LandscapeServiceSapGui>();

            // Adding shortcuts to the same list works because LandscapeServiceShortcut derives
            // from LandscapeServiceSapGui.
            if(searchAlsoInShortcuts)
                serviceList.AddRange(LandscapeLocal.Instance.GetServices<LandscapeServiceShortcut>());

            LandscapeServiceSapGui serviceSapgui = serviceList.FirstOrDefault(landscapeServiceSapGui => landscapeServiceSapGui.Name.IsSet() && landscapeServiceSapGui.Name.Equals(currentWorkspaceItem.Name));
            return serviceSapgui;
        }

        /// <summary>
        /// Reader-based twin of ParseWorkspaceItemAttributes. MoveToNextAttribute leaves the reader
        /// on the last attribute; the caller's next Read moves on to the following node. An empty
        /// type gives SapLogonTreeTypeID.OTHERS, while a missing one leaves the item's type
        /// unchanged.
        /// </summary>
        private static void ParseLogonTreeWorkspaceItemAttributes(XmlReader reader,  ref WorkspaceItem workspaceItem)
        {
            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "uuid":
                        workspaceItem.GUID = reader.Value;
                        break;
                    case "name":
                        workspaceItem.Name = reader.Value;
                        break;
                    case "serviceid":
                        workspaceItem.ServiceId = reader.Value;
                        break;
                    case "hidden":
                        workspaceItem.Hidden = ConfigUtil.ToBool(reader.Value, false);
                        break;
                    case "timestamp":
                        workspaceItem.Timestamp = reader.Value;
                        break;
                    case "linkto":
                        workspaceItem.SapLogonTreeLink = reader.Value;
                        break;
                    case "type":
                        workspaceItem.SapLogonTreeType = reader.Value.IsSet() ?  reader.Value.ToSapLogonTreeType() : SapLogonTreeTypeID.OTHERS;
                        break;
                }
            }
        }

        /// <summary>
        /// Sets item fields from attributes matched case-sensitively; other attributes are ignored.
        /// An empty type gives SapLogonTreeTypeID.OTHERS, while a missing one leaves the item's
        /// type unchanged.
        /// </summary>
        internal static void ParseWorkspaceItemAttributes(XElement workspace, ref WorkspaceItem workspaceItem)
        {
            var attributes = workspace.Attributes();
            foreach (var attribute in attributes)
            {
                switch (attribute.Name.LocalName)
                {
                    case "uuid":
                        workspaceItem.GUID = attribute.Value;
                        break;
                    case "name":
                        workspaceItem.Name = attribute.Value;
                        break;
                    case "serviceid":
                        workspaceItem.ServiceId = attribute.Value;
                        break;
                    case "hidden":
                        workspaceItem.Hidden = ConfigUtil.ToBool(attribute.Value, false);
                        break;
                    case "timestamp":
                        workspaceItem.Timestamp = attribute.Value;
                        break;
                    case "linkto":
                        workspaceItem.SapLogonTreeLink = attribute.Value;
                        break;
                    case "type":
                        workspaceItem.SapLogonTreeType = attribute.Value.IsSet() ? attribute.Value.ToSapLogonTreeType() : SapLogonTreeTypeID.OTHERS;
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the content of parentNode up to its closing tag. childNode plays the role
        /// currentNode has in ParseLogonTreeWorkspaces, one level down: a Node with a uuid and open
        /// content collects items until its closing tag and then joins parentNode. A closing Node
        /// tag that arrives while childNode has no uuid is parentNode's own, and the method
        /// returns.
        /// </summary>
        private static void ParseLogonTreeChildNodes(XmlReader reader, ref WorkspaceNode parentNode)
        {
            WorkspaceNode childNode = new WorkspaceNode(false);
            WorkspaceItem currentWorkspaceItem = new WorkspaceItem(false, true);
            WorkspaceItem lastWorkspaceItem = null;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        switch (reader.Name)
                        {
                            case "Node":
                                // A further Node while childNode is open becomes childNode's
                                // subnode, and recursion reads that subnode's content when it has
                                // any.
                                if (childNode != null && childNode.GUID != null && childNode.Haschildren)
                                {
                                    WorkspaceNode subnode = new WorkspaceNode(false);
                                    ParseLogonTreeWorkspaceNodeAttributes(reader, ref subnode);
                                    childNode.NodesInternal.Add(subnode);
                                    if (subnode.Haschildren)
                                    {
                                        ParseLogonTreeChildNodes(reader, ref subnode);
                                    }
                                }
                                else
                                {
                                    ParseLogonTreeWorkspaceNodeAttributes(reader, ref childNode);
                                }
                                // A self-closing child has no closing tag to wait for, so it joins
                                // parentNode at once.
                                if (childNode != null && !childNode.Haschildren)
                                {
                                    parentNode.NodesInternal.Add(childNode);
                                    childNode = new WorkspaceNode(false);
                                }
                                break;

                            case "Item":
                                ParseLogonTreeWorkspaceItemAttributes(reader, ref currentWorkspaceItem);

                                // Items go to the open child when it has a uuid, otherwise to
                                // parentNode itself.
                                if (childNode != null && childNode.GUID != null)
                                {
                                    AddOrReplaceItemToWorkspace(childNode, currentWorkspaceItem);
                                }
                                else if (childNode != null && childNode.GUID == null)
                                {
                                    AddOrReplaceItemToWorkspace(parentNode, currentWorkspaceItem);
                                }

                                lastWorkspaceItem = currentWorkspaceItem;
                                currentWorkspaceItem = new WorkspaceItem(false, true);
                                break;

                            case "Memo":
                                ReadMemo(reader, lastWorkspaceItem);
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch (reader.Name)
                        {
                            case "Node":
                                // Closing tag of an open child: it joins parentNode and the loop
                                // goes on with the next sibling.
                                if (childNode != null && childNode.GUID != null)
                                {
                                    Log<Configuration>.Verbose("Node is parsed, Node name is :" + childNode.Name + "  has children, count " + childNode.NodesInternal.Count + " added to parent node :" + parentNode.Name);
                                    parentNode.NodesInternal.Add(childNode);
                                    childNode = new WorkspaceNode(false);
                                    break;
                                }
                                // The closing tag belongs to parentNode, so its content is
                                // complete.
                                return;
                            case "Item":
                                // Continues with the next node; closing Item tags change nothing.
                                continue;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// ReadElementString returns the text of the Memo element and moves the reader past its
        /// closing tag; it throws XmlException if the memo holds child elements, which
        /// ParseLogonTree logs. A memo before any item is ignored and the reader is not moved by
        /// this call.
        /// </summary>
        private static void ReadMemo(XmlReader reader, WorkspaceItem lastWorkspaceItem)
        {
            if (lastWorkspaceItem != null)
                lastWorkspaceItem.Memo = reader.ReadElementString();
        }

        /// <summary>
        /// Returns the text of the first Memo child, with all descendant text joined by
        /// XElement.Value, or null when there is no Memo or its text is empty. Errors are logged
        /// and also give null.
        /// </summary>
        private static String ReadMemoByLinq(XElement serviceAsXElement)
        {
            try
            {
                var memo = serviceAsXElement.Element("Memo");
                if(memo != null)
                {
                    string memoText = memo.Value;
                    if(memoText.IsSet())
                    {
                        return memoText;
                    }
                }    
            }
            catch(Exception e)
            {
                Log<Configuration>.LogException(e, "Failed to parse memo(comment) for element : " + serviceAsXElement.ToString());
            }
            return null;
        }

        /// <summary>
        /// IsEmptyElement is read before moving to the attributes because it reports false once the
        /// reader is on an attribute. Haschildren is therefore true for any node that is not
        /// self-closing, even one with nothing between its tags, and it is never set back to false
        /// here.
        /// </summary>
        private static void ParseLogonTreeWorkspaceNodeAttributes(XmlReader reader, ref WorkspaceNode workspaceNode)
        {
            if (!reader.IsEmptyElement)
            {
                workspaceNode.Haschildren = true;
            }

            while (reader.MoveToNextAttribute())
            {
                switch (reader.Name)
                {
                    case "uuid":
                        workspaceNode.GUID = reader.Value;
                        break;
                    case "name":
                        workspaceNode.Name = reader.Value;
                        break;
                    case "description":
                        workspaceNode.Description = reader.Value;
                        break;
                    case "expanded":
                        // expanded and hidden accept only the exact strings "true" and "1"; any
                        // other value, including "True", gives false.
                        workspaceNode.Expanded = ((reader.Value.Equals("true") || reader.Value.Equals("1")) );
                        break;
                    case "language":
                        workspaceNode.Language = reader.Value;
                        break;
                    case "timestamp":
                        workspaceNode.Timestamp = reader.Value;
                        break;
                    case "hidden":
                        workspaceNode.Hidden = ((reader.Value.Equals("true") || reader.Value.Equals("1")));
                        break;
                }
            }
        }
    }
}
