/*
 * Holds one landscape's services, service templates, workspaces and configuration parameters, and
 * moves them between an XML landscape document and the in-memory model. Subclasses supply
 * LandscapeFilePath. GetLandscapeContent uses the configuration cache to decide whether to read a
 * local file, a file URI, an HTTP URL or a cached copy, and LoadLandscapeFile then hands the
 * XDocument to LandscapeParser. InitializeBase must run first, because it creates the empty lists
 * that parsing and AddWorkspace fill. Save merges every object flagged ToBeSaved back into the
 * same XDocument and writes it to disk. Message servers, web dispatchers and routers come from
 * LandscapeGlobal.Instance, and most delete and add operations act on LandscapeLocal.Instance
 * whichever instance is called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using com.sap.nw.nwbc.util.trace;
using System.IO;
using com.sap.nw.nwbc.util.config;
using com.sap.nw.nwbc.translation.api;
using com.sap.nw.nwbc.util;
using System.Xml.Linq;
using System.Windows.Forms;
using System.Xml.XPath;
using com.sap.nw.nwbc.sapgui_com.api;
using System.Xml;
using System.Globalization;
using System.Threading;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.runtime.simulator;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.settings;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
                using Configuration = com.sap.nw.nwbc.util.trace.ambit.Ambits.Configuration;

                /// <summary>
                /// Every getter for message servers, dispatchers, routers and includes goes through
                /// LandscapeGlobal/LandscapeLocal singletons, so state behind those members is
                /// shared by all subclass instances.
                /// </summary>
                public abstract class LandscapeAccessor
                {
 /// <summary>
 /// Read once when the type initialises; ExistSapLogonTree checks whether a file exists at this
 /// path.
 /// </summary>
 protected static string SapLogonTreeFilePath = CfgUtil.SapLogonTreeFilePath;

 /// <summary>
 /// SHA-512 values of every document text already parsed, shared across all subclass instances.
 /// LoadLandscapeFile skips parsing when the same text shows up again, unless the simulator is
 /// active. ResetLandscapeAsXDocument empties the whole set, so every instance reparses afterwards.
 /// </summary>
 protected static HashSet<string> _loadedLandscapeHashes = new HashSet<string>();

 /// <summary>
 /// Per-instance key/value pairs read by GetConfigurationValue; ResetInstance clears them.
 /// </summary>
 private Dictionary<string, string> _configurationParameters = new Dictionary<string, string>();

 /// <summary>
 /// Name-keyed index built lazily by GetMessageServerByName from MessageServers the first time it
 /// is empty; ResetInstance clears it so the next lookup rebuilds it.
 /// </summary>
 private Dictionary<string, MessageServer> _messageServersDictionaryWithNameAsKey =
  new Dictionary<string, MessageServer>();

 private Dictionary<string, WebDispatcher> _webDispatchersDictionaryWithNameAsKey =
  new Dictionary<string, WebDispatcher>();

 /// <summary>
 /// Captured once at construction. InitializeBase reads the same configuration entry again rather
 /// than this field, so both see the configuration value current at their own time.
 /// </summary>
 private readonly bool
  _dontUseMigrationTool =
   ConfigManager.Instance
    .ReadValue<bool>(ConfigEntry.DontUseSapGuiMigrationTool);

 /// <summary>
 /// One buffer per instance, reused by IncludesInternal: each get clears and refills it, and every
 /// caller receives this same list object.
 /// </summary>
 private List<LandscapeInclude> cumulatedIncludes = new List<LandscapeInclude>();

 /// <summary>
 /// Number of open attempts in LoadXmlFile; also passed to CfgUtil.UpdateCache as its retry count.
 /// </summary>
 private const int NumberOfRetries = 3;
 /// <summary>
 /// Milliseconds slept between failed file-open attempts in LoadXmlFile.
 /// </summary>
 private const int DelayOnRetry = 1000;

 /// <summary>
 /// Snapshot lists built from the global dictionaries by the MessageServers and WebDispatchers
 /// getters, and rebuilt only while they hold no elements.
 /// </summary>
 protected internal IEnumerable<MessageServer> _messageServersAsList;
                                protected internal IEnumerable<WebDispatcher> _webDispatchersAsList;
                                /// <summary>
                                /// Stamped with local time by Save after a successful write to
                                /// disk; static, so it is shared by every accessor instance.
                                /// </summary>
                                internal static DateTime LastUpdateTimeOfLocalLandscapeFile;
                                protected List<Workspace> _workspaces;
                                protected List<LandscapeService> _services;
                                protected List<LandscapeService> _serviceTemplates;
                                protected XDocument _landscapeAsXDocument;
                                internal bool
                                    LandscapeAsXDocumentInMemoryIsDirty; // NWBC.NET only: Remember whether the configurationObject, which has been loaded into xml document, has been modified or not

 /// <summary>
 /// Leaves _workspaces, _services and _serviceTemplates null; InitializeBase creates them.
 /// </summary>
 protected LandscapeAccessor()
 {
 }

 /// <summary>
 /// The base path is null and the setter discards the value. Subclasses override it. With a null
 /// path, GetLandscapeContent skips the cache check and ends in its error dialog.
 /// </summary>
 public virtual string LandscapeFilePath {
                                                                                                                                get { return null; }
                                                                                                                                protected internal set { }
                                                                                                                            }

 public virtual Dictionary<string, string> ConfigurationParameters {
                                                                       get { return _configurationParameters; }
                                                                       set { _configurationParameters = value; }
                                                                   }

 /// <summary>
 /// Copies the values of the global dictionary into a list the first time CfgUtil.IsAny finds the
 /// cached list without elements. Servers added to the dictionary later are not seen until the
 /// cached list is emptied again, as ResetInstance does. The result is null when
 /// MessageServersInternal is null.
 /// </summary>
 public virtual IEnumerable<MessageServer> MessageServers {
                                                              get {
                                                                      if (!CfgUtil.IsAny(_messageServersAsList))
                                                                      {
                                                                          _messageServersAsList =
                                                                              MessageServersInternal?.Select(
                                                                                  kvp => kvp.Value).ToList();
                                                                      }
                                                                      return _messageServersAsList;
                                                                  }
                                                          }

 /// <summary>
 /// Same lazy snapshot as MessageServers, built from LandscapeGlobal's web dispatcher dictionary.
 /// </summary>
 public virtual IEnumerable<WebDispatcher> WebDispatchers {
                                                              get
                                                              {
                                                                  if (!CfgUtil.IsAny(_webDispatchersAsList))
                                                                  {
                                                                      _webDispatchersAsList =
                                                                          WebDispatchersInternal?.Select(
                                                                              kvp => kvp.Value).ToList();
                                                                  }
                                                                  return _webDispatchersAsList;
                                                              }
                                                          }

 public bool DontUseMigrationTool {
  get { return _dontUseMigrationTool; }
 }

 /// <summary>
 /// Null until InitializeBase runs. Many methods below enumerate it without a null check, so they
 /// need that call first.
 /// </summary>
 internal virtual List<Workspace> Workspaces {
  get { return _workspaces; }
 }

 internal virtual List<LandscapeService> Services {
  get { return _services; }
 }

 /// <summary>
 /// All instances read and write the one dictionary owned by LandscapeGlobal.Instance, keyed by
 /// GUID (GetMessageServerByUuid looks up by id).
 /// </summary>
 internal virtual Dictionary<string, MessageServer> MessageServersInternal {
  get { return LandscapeGlobal.Instance.MessageServersInternal; }
 }

 internal virtual Dictionary<string, WebDispatcher> WebDispatchersInternal {
  get { return LandscapeGlobal.Instance.WebDispatchersInternal; }
 }

 public virtual List<LandscapeService> ServiceTemplates {
  get { return _serviceTemplates; }
 }

 internal virtual List<Router> RoutersInternal {
  get { return LandscapeGlobal.Instance.RoutersInternal; }
 }

 /// <summary>
 /// Local includes come first, then global ones. The lock only covers the refill. Callers hold the
 /// shared buffer afterwards, so a concurrent get can clear it while they enumerate.
 /// </summary>
 internal virtual List<LandscapeInclude> IncludesInternal {
  get {
   lock (cumulatedIncludes) {
    cumulatedIncludes.Clear();
    if (LandscapeLocal.Instance.IncludesInternal != null) {
     cumulatedIncludes.AddRange(LandscapeLocal.Instance.IncludesInternal);
    }
    if (LandscapeGlobal.Instance.IncludesInternal != null) {
     cumulatedIncludes.AddRange(LandscapeGlobal.Instance.IncludesInternal);
    }
    return cumulatedIncludes;
   }
  }
 }

 /// <summary>
 /// Empty hook; subclasses override it to merge included content.
 /// </summary>
 internal virtual void AddServicesAndWorkspacesFromIncludes()
 {
 }

 /// <summary>
 /// Returns null rather than an empty list when Services is unset; UpdateLandscapeXmlDocument tests
 /// for both cases.
 /// </summary>
 protected virtual IList<LandscapeService> GetAllServicesToBeSaved()
 {
  if (Services == null)
   return null;
  return Services.FindAll(service => service.ToBeSaved);
 }

 protected virtual List<Workspace> GetAllWorkspacesToBeSaved()
 {
  if (Workspaces == null)
   return null;
  return Workspaces.FindAll(workspace => workspace.ToBeSaved);
 }

 public WorkspaceItem GetWorkspaceItemByServiceId(string serviceGuid)
 {
  WorkspaceNode outParentNode;
  return GetWorkspaceItemByServiceId(serviceGuid, out outParentNode);
 }

 /// <summary>
 /// Searches workspaces in list order and returns the first item whose service id matches, together
 /// with the parent node Workspace.GetItemByServiceId reports. On no match both results are null.
 /// </summary>
 public WorkspaceItem GetWorkspaceItemByServiceId(string serviceGuid, out WorkspaceNode parentNode)
 {
  foreach (var workspace in Workspaces)
  {
   var item = workspace.GetItemByServiceId(serviceGuid, out parentNode);
   if (item != null)
    return item;
  }
  parentNode = null;
  return null;
 }

 /// <summary>
 /// Contains no await, so the returned task is already complete. Clearing MessageServersInternal
 /// and WebDispatchersInternal empties the global dictionaries used by every accessor, not just
 /// this one. The getters are read first only to test for null, and reading them may rebuild the
 /// snapshot just before it is replaced.
 /// </summary>
 internal async Task ResetInstance()
 {
  if (MessageServers != null)
  {
   _messageServersAsList = new List<MessageServer>();
   MessageServersInternal?.Clear();
   _messageServersDictionaryWithNameAsKey?.Clear();
  }

  if (WebDispatchers != null)
  {
   _webDispatchersAsList = new List<WebDispatcher>();
   WebDispatchersInternal?.Clear();
   _webDispatchersDictionaryWithNameAsKey?.Clear();
  }

  if (ConfigurationParameters != null)
  {
   // In the base class ConfigurationParameters returns _configurationParameters, so both calls
   // clear the same dictionary unless a subclass overrides the property.
   ConfigurationParameters.Clear();
   _configurationParameters.Clear();
  }
 }

 /// <summary>
 /// Keys looked up in ConfigurationParameters; GetSystemStatusUrl reads the SystemStatus entry.
 /// </summary>
 internal const string SingleSystemStatus = "SingleSystemStatusURL";
 internal const string SystemStatus = "SystemStatusURL";

 public string GetSystemStatusUrl()
 {
  return GetConfigurationValue(SystemStatus);
 }

 /// <summary>
 /// Returns null when the key is absent or no parameters are set. A null key makes
 /// Dictionary.TryGetValue throw ArgumentNullException.
 /// </summary>
 public string GetConfigurationValue(string configuratioKey)
 {
  string value = null;
  if (ConfigurationParameters != null)
  {
   ConfigurationParameters.TryGetValue(configuratioKey, out value);
  }
  return value;
 }

 /// <summary>
 /// Matches the item's own GUID, unlike GetWorkspaceItemByServiceId, which matches the service it
 /// points to.
 /// </summary>
 public WorkspaceItem GetWorkspaceItemById(string itemGuid) {
    WorkspaceNode parentNode;
    foreach (var workspace in Workspaces) {
        var item = workspace.GetItemById(itemGuid, out parentNode);
        if (item != null)
            return item;
    }

    return null;
 }

 /// <summary>
 /// Side effect: an empty workspace list gets a "Local" workspace through the virtual AddWorkspace.
 /// The result is a new list filtered to workspaces whose Hidden is false, so callers may modify it
 /// without touching Workspaces.
 /// </summary>
 public IEnumerable<Workspace> GetWorkspaces() {
  if (Workspaces.Count == 0) {
   AddWorkspace("Local");
  }
  return Workspaces.Where((delegate (Workspace workspace) {
   return workspace.Hidden == false;
  })).ToList<Workspace>();
 }

 /// <summary>
 /// Always works on LandscapeLocal.Instance. When any workspace item refers to the service, every
 /// such item is deleted, and the last deletion lets DeleteService drop the service too. Otherwise
 /// the service is deleted directly.
 /// </summary>
 public virtual void DeleteWorkspaceItemByServiceId(string serviceGuid) {
  WorkspaceItem item = LandscapeLocal.Instance.GetWorkspaceItemByServiceId(serviceGuid);
  if (item != null) {
   DeleteAllWorkspaceItemsByGUID(serviceGuid);
  }
  else {
    LandscapeService service = LandscapeLocal.Instance.GetServiceById(serviceGuid);

    if (service != null) {
      DeleteService(service);
    }
  }

 }

 /// <summary>
 /// Looks the item up again after each deletion until no item refers to the service. Each pass
 /// removes one item through DeleteWorkspaceItem by the item's GUID.
 /// </summary>
 private void DeleteAllWorkspaceItemsByGUID(string serviceGuid) {
  while (LandscapeLocal.Instance.GetWorkspaceItemByServiceId(serviceGuid) != null) {
   WorkspaceItem item = LandscapeLocal.Instance.GetWorkspaceItemByServiceId(serviceGuid);

   DeleteWorkspaceItem(item.GUID);
  }
 }

 /// <summary>
 /// Removes the item's XML element first, then the model entry, then offers the service to
 /// DeleteService. DeleteService returns early while this instance's workspaces still reference it.
 /// The service is resolved through Landscape.Instance, and the method stops after the first match.
 /// </summary>
 public virtual void DeleteWorkspaceItem(string itemGuid) {
  WorkspaceNode parentNode;
  foreach (var workspace in LandscapeLocal.Instance.Workspaces)
  {
    var item = workspace.GetItemById(itemGuid, out parentNode);
    if (item != null)
    {
      CfgUtil.DeleteWorkspaceItemFromXDocument(item);
      parentNode.ItemsInternal.Remove(item);
      DeleteService(Landscape.Instance.GetServiceById(item.ServiceId));
      return;
    }
  }
 }
 
 /// <summary>
 /// Same three steps as the GUID overload, for callers that already know the parent; parentNode
 /// must not be null.
 /// </summary>
 public virtual void DeleteWorkspaceItem(WorkspaceItem item, WorkspaceNode parentNode)
 {    
  CfgUtil.DeleteWorkspaceItemFromXDocument(item);
  parentNode.ItemsInternal.Remove(item);
  DeleteService(Landscape.Instance.GetServiceById(item.ServiceId));
 }

 /// <summary>
 /// Only NWBC and SapGui services, including subclasses, are checked. The message server id is
 /// compared case-sensitively and the first match wins. Services must be non-null.
 /// </summary>
 public LandscapeService GetServiceByMessageServerId(string uuid) {
  var services = Services;
  foreach (var service in services) {
   if ((IsItNwbcOrSapGuiService(service) == false)) continue;
   if (service is LandscapeServiceNwbc &&
       (service as LandscapeServiceNwbc).MsgServerID != null &&
       (service as LandscapeServiceNwbc).MsgServerID.Equals(uuid))
    return service;

   if (service is LandscapeServiceSapGui &&
       (service as LandscapeServiceSapGui).MsgServerID != null &&
       (service as LandscapeServiceSapGui).MsgServerID.Equals(uuid))
    return service;
  }
  return null;
 }

 /// <summary>
 /// Any type other than NWBC, SEARCH and SIDEPANEL is always writable. For those three, a page
 /// marked either final or read-only makes the services read-only.
 /// </summary>
 public bool AreServicesReadOnly(LandscapeServiceType type) {
  switch (type) {
   case LandscapeServiceType.NWBC:
    return (NwbcConfiguration.IsRuntimeConnectionPageFinal || NwbcConfiguration.IsRuntimeConnectionPageReadOnly);
   case LandscapeServiceType.SEARCH:
    return (NwbcConfiguration.IsSearchProviderConnectionPageFinal ||
            NwbcConfiguration.IsSearchProviderConnectionPageReadOnly);
   case LandscapeServiceType.SIDEPANEL:
    return (NwbcConfiguration.IsSidePanelConnectionPageFinal ||
            NwbcConfiguration.IsSidePanelConnectionPageReadOnly);
   default:
    return false;
  }
 }

 /// <summary>
 /// Case-insensitive through ToLowerInvariant, so "local" finds "Local". A null name, or a
 /// workspace with a null Name, throws NullReferenceException.
 /// </summary>
 public Workspace GetWorkspaceByName(string name) {
  Workspace workspace = Workspaces
    .FirstOrDefault((delegate(Workspace ws) { return (ws.Name.ToLowerInvariant().Equals(name.ToLowerInvariant())); }));

  return workspace;

 }

 /// <summary>
 /// Same case-insensitive match as GetWorkspaceByName. A miss creates the workspace through the
 /// virtual AddWorkspace, so asking for "LOCAL" when "Local" exists returns the existing one.
 /// </summary>
 public Workspace GetOrCreateWorkspaceByName(string name, bool hidden = false) {
  var workspace = Workspaces
    .FirstOrDefault((delegate(Workspace ws) { return (ws.Name.ToLowerInvariant().Equals(name.ToLowerInvariant())); }));

  if (workspace == null) {
   workspace = AddWorkspace(name);
  }

  return workspace;
 }

 public Workspace GetOrCreateDefaultWorkspace()
 {
     
   return GetOrCreateWorkspaceByName("Local",false);
 }

 /// <summary>
 /// Does not check for an existing name, so repeated calls create duplicate workspaces. Workspaces
 /// must have been created by InitializeBase.
 /// </summary>
 public virtual Workspace AddWorkspace(string name)
 {
  Workspace workspace = new Workspace(name);
  Workspaces.Add(workspace);
  return workspace;
 }

 /// <summary>
 /// Checks each workspace's GUID, then its top-level nodes, then descends into nodes that have
 /// children through GetChildNodeByID. GUIDs are compared with ordinal string equality.
 /// </summary>
 public WorkspaceNode GetWorkspaceNodeById(string uuid) {
  foreach (var workspace in Workspaces) {
   if (workspace.GUID == uuid) {
    return workspace;
   }
   foreach (var node in workspace.NodesInternal) {
    if (node.GUID == uuid) {
     return node;
    }
    if (node.Haschildren || node.NodesInternal.IsAny()) {
     var result = node.GetChildNodeByID(uuid);
     if (result != null) return result;
    }
   }
  }

  return Workspaces.SelectMany(workspace => workspace.NodesInternal)
    .FirstOrDefault((node => node.GUID == uuid));
 }

 /// <summary>
 /// Returns null for an unset name or when nothing matches. Names are compared case-insensitively
 /// and the first hit wins. The lock is on the Services list itself and only excludes other code
 /// that locks the same object.
 /// </summary>
 public ILandscapeItem GetServiceByName(string searchedName) {
  if (Services == null) {
   return null;
  }
  lock (Services) {
   if (!searchedName.IsSet()) {
    return null;
   }

   foreach (var landscapeService in Services) {
    if (landscapeService != null && landscapeService.Name != null &&
        landscapeService.Name.ToLowerInvariant().Equals(searchedName.ToLowerInvariant())) {
     return landscapeService;
    }
   }
  }

  return null;
 }

 /// <summary>
 /// Same case-insensitive, first-hit name search as GetServiceByName, over the templates list.
 /// </summary>
 public ILandscapeItem GetServiceTemplateByName(string name) {
  if (ServiceTemplates == null) {
   return null;
  }
  lock (ServiceTemplates) {
   if (!name.IsSet()) {
    return null;
   }

   foreach (var landscapeService in ServiceTemplates) {
    if (landscapeService != null && landscapeService.Name != null &&
        landscapeService.Name.ToLowerInvariant().Equals(name.ToLowerInvariant())) {
     return landscapeService;
    }
   }
  }

  return null;
 }

 /// <summary>
 /// GUIDs are compared case-insensitively here, while GetServiceById compares them exactly. For
 /// example, "ABC" finds a template "abc" but not a service "abc".
 /// </summary>
 public ILandscapeItem GetServiceTemplateByUuid(string id) {
  if (ServiceTemplates == null) {
   return null;
  }

  lock (ServiceTemplates) {
   if (!id.IsSet()) {
    return null;
   }

   foreach (var landscapeService in ServiceTemplates) {
    if (landscapeService != null && landscapeService.GUID != null &&
        landscapeService.GUID.ToLowerInvariant().Equals(id.ToLowerInvariant())) {
     return landscapeService;
    }
   }
  }

  return null;
 }

 /// <summary>
 /// Does not lock. If another thread changes the list during enumeration, List's enumerator throws
 /// InvalidOperationException; the search sleeps 10 ms and starts over. The flag turns true once a
 /// full pass finishes, and there is no limit on retries.
 /// </summary>
 public LandscapeService GetServiceById(string uuid) {
  if (Services == null || Services.Count == 0 || !uuid.IsSet())
   return null;

  LandscapeService foundService = null;
  var listIsModifiedWhileSearch = false;
  while (!listIsModifiedWhileSearch) {
   try {
    foundService = Services
     .FirstOrDefault(service => (service != null && ((service.GUID != null) && (service.GUID.Equals(uuid)))));
    listIsModifiedWhileSearch = true;
   }
   catch (InvalidOperationException ex) {
    // if this exception occurs, then wait 10 milliseconds and retry
    Log.Debug("Service list was modified while searching for service by id. Wait 10 milliseconds and retry. ", ex);
    Thread.Sleep(10);
   }
  }

  return foundService;
 }

 /// <summary>
 /// OfType&lt;T&gt; also yields subclasses, and the exact-type check then drops them.
 /// GetServices&lt;LandscapeService&gt;() therefore returns only objects whose runtime type is
 /// exactly LandscapeService, not LandscapeServiceNwbc. Invisible objects and ones that are not
 /// ConfigurationObject are skipped as well.
 /// </summary>
 public virtual List<T> GetServices<T>() {
  var services = new List<T>();
  if (Services == null) {
   return services;
  }

  lock (Services) {

   if (Services.Any() == false) {
    return services;
   }

   var servicesOfType = Services.OfType<T>().ToList();
   foreach (var service in servicesOfType) {
    var confObject = (service as ConfigurationObject);
    if (confObject != null && !confObject.IsInvisible && (service.GetType() == typeof(T))) {
     services.Add(service);
    }
   }
   return services;
  }
 }

 /// <summary>
 /// Uses the same exact-type filter as GetServices, but selects by IsTemporary and does not check
 /// visibility.
 /// </summary>
 public List<T> GetTempServices<T>() {
  var services = new List<T>();
  if (Services == null) {
   return services;
  }

  lock (Services) {

   if (Services.Any() == false) {
    return services;
   }

   var servicesOfType = Services.OfType<T>().ToList();
   foreach (var service in servicesOfType) {
    var isTemporary = (service is LandscapeService) && (service as LandscapeService).IsTemporary;

    if (isTemporary && (service.GetType() == typeof(T))) {
     services.Add(service);
    }
   }
   return services;
  }
 }

 /// <summary>
 /// Fills the name index from MessageServers only while the index is empty. If two servers share a
 /// name, the first one seen is kept. Names match case-sensitively. Servers added after the first
 /// fill are not seen until ResetInstance clears the index.
 /// </summary>
 public MessageServer GetMessageServerByName(string systemId) {
  if (_messageServersDictionaryWithNameAsKey.Count == 0) {
   foreach (var item in MessageServers) {
    if (!_messageServersDictionaryWithNameAsKey.Keys.Contains(item.Name)) {
     _messageServersDictionaryWithNameAsKey.Add(item.Name, item);
    }
   }
  }

  if (_messageServersDictionaryWithNameAsKey.ContainsKey(systemId)) {
   return _messageServersDictionaryWithNameAsKey[systemId];
  }
  return null;
 }

 /// <summary>
 /// Resolves the name to a message server first, then collects dispatchers whose MsId equals that
 /// server's GUID exactly. Without such a server the list is empty.
 /// </summary>
 public List<WebDispatcher> GetWebDispatchersByName(string name) {
  var msg = GetMessageServerByName(name);
  var returnList = new List<WebDispatcher>();
  if (WebDispatchers.IsAny() && msg != null) {
   foreach (var item in WebDispatchers) {
    if ((item.MsId.IsSet()) && (item.MsId.Equals(msg.GUID))) {
     returnList.Add(item);
    }
   }
  }
  return returnList;
 }

 public string GetWebDispatcherDescriptionByUrl(string url) {
  var description = "";
  if (WebDispatchers.Any((p) => { return (p.Url.Contains(url)); })) {
   description = WebDispatchers.First((p) => { return (p.Url.Contains(url)); })?.Description;
  }
  return description;
 }

 /// <summary>
 /// Looks up the global GUID-keyed dictionary; a null id returns null without a lookup.
 /// </summary>
 public MessageServer GetMessageServerByUuid(string id) {
  if (id != null && MessageServersInternal.ContainsKey(id)) {
   return MessageServersInternal[id];
  }
  return null;
 }

 /// <summary>
 /// Fires the before-save events, rewrites the in-memory XDocument, then writes the file only when
 /// the path passes the secure-name check, is not a URL and is accessible. The result of
 /// UpdateLandscapeXmlDocument is not consulted. Exceptions are logged and swallowed, so callers
 /// cannot tell whether the write happened.
 /// </summary>
 public virtual void Save()
 {
  // update xml document
  using (new Footprint<Configuration>("Saving of landscape data into: " + LandscapeFilePath + ", for instance of: " + this))
  {
   try
   {
    if (NwbcConfiguration.Instance != null)
     NwbcConfiguration.Instance.FireEventsBeforeSave();
    UpdateLandscapeXmlDocument();
    // if landscape file path is secure destination, to which user has no access permissions, save it.
    // Write XDocument into file
    if (SystemUtil.IsFileNameSecure(LandscapeFilePath) &&
        !WebUtil.IsUrlDestination(LandscapeFilePath) &&
        CfgUtil.IsFileAccessible(LandscapeFilePath))
    {
     LandscapeAsXDocument.Save(LandscapeFilePath);
     LastUpdateTimeOfLocalLandscapeFile = DateTime.Now;
     Log<Configuration>.Verbose("Landscape data was successfully saved to: " + LandscapeFilePath);
    }
   }
   catch (Exception ex)
   {
    Log.LogException(ex, "Failed to persist");
   }
  }
 }

 /// <summary>
 /// Updates the document in place. It makes sure a Landscape element exists, stamps version, time
 /// and generator, then merges ToBeSaved services and workspaces into elements matched by GUID or
 /// newly appended. It never removes elements for objects that are gone. Returns false for a null
 /// document or any exception.
 /// </summary>
 private bool UpdateLandscapeXmlDocument()
 {
  using (new Footprint<Configuration>("Update Xml before save"))
  {
   try
   {
    if (LandscapeAsXDocument == null)
     return false;
    XElement xelLandscape = LandscapeAsXDocument.Element("Landscape");
    if (xelLandscape == null)
    {
     // XDocument allows a single root element, so adding this to a document whose root has another
     // name throws; the catch then returns false.
     xelLandscape = new XElement("Landscape");
     LandscapeAsXDocument.Add(xelLandscape);
    }
    xelLandscape.SetAttributeValue("version", "1");
    // The time is converted to UTC first. 'Z' is not a custom format specifier, so it is copied as
    // a literal suffix marking UTC.
    xelLandscape.SetAttributeValue("updated",
      DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ssZ"));
    xelLandscape.SetAttributeValue("generator", "NWBC 6.5");
    // update services
    IList<LandscapeService> services = GetAllServicesToBeSaved();
    if (services != null && services.IsAny())
    {
     Log<Configuration>.Verbose("Update services, there are: " + services.Count + " services to be saved");
     // _landscapeAsXDocument is the field behind LandscapeAsXDocument, so this queries the same
     // document checked above.
     XElement serviceParent = this._landscapeAsXDocument.XPathSelectElement("/Landscape/Services");
     if (serviceParent == null)
     {
      serviceParent = new XElement("Services");
      xelLandscape.Add(serviceParent);
     }
     foreach (LandscapeService service in services)
      AlignServicePropertiesWithXmlDocument(service, serviceParent);
    }
    // update workspaces
    List<Workspace> saveableWorkspaces = GetAllWorkspacesToBeSaved();
    if (saveableWorkspaces != null && saveableWorkspaces.IsAny())
    {
     Log<Configuration>.Verbose("Update workspaces, there are: " + saveableWorkspaces.Count + " workspaces to be saved");
     XElement workspaceParent = this._landscapeAsXDocument.XPathSelectElement("/Landscape/Workspaces");
     if (workspaceParent == null)
     {
      workspaceParent = new XElement("Workspaces");
      xelLandscape.Add(workspaceParent);
     }
     foreach (Workspace workspace in saveableWorkspaces)
      AppendWorkspacePropertiesToXmlDocument(workspace, workspaceParent);
    }
    // update message servers

    IEnumerable<MessageServer> messageServers = LandscapeGlobal.Instance.MessageServers;
    if (messageServers != null && messageServers.IsAny())
    {
     if (this is LandscapeGlobal)
     {
      Log<Configuration>.Verbose("Update message servers, there are: " + messageServers.Count() + " message servers to be saved");
      XElement messageserverParent =
       this._landscapeAsXDocument.XPathSelectElement("/Landscape/Messageservers");
      if (messageserverParent == null)
      {
       messageserverParent = new XElement("Messageservers");
       xelLandscape.Add(messageserverParent);
      }
      foreach (MessageServer messageServer in messageServers)
      {
       XElement messageserverXml = null;
       if (messageServer.GUID.IsSet())
        messageserverXml =
         CfgUtil.GetMessageServerAsXElementByGuid(messageserverParent, messageServer.GUID);
       XElement parentXdoc;
       if (messageserverXml != null)
       {
        parentXdoc = messageserverXml;
       }
       else
       {
        parentXdoc = new XElement("Messageserver");
        messageserverParent.Add(parentXdoc);
       }
       if (messageServer.GUID.IsSet())
        parentXdoc.SetAttributeValue("uuid", messageServer.GUID);
       if (messageServer.Name.IsSet())
        parentXdoc.SetAttributeValue("name", messageServer.Name);
       if (messageServer.Description.IsSet())
        parentXdoc.SetAttributeValue("description", messageServer.Description);
       if (messageServer.Host.IsSet())
        parentXdoc.SetAttributeValue("host", messageServer.Host);
       if (messageServer.Port.IsSet())
        parentXdoc.SetAttributeValue("port", messageServer.Port);
      }
     }
    }
   }
   catch (Exception ex)
   {
    Log.LogException(ex, "Failed to update Landscape");
    return false;
   }
  }
  return true;
 }

 /// <summary>
 /// The is-checks accept subclasses of either type as well.
 /// </summary>
 private static bool IsItNwbcOrSapGuiService(LandscapeService service) {
  return (service is LandscapeServiceNwbc ||
          service is LandscapeServiceSapGui);
 }

 /// <summary>
 /// Reuses the element CfgUtil finds for the workspace, or appends a new one. Text attributes are
 /// written only when set. expanded and hidden are always written as "1" or "0" from the raw
 /// _hidden field. Items are written before nested nodes.
 /// </summary>
 private static void AppendWorkspacePropertiesToXmlDocument(Workspace workspace, XElement xElementParent)
 {
  if (workspace == null || xElementParent == null)
   return;
  XElement existingWorkspaceXml = CfgUtil.GetWorkspaceAsXElementByGuid(workspace, xElementParent);
  var workspaceXml = existingWorkspaceXml != null ? existingWorkspaceXml : new XElement("Workspace");
  if (existingWorkspaceXml == null)
   xElementParent.Add(workspaceXml);

  if (workspace.GUID.IsSet()) {
   workspaceXml.SetAttributeValue("uuid", workspace.GUID);
  }
  if (workspace.Name.IsSet()) {
   workspaceXml.SetAttributeValue("name", workspace.Name);
  }
  if (workspace.Description.IsSet()) {
   workspaceXml.SetAttributeValue("description", workspace.Description);
  }
  if (workspace.Language.IsSet()) {
   workspaceXml.SetAttributeValue("language", workspace.Language);
  }
  if (workspace.Master.IsSet()) {
   workspaceXml.SetAttributeValue("master", workspace.Master);
  }
  if (workspace.Timestamp.IsSet()) {
   workspaceXml.SetAttributeValue("timestamp", workspace.Timestamp);
  }
  workspaceXml.SetAttributeValue("expanded", workspace.Expanded ? "1" : "0");
  workspaceXml.SetAttributeValue("hidden", workspace._hidden ? "1" : "0");
  if (workspace.ItemsToBeSaved.Count > 0) {
   AppendWorkspaceItemsToXmlDocument(workspace.ItemsToBeSaved, workspaceXml);
  }
  if (workspace.NodesInternal.Count > 0) {
   AppendWorkspaceNodesToXDocument(workspace.NodesInternal, workspaceXml);
  }
 }

 /// <summary>
 /// Recurses once per tree level. Each node's element is looked up only under the parent element
 /// passed in, so the XML nesting follows the model's.
 /// </summary>
 private static void AppendWorkspaceNodesToXDocument(IEnumerable<WorkspaceNode> nodes, XElement xElementParent) {
  if (xElementParent == null)
   return;
  foreach (WorkspaceNode node in nodes) {
   var nodeXml = CfgUtil.GetWorkspaceNodeAsXElementByGuid(xElementParent, node);
   XElement parentXdoc;
   if (nodeXml != null)
   {
    parentXdoc = nodeXml;
   }
   else
   {
    parentXdoc = new XElement("Node");
    xElementParent.Add(parentXdoc);
   }
   if (node.GUID.IsSet()) {
    parentXdoc.SetAttributeValue("uuid", node.GUID);
   }
   if (node.Name.IsSet()) {
    parentXdoc.SetAttributeValue("name", node.Name);
   }
   if (node.Description.IsSet()) {
    parentXdoc.SetAttributeValue("description", node.Description);
   }
   parentXdoc.SetAttributeValue("expanded", node.Expanded ? "1" : "0");
   parentXdoc.SetAttributeValue("hidden", node._hidden ? "1" : "0");

   var items = node.ItemsToBeSaved;
   if (items.Count > 0) {
    AppendWorkspaceItemsToXmlDocument(items, parentXdoc);
   }
   if (node.NodesInternal.Count > 0) {
    AppendWorkspaceNodesToXDocument(node.NodesInternal, parentXdoc);
   }
  }
 }

 /// <summary>
 /// Writes the item's own hidden flag, not the computed Hidden. Hidden is only ever set to "1"; an
 /// item that becomes visible again keeps any hidden attribute already in the file.
 /// </summary>
 private static void AppendWorkspaceItemsToXmlDocument(List<WorkspaceItem> items, XElement elementParent) {
  if (elementParent == null)
   return;
  foreach (WorkspaceItem item in items) {
   // The lookup is limited to this parent element, so an item that moved to another node gets a
   // new element there.
   var itemXml = CfgUtil.GetWorkspaceItemAsXElementByGuid(elementParent, item != null ? item.GUID : null);
   XElement parentXdoc;
   if (itemXml != null)
   {
    parentXdoc = itemXml;
   }
   else
   {
    parentXdoc = new XElement("Item");
    elementParent.Add(parentXdoc);
   }
   if (item.GUID.IsSet()) {
    parentXdoc.SetAttributeValue("uuid", item.GUID);
   }
   if (item.ServiceId.IsSet()) {
    parentXdoc.SetAttributeValue("serviceid", item.ServiceId);
   }
   if (item._hidden) {
    parentXdoc.SetAttributeValue("hidden", "1");
   }

  }
 }

 /// <summary>
 /// Only attributes with a non-empty value are removed; name="" stays in the document.
 /// </summary>
 internal static void RemoveAttributeIfItExists(XElement element, string attributeName)
 {
  var attrib = element.Attribute(attributeName);
  if (attrib != null && !string.IsNullOrEmpty(attrib.Value)) {
   attrib.Remove();
  }
 }

 /// <summary>
 /// Element.Value joins all descendant text, so an empty &lt;Memo/&gt; is left in place.
 /// </summary>
 private static void RemoveElementIfItExists(XElement element, string elementName) {
  var childElement = element.Element(elementName);
  if (childElement != null && !string.IsNullOrEmpty(childElement.Value)) {
   childElement.Remove();
  }
 }

 /// <summary>
 /// Branches on the exact runtime type, so a subclass of any listed type gets only a bare Service
 /// element. The NWBC, Fiori, search and side-panel branches clear attributes whose values are
 /// unset. The SapGui, favorite and shortcut branches only set attributes and keep stale ones.
 /// </summary>
 private static void AlignServicePropertiesWithXmlDocument(LandscapeService service, XElement xElementParent) {
  if (service == null || xElementParent == null)
   return;

  // A new element is appended to the parent before its attributes are filled.
  XElement existingServiceXml = CfgUtil.GetServiceAsXElementByGuid(service.GUID, xElementParent);
  var serviceXml = existingServiceXml != null ? existingServiceXml : new XElement("Service");
  if (existingServiceXml == null)
   xElementParent.Add(serviceXml);

  if (service.GetType() == typeof(LandscapeServiceNwbc)) {
   var landscapeService = service as LandscapeServiceNwbc;
   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   } else {
    RemoveAttributeIfItExists(serviceXml, "name");
   }
   if (landscapeService.Description.IsSet()) {
    serviceXml.SetAttributeValue("description", landscapeService.Description);
   } else {
    RemoveAttributeIfItExists(serviceXml, "description");
   }
   if (landscapeService.Comment.IsSet()) {
    AddComment(landscapeService, serviceXml);
   } else {
    RemoveElementIfItExists(serviceXml, "Memo");
   }
   if (landscapeService.Url.IsSet()) {
    serviceXml.SetAttributeValue("url", landscapeService.Url);
   }
   if (landscapeService.MsgServerID.IsSet()) {
    serviceXml.SetAttributeValue("msid", landscapeService.MsgServerID);
   } else {
    RemoveAttributeIfItExists(serviceXml, "msid");
   }
   // The user name goes to Settings under the service GUID, and any user attribute is stripped
   // from the XML.
   StoreUserInSettings(landscapeService.GUID, landscapeService.User, serviceXml);
   if (landscapeService.Client.IsSet()) {
    serviceXml.SetAttributeValue("client", landscapeService.Client);
   } else {
    RemoveAttributeIfItExists(serviceXml, "client");
   }
   if (landscapeService.Language.IsSet()) {
    serviceXml.SetAttributeValue("language", landscapeService.Language);
   } else {
    RemoveAttributeIfItExists(serviceXml, "language");
   }
   // The written value is the enum member name that ToServiceType yields for the connection type.
   var type = landscapeService.Type.ToServiceType();
   var typeaschar = type.ToString();
   serviceXml.SetAttributeValue("type", typeaschar);
   if (landscapeService.SystemID.IsSet()) {
    serviceXml.SetAttributeValue("systemid", landscapeService.SystemID);
   } else {
    RemoveAttributeIfItExists(serviceXml, "systemid");
   }
   if (landscapeService.AppServer.IsSet()) {
    serviceXml.SetAttributeValue("server", landscapeService.AppServer);
   } else {
    RemoveAttributeIfItExists(serviceXml, "server");
   }
   if (landscapeService.MsgServer.IsSet()) {
    serviceXml.SetAttributeValue("msg_server", landscapeService.MsgServer);
   } else {
    RemoveAttributeIfItExists(serviceXml, "msg_server");
   }
   if (landscapeService.IsTemporary) {
    serviceXml.SetAttributeValue("temporary", "1");
   } else {
    RemoveAttributeIfItExists(serviceXml, "temporary");
   }
   if (landscapeService.SsoParameter.IsSet()) {
    serviceXml.SetAttributeValue("ssoparameter", landscapeService.SsoParameter);
   } else {
    RemoveAttributeIfItExists(serviceXml, "ssoparameter");
   }
   if (landscapeService.PortalFilterId.IsSet()) {
    serviceXml.SetAttributeValue("filterid", landscapeService.PortalFilterId);
   } else {
    RemoveAttributeIfItExists(serviceXml, "filterid");
   }
   if (landscapeService.SaplogonDescr.IsSet()) {
    serviceXml.SetAttributeValue("sapguiid", landscapeService.SaplogonDescr);
   } else {
    RemoveAttributeIfItExists(serviceXml, "sapguiid");
   }
   // slc is only ever added; a false or null flag leaves an existing "1" in place.
   if ((landscapeService.UseSecureLoginClient.HasValue) && (landscapeService.UseSecureLoginClient == true)) {
    serviceXml.SetAttributeValue("slc", "1");
   }

   SetAttributeValueForBoolean(serviceXml, "use_display_rules", landscapeService.UseDisplayRules);
   SetAttributeValueForBoolean(serviceXml, "uses_webdispatcher", landscapeService.UsesWebDispatcher);

   return;
  }

  if (service.GetType() == typeof(LandscapeServiceSapGui)) {
   var landscapeService = service as LandscapeServiceSapGui;
   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   }
   if (landscapeService.Description.IsSet()) {
    serviceXml.SetAttributeValue("description", landscapeService.Description);
   }
   if (landscapeService.Comment.IsSet()) {
    AddComment(landscapeService, serviceXml);
   } else {
    RemoveElementIfItExists(serviceXml, "Memo");
   }
   if (landscapeService.MsgServerID.IsSet()) {
    serviceXml.SetAttributeValue("msid", landscapeService.MsgServerID);
   }
   StoreUserInSettings(landscapeService.GUID, landscapeService.User, serviceXml);
   if (landscapeService.Client.IsSet()) {
    serviceXml.SetAttributeValue("client", landscapeService.Client);
   }
   if (landscapeService.Language.IsSet()) {
    serviceXml.SetAttributeValue("language", landscapeService.Language);
   }

   // The type is fixed to SAPGUI regardless of the object's Type property.
   serviceXml.SetAttributeValue("type", LandscapeServiceType.SAPGUI.ToString());

   if (landscapeService.SystemID.IsSet()) {
    serviceXml.SetAttributeValue("systemid", landscapeService.SystemID);
   }
   if (landscapeService.AppServer.IsSet()) {
    serviceXml.SetAttributeValue("server", landscapeService.AppServer);
   }
   // Always written, formatted with the invariant culture so the digits do not depend on the
   // user's locale.
   serviceXml.SetAttributeValue("sncop", landscapeService.SncChoice.ToString(CultureInfo.InvariantCulture));
   if (landscapeService.ShortcutString.IsSet()) {
    serviceXml.SetAttributeValue("shortcut_string", landscapeService.ShortcutString);
   }
   if (landscapeService.LinkTo.IsSet()) {
    serviceXml.SetAttributeValue("link", landscapeService.LinkTo);
   }
   if (landscapeService.EncodingID.IsSet()) {
    serviceXml.SetAttributeValue("encodingid", landscapeService.EncodingID);
   }
   // The attribute's presence is the flag and its value is empty. RemoveAttributeIfItExists would
   // not remove it, because it skips empty attributes.
   if (landscapeService.Utf8Off) {
    serviceXml.SetAttributeValue("uncoff", "");
   }
   if (landscapeService.Origin.IsSet()) {
    serviceXml.SetAttributeValue("origin", landscapeService.Origin);
   }
   if (landscapeService.CodepageIndex.IsSet()) {
    serviceXml.SetAttributeValue("codepage_index", landscapeService.CodepageIndex);
   }
   if (landscapeService.Database.IsSet()) {
    serviceXml.SetAttributeValue("database", landscapeService.Database);
   }
   if (landscapeService.SapCpg.IsSet()) {
    serviceXml.SetAttributeValue("sapcpg", landscapeService.SapCpg);
   }
   if (landscapeService.DcPg.IsSet()) {
    serviceXml.SetAttributeValue("dcpg", landscapeService.DcPg);
   }
   if (landscapeService.SncName.IsSet()) {
    serviceXml.SetAttributeValue("sncname", landscapeService.SncName);
   }
   return;
  }

  if (service.GetType() == typeof(LandscapeServiceFiori)) {
   var landscapeService = service as LandscapeServiceFiori;

   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   } else {
    RemoveAttributeIfItExists(serviceXml, "name");
   }
   if (landscapeService.Description.IsSet()) {
    serviceXml.SetAttributeValue("description", landscapeService.Description);
   } else {
    RemoveAttributeIfItExists(serviceXml, "description");
   }
   if (landscapeService.Comment.IsSet()) {
    AddComment(landscapeService, serviceXml);
   } else {
    RemoveElementIfItExists(serviceXml, "Memo");
   }
   if (landscapeService.Url.IsSet()) {
    serviceXml.SetAttributeValue("url", landscapeService.Url);
   }
   if (landscapeService.MsgServerID.IsSet()) {
    serviceXml.SetAttributeValue("msid", landscapeService.MsgServerID);
   } else {
    RemoveAttributeIfItExists(serviceXml, "msid");
   }

   // Written on every save from the enum's member name.
   serviceXml.SetAttributeValue("sapguitype", landscapeService.SapGuiType.ToString());
   if (landscapeService.Client.IsSet()) {
    serviceXml.SetAttributeValue("client", landscapeService.Client);
   } else {
    RemoveAttributeIfItExists(serviceXml, "client");
   }
   if (landscapeService.Language.IsSet()) {
    serviceXml.SetAttributeValue("language", landscapeService.Language);
   } else {
    RemoveAttributeIfItExists(serviceXml, "language");
   }

   var type = landscapeService.Type.ToServiceType();
   var typeaschar = type.ToString();
   serviceXml.SetAttributeValue("type", typeaschar);

   if (landscapeService.SystemID.IsSet()) {
    serviceXml.SetAttributeValue("systemid", landscapeService.SystemID);
   } else {
    RemoveAttributeIfItExists(serviceXml, "systemid");
   }
   if (landscapeService.AppServer.IsSet()) {
    serviceXml.SetAttributeValue("server", landscapeService.AppServer);
   } else {
    RemoveAttributeIfItExists(serviceXml, "server");
   }
   if (landscapeService.SaplogonDescr.IsSet()) {
    serviceXml.SetAttributeValue("sapguiid", landscapeService.SaplogonDescr);
   } else {
    RemoveAttributeIfItExists(serviceXml, "sapguiid");
   }
   if (landscapeService.IsTemporary) {
    serviceXml.SetAttributeValue("temporary", "1");
   } else {
    RemoveAttributeIfItExists(serviceXml, "temporary");
   }

   SetAttributeValueForBoolean(serviceXml, "uses_webdispatcher", landscapeService.UsesWebDispatcher);

   StoreUserInSettings(landscapeService.GUID, landscapeService.User, serviceXml);

   return;
  }

  if (service.GetType() == typeof(LandscapeServiceFavorite)) {
   var landscapeService = service as LandscapeServiceFavorite;

   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   }
   if (landscapeService.SapGuiUuid.IsSet()) {
    serviceXml.SetAttributeValue("link", landscapeService.SapGuiUuid);
   }

   // Favorites are stored as Reference entries whose link attribute carries SapGuiUuid.
   serviceXml.SetAttributeValue("type", LandscapeServiceType.Reference.ToString());

   return;
  }

  if (service.GetType() == typeof(LandscapeServiceSearchProvider)) {
   var landscapeService = service as LandscapeServiceSearchProvider;

   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   } else {
    RemoveAttributeIfItExists(serviceXml, "name");
   }
   if (landscapeService.Description.IsSet()) {
    serviceXml.SetAttributeValue("description", landscapeService.Description);
   } else {
    RemoveAttributeIfItExists(serviceXml, "description");
   }
   if (landscapeService.Mnemonic.IsSet()) {
    serviceXml.SetAttributeValue("mnemonic", landscapeService.Mnemonic);
   } else {
    RemoveAttributeIfItExists(serviceXml, "mnemonic");
   }
   if (landscapeService.Url.IsSet()) {
    serviceXml.SetAttributeValue("url", landscapeService.Url);
   } else {
    RemoveAttributeIfItExists(serviceXml, "url");
   }

   // canvasapptype records the enum name of Type, while type is fixed to SEARCH.
   serviceXml.SetAttributeValue("canvasapptype", landscapeService.Type.ToString());
   serviceXml.SetAttributeValue("type", LandscapeServiceType.SEARCH.ToString());

   return;
  }

  if (service.GetType() == typeof(LandscapeServiceShortcut)) {
   var landscapeService = service as LandscapeServiceShortcut;

   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   }
   if (landscapeService.Client.IsSet()) {
    serviceXml.SetAttributeValue("client", landscapeService.Client);
   }
   if (landscapeService.Description.IsSet()) {
    serviceXml.SetAttributeValue("description", landscapeService.Description);
   }
   if (landscapeService.Comment.IsSet()) {
    AddComment(landscapeService, serviceXml);
   } else {
    RemoveElementIfItExists(serviceXml, "Memo");
   }
   // Shortcuts keep the user in the XML; the other branches move it to Settings through
   // StoreUserInSettings.
   if (landscapeService.User.IsSet()) {
    serviceXml.SetAttributeValue("user", landscapeService.User);
   }
   if (landscapeService.TraceLevel.IsSet()) {
    serviceXml.SetAttributeValue("trace", landscapeService.TraceLevel);
   }
   if (landscapeService.CommandType.IsSet()) {
    serviceXml.SetAttributeValue("cmd_type", landscapeService.CommandType);
   }
   if (landscapeService.WindowSize) {
    serviceXml.SetAttributeValue("winmax", "1");
   }
   if (landscapeService.WorkDirectory.IsSet()) {
    serviceXml.SetAttributeValue("work_dir", landscapeService.WorkDirectory);
   }
   if (landscapeService.Command.IsSet()) {
    serviceXml.SetAttributeValue("cmd", landscapeService.Command);
   }
   if (landscapeService.OkCommand.IsSet()) {
    serviceXml.SetAttributeValue("ok_command", landscapeService.OkCommand);
   }
   if (landscapeService.SystemID.IsSet()) {
    serviceXml.SetAttributeValue("system_id", landscapeService.SystemID);
   }
   if (landscapeService.RouterID.IsSet()) {
    serviceXml.SetAttributeValue("routerid", landscapeService.RouterID);
   }
   if (landscapeService.Language.IsSet()) {
    serviceXml.SetAttributeValue("language", landscapeService.Language);
   }
   if (landscapeService.LinkTo.IsSet()) {
    serviceXml.SetAttributeValue("link", landscapeService.LinkTo);
   }

   // Both flags are written on every shortcut element.
   serviceXml.SetAttributeValue("shortcut", "1");
   serviceXml.SetAttributeValue("reuse", "1");

   serviceXml.SetAttributeValue("type", LandscapeServiceType.Reference.ToString());

   return;
  }

  if (service.GetType() == typeof(LandscapeServiceSidePanel)) {
   var landscapeService = service as LandscapeServiceSidePanel;

   if (landscapeService.GUID.IsSet()) {
    serviceXml.SetAttributeValue("uuid", landscapeService.GUID);
   }
   if (landscapeService.Name.IsSet()) {
    serviceXml.SetAttributeValue("name", landscapeService.Name);
   } else {
    RemoveAttributeIfItExists(serviceXml, "name");
   }
   if (landscapeService.Description.IsSet()) {
    serviceXml.SetAttributeValue("description", landscapeService.Description);
   } else {
    RemoveAttributeIfItExists(serviceXml, "description");
   }
   if (landscapeService.Url.IsSet()) {
    serviceXml.SetAttributeValue("url", landscapeService.Url);
   } else {
    RemoveAttributeIfItExists(serviceXml, "url");
   }
   serviceXml.SetAttributeValue("type", LandscapeServiceType.SIDEPANEL.ToString());
  }
 }

 /// <summary>
 /// Stores when the new user is set, or when Settings already hold a user for this GUID, so
 /// clearing the user overwrites the stored one. When neither is set, nothing is written. With
 /// deleteUser true, a non-empty user attribute is removed from the element.
 /// </summary>
 public static void StoreUserInSettings(string guid, string user, XElement serviceElement, bool deleteUser = true)
 {
  if (user.IsSet() || Settings.INSTANCE.Fetch(guid, "", Settings.ConnectionUsers).IsSet()) {
   Settings.INSTANCE.Store(guid, user, Settings.ConnectionUsers);
  }

  // don't store in landscape file   
  if (deleteUser)
   RemoveAttributeIfItExists(serviceElement, "user");
 }

 /// <summary>
 /// true writes "1". false removes the attribute entirely, including an empty one, so absence means
 /// false.
 /// </summary>
 private static void SetAttributeValueForBoolean(XElement serviceElement, string propertyName, bool value) {
  if (value) {
   serviceElement.SetAttributeValue(propertyName, "1");
  } else {
   if (serviceElement != null && serviceElement.Attribute(propertyName) != null) {
    serviceElement.Attribute(propertyName).Remove();
   }
  }
 }

 /// <summary>
 /// The Memo element carries xml:space="preserve" so line breaks and spacing in the comment survive
 /// a save and reload. An existing Memo is reused and its text replaced.
 /// </summary>
 private static void AddComment(LandscapeService service, XElement serviceElement) {
  if (serviceElement == null)
   return;

  var comment = serviceElement.Element("Memo");
  if (comment == null) {
   comment = new XElement("Memo", new XAttribute(XNamespace.Xml + "space", "preserve"));
   serviceElement.Add(comment);
  }
  comment.SetValue(service.Comment);
 }

 /// <summary>
 /// Replaces the three lists with empty ones, which discards any parsed content, so it must run
 /// before loading. The migration check runs only when the GUI is installed and the configuration
 /// flag is off. Its failures are logged, not thrown.
 /// </summary>
 internal void InitializeBase()
 {
  using (new Footprint<Configuration>("Trying to call sap gui migration tool from: " + LandscapeMigrationTool.SapGuiMigrationToolPath))
  {
   _workspaces = new List<Workspace>();
   _services = new List<LandscapeService>();
   _serviceTemplates = new List<LandscapeService>();

   if (!SapguiEnvironment.IsWinguiInstalled)
   {
    Log<Configuration>.Verbose("Migraiton tool will be not called because SAP GUI is not installed");
   }
   else if (ConfigManager.Instance.ReadValue<bool>(ConfigEntry.DontUseSapGuiMigrationTool))
   {
    Log<Configuration>.Verbose("Migraiton tool will be not called because of activated property DontUseSapGuiMigrationTool");
   }
   else
   {
    try
    {
     Log<Configuration>.Verbose("Execute migration check by SAP GUI migration tool");
     var migrationResult = SAPGUILandscapeTools.ExecuteLandscapeMigrationCheck();
     Log.Verbose("Migration check returns : " + migrationResult.ToString());
    }
    catch (Exception ex)
    {
     Log.LogException(ex, "Execution of Landscape Migration Tool failed");
    }
   }
  }
 }

 /// <summary>
 /// Loads the document only if none is in memory, so a document set beforehand, as
 /// GetLandscapeContent does from cache, is parsed as is. The hash is recorded before parsing, so a
 /// parse that throws still marks that text as loaded until ResetLandscapeAsXDocument. Returns true
 /// only when ParseLandscape ran to completion.
 /// </summary>
 internal async Task<bool> LoadLandscapeFile() {
  var result = false;
  using (new Footprint<Configuration>("Load landscape file from: " + LandscapeFilePath))
  {
   try
   {
    if (LandscapeAsXDocument == null)
     await LoadLandscapeAsXDocument();

    if (LandscapeAsXDocument != null)
    {
     var checksum = _landscapeAsXDocument.ToString().Sha512();

     if (!_loadedLandscapeHashes.Contains(checksum) ||
         TestContentSimulator.UseSimulator) {
     lock (_loadedLandscapeHashes) {
     _loadedLandscapeHashes.Add(checksum);
     }
      await LandscapeParser.ParseLandscape(LandscapeAsXDocument, this);
      result = true;
     }
     else
     {
      Log<Configuration>.Verbose("Ignoring already loaded landscape file from: " + LandscapeFilePath);
     }
    }
    else
    {
     Log<Configuration>.Verbose("Failed to load landscape file, LandscapeAsXDocument is null");
    }
   }
   catch (Exception ex)
   {
    Log<Configuration>.Error("Failed to read landscape file from: " + LandscapeFilePath, ex.Message);
   }
  }

  return result;
 }

    /// <summary>
    /// Returns true, meaning ask the server, when there is no cache entry, no expiry period is
    /// configured, the entry is stale, there is no readable cached copy, or any step throws. For
    /// example, with a limit of "24" and a last contact 30 hours ago, 30 &gt; 24 makes it stale.
    /// The timestamp is then refreshed and saved, so calls within the next 24 hours return false.
    /// </summary>
    internal static bool NeedToContactServer(string landscapeFilePath, out object cachedContent)
    {
 cachedContent = null;
 // in case something goes wrong, default to contact server
 try {

  // Cache entries are keyed by the trimmed path, so surrounding whitespace does not create a
  // separate entry.
  landscapeFilePath = landscapeFilePath.Trim();

  var cacheManager = CacheManagerFactory.GetCacheManager(CacheManagerType.CfgCacheManager, true);
  var entry = cacheManager.GetCacheEntry(landscapeFilePath);

  // no cache entry, must go to server
  if (entry == null)
   return true;

  var sLimitInHours = CfgUtil.GetLandscapeCacheExpiryPeriod();
  // no limit on how often to make a check with server
  if (string.IsNullOrEmpty(sLimitInHours))
   return true;

  // Parses the value the code stores as local time in "yyyyMMddHHmmss" form.
  var checkedOutTime = entry.lastContactWithServer.StringDateToDateTimeDetails();

  // Take the current time and compute how long ago was the last check-out
  var timeSpan = DateTime.Now - checkedOutTime;
  // test if enough time passed since last check-out to need a new check-out
  var stale = timeSpan.TotalHours > Double.Parse(sLimitInHours, NumberStyles.AllowDecimalPoint);

  if (cacheManager.IsCacheFileExistsForEntry((CfgCacheEntry)entry))
   // we still need to return the cached version
   cachedContent = cacheManager.GetContent((CfgCacheEntry)entry);

  // if entry stale, update checked-out timestamp on cache entry and return true
  if (stale && cachedContent != null) {
   // update cache entry without lastModified, thus expiry unknown
   entry.lastContactWithServer = DateTime.Now.ToString("yyyyMMddHHmmss");
   if (cachedContent is string) {
    cacheManager.AddContent(entry, null, cachedContent);
   } else {
    cacheManager.AddContentAsStream(entry, null, cachedContent);
   }
   cacheManager.SaveAll();
  }

  // Without a readable cached copy the server must be asked even when the entry is fresh.
  return stale || cachedContent == null;
 } catch (Exception e) {
  Log.Warn("Not possible to determine whether contact to server needed", e); 
 }
 return true;
}

    /// <summary>
    /// Returns false and hands back the cached content when the cache file matches the
    /// destination's last-modified value. It returns true when the data must be fetched and cached
    /// again. A null path or last-modified value returns false with no content.
    /// </summary>
    private bool NeedsToBeCached(string lastModifiedOfDestination, out object cachedContent)
 {
  cachedContent = null;
  var landscapeFilePath = LandscapeFilePath;
  if ((landscapeFilePath == null) || (lastModifiedOfDestination == null)) {
    return false;
}
landscapeFilePath = landscapeFilePath.Trim();
  CacheManager cacheManager = CacheManagerFactory.GetCacheManager(CacheManagerType.CfgCacheManager, true);
  var entry = cacheManager.GetCacheEntry(landscapeFilePath);

  // check expiry and determine if
  if (cacheManager.IsCacheFileExistsForEntry((CfgCacheEntry)entry, lastModifiedOfDestination)) {
   // we still need to return the cached version
   cachedContent = cacheManager.GetContent((CfgCacheEntry)entry);
   return false;
  }

  return true;
 }

 /// <summary>
 /// Clears the static set as well, so every accessor instance will parse again, not just this one.
 /// </summary>
 protected void ResetLandscapeAsXDocument() {
  _landscapeAsXDocument = null;
  _loadedLandscapeHashes.Clear();
 }

 /// <summary>
 /// Starts from a new empty XDocument, so a failed load never leaves the previous content. The
 /// sources are tried in order: a fresh cache copy, creating the missing local directory, an HTTP
 /// GET, or a local file read. URL and file-URI results are written back to the cache. On failure
 /// the user can cancel, which ends the process. Finally LandscapeLocal gets a root element and a
 /// Local workspace when none exist.
 /// </summary>
 public async Task LoadLandscapeAsXDocument()
 {
  Log<Configuration>.Verbose("Loading of Landscape as XDocument for " + this + ", from: " + LandscapeFilePath);
  _landscapeAsXDocument = new XDocument();
  try
  {
   string lastModifiedOfDestination = null;
   object cachedContent = null;
   bool isCached = false;

   if (WebUtil.IsUrlDestination(LandscapeFilePath) || WebUtil.IsUriFileDestination(LandscapeFilePath)) {
    lastModifiedOfDestination = await CfgUtil.GetLastModifiedOfDestination(LandscapeFilePath);
    // if it is not expired yet, try to get it from cache
    isCached = NeedsToBeCached(lastModifiedOfDestination, out cachedContent);
   }  
     
   Log<Configuration>.Verbose("    Cache is needed for loaded data: " + isCached);
   var isUrl = WebUtil.IsUrlDestination(LandscapeFilePath);
   var isUriFile = WebUtil.IsUriFileDestination(LandscapeFilePath);
   var exists = WebUtil.FileExists(LandscapeFilePath);

   // The pair isCached false with non-null content arises only from a NeedsToBeCached hit.
   if ((!isCached) && (cachedContent != null))
   // data are still fresh in our cache
   {
    if (cachedContent is Stream) {
     _landscapeAsXDocument = XDocument.Load(cachedContent as Stream);
    } else if (cachedContent is string) {
     _landscapeAsXDocument = XDocument.Parse(cachedContent as string);
    }
    Log<Configuration>.Verbose("    Landscape is loaded from cache");
   }
   else if ((!exists) && !File.Exists(LandscapeFilePath) && (!isUrl && !isUriFile))
   // landscape does not exist, try to create one
   {
    Log<Configuration>.Verbose("    Landscape path: " + LandscapeFilePath + " do not exist, try to create it");
    var directory = Path.GetDirectoryName(LandscapeFilePath);
    if (directory != null && !Directory.Exists(directory)) {
     Directory.CreateDirectory(directory);
     Log<Configuration>.Verbose("    Landscape directory: " + directory + " did not exist and was created");
    }
   }
   else
   {
    if (isUrl) // load landscape data from external destination
    {
     Log<Configuration>.Verbose("    Trying to load Landscape from url destination: " + LandscapeFilePath);
     using (var response = await WebUtil.SendHttpRequestAsync(LandscapeFilePath))
     {
      if (response.IsSuccessful) {
       _landscapeAsXDocument = XDocument.Parse(response.ContentString);
       // after we load content we need to cache it 
       // data coming from http don't have lastModified attribute
       Log<Configuration>.Verbose("    Landscape data was loaded from URL destination: " + LandscapeFilePath);
       isCached = true;
      }
      else if (response.AbortReason.IsSet())
      {
       throw new Exception(response.AbortReason);
      }
     }
    }
    // otherwise load it from file system
    else if (LoadXmlFile() && isUriFile) {
     isCached = true;
    }
   }

   // Only documents with a root element reach the cache, so an empty result does not replace a
   // good cached copy.
   if (((_landscapeAsXDocument != null) && (_landscapeAsXDocument.Root != null)) && isCached)
   {
    CfgUtil.UpdateCache(_landscapeAsXDocument.ToString(), LandscapeFilePath,
     lastModifiedOfDestination,
     CacheManagerType.CfgCacheManager, NumberOfRetries);
    Log<Configuration>.Verbose("    Landscape data was cached, last modified: " + lastModifiedOfDestination);
   }
  }
  catch (Exception ex)
  {
   Log.LogException(ex, "Failed to get landscape as document from: " + LandscapeFilePath);
   var title = Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
   var message = this is LandscapeLocal
    ? Translation.Get(NwbcTextID.SH_LOAD_FILE_FAILED,
     LandscapeFilePath, ex.Message)
    : Translation.Get(NwbcTextID.SH_LOAD_LANDSCAPE_FILE_FAILED,
     LandscapeFilePath, ex.Message);
   // OK continues with whatever document was built; Cancel closes and kills the current process.
   if (MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Hand)
    .Equals(DialogResult.Cancel))
   {
    Log.Warn("Current process was canceled by user");
    Process.GetCurrentProcess().Close();
    Process.GetCurrentProcess().Kill();
   }
  }
  finally
  {
   // Only LandscapeLocal gets a default root; other subclasses keep a rootless document when
   // loading fails.
   if ((_landscapeAsXDocument.Root == null) && (this is LandscapeLocal))
   {
    XElement xElement = new XElement("Landscape");
    _landscapeAsXDocument.Add(xElement);
    Log<Configuration>.Verbose("    LandscapeXDocument was not loaded but created as empty XDocument with root element");
   }

   // The second test covers the first: Local is added only when the document has no Workspace
   // element at all, and a file with only other-named workspaces is left alone.
   if (!DoesLandscapeContainLocalWorkspace(_landscapeAsXDocument) &&
       !DoesLandscapeContainAnyWorkspace(_landscapeAsXDocument) && (this is LandscapeLocal))
   {
    AddLocalWorkspaceIntoLandscape();
    // Writes at once so the file on disk also holds the new default workspace.
    if (!WebUtil.IsUrlDestination(LandscapeFilePath) && CfgUtil.IsFileAccessible(LandscapeFilePath))
    {
     _landscapeAsXDocument.Save(LandscapeFilePath);
     Log.Verbose("Landscape file : " + LandscapeFilePath + " was saved");
    }
    Log<Configuration>.Verbose("    Local workspace added into landscape file");
   }
  }
 }

 internal XDocument LandscapeAsXDocument {
                                                                                                                                    get { return _landscapeAsXDocument; }
                                                                                                                                    set { _landscapeAsXDocument = value; }
                                                                                                                                }

                                /// <summary>
                                /// Opens with FileShare.ReadWrite so the read can proceed while
                                /// another process has the file open for writing. Each IOException
                                /// waits DelayOnRetry, so three failed attempts take about three
                                /// seconds. Other exceptions, such as malformed XML, propagate to
                                /// LoadLandscapeAsXDocument. Returns false when the name fails the
                                /// secure check or every attempt fails.
                                /// </summary>
                                private bool LoadXmlFile()
 {
  Log<Configuration>.Verbose("    Trying to load Landscape from: " + LandscapeFilePath);
  if (SystemUtil.IsFileNameSecure(LandscapeFilePath))
  {
   for (int index = 1; index <= NumberOfRetries; ++index)
   {
    try
    {
     FileStream fileStream = new FileStream(LandscapeFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
     StreamReader streamReader = new StreamReader(fileStream);
     using (streamReader)
     {
      _landscapeAsXDocument = XDocument.Load(streamReader);
      return true;
     }
    }
    catch (IOException ex) when (index <= NumberOfRetries)
    {
     Log.Warn("It was not possible to load file : " + LandscapeFilePath, ex);
     Thread.Sleep(LandscapeAccessor.DelayOnRetry);
    }
   }
   Log<Configuration>.Verbose("    Landscape data was loaded from : " + LandscapeFilePath);
  }
  return false;
 }

                                /// <summary>
                                /// Counts Workspace elements only at the /Landscape/Workspaces
                                /// path; elsewhere they are not seen.
                                /// </summary>
                                private bool DoesLandscapeContainAnyWorkspace(XDocument landscapeAsXDocument) {
                                    var workspaceXmlItems =
                                        landscapeAsXDocument.XPathSelectElements("/Landscape/Workspaces/Workspace");
                                    if (workspaceXmlItems.Any())
                                        return true;

                                    return false;
                                }

                                /// <summary>
                                /// The name comparison ignores case, so "LOCAL" counts as the local
                                /// workspace.
                                /// </summary>
                                private bool DoesLandscapeContainLocalWorkspace(XDocument landscapeAsXDocument) {
                                    var workspaceXmlItems = landscapeAsXDocument.XPathSelectElements("/Landscape/Workspaces/Workspace");
                                    if (!workspaceXmlItems.Any())
                                        return false;

                                    foreach (var item in workspaceXmlItems) {
                                        var nameAttribute = item.Attribute("name");

                                        if (nameAttribute != null) {
                                            var name = nameAttribute.Value;
                                            if (name.IsSet() && (name.ToLowerInvariant().Equals("local"))) {
                                                return true;
                                            }
                                        }
                                    }
                                    return false;
                                }

                                /// <summary>
                                /// Reuses the first /Landscape/Workspaces element when present. If
                                /// the root has another name, the XPath finds nothing and a new
                                /// Workspaces element is added under that root. Each call adds a
                                /// Workspace with a fresh random GUID.
                                /// </summary>
                                private void AddLocalWorkspaceIntoLandscape()
 {
  XElement landscapeRootElement;
  if (_landscapeAsXDocument.Root == null) {
   landscapeRootElement = new XElement("Landscape");
   _landscapeAsXDocument.Add(landscapeRootElement);
  } else {
   landscapeRootElement = _landscapeAsXDocument.Root;
  }

  XElement workspaceParent;
  if (landscapeRootElement.HasElements && _landscapeAsXDocument.XPathSelectElements("/Landscape/Workspaces").Any()) {
   workspaceParent = landscapeRootElement.XPathSelectElement("Workspaces");
  } else {
   workspaceParent = new XElement("Workspaces");
   landscapeRootElement.Add(workspaceParent);
  }


  var workspaceXml = new XElement("Workspace");
  workspaceXml.SetAttributeValue("uuid", Guid.NewGuid().ToString());
  workspaceXml.SetAttributeValue("name", "Local");

  workspaceParent.Add(workspaceXml);
 }

                                /// <summary>
                                /// Passing null makes the overload fall back to the configured ini
                                /// path.
                                /// </summary>
                                protected async Task LoadIniSystemsAsLandscapeServices() {
                                    await LoadIniSystemsAsLandscapeServices(null);
                                }

                                /// <summary>
                                /// filePath only decides whether to continue, since the
                                /// LandscapeParser readers take no path. Each entry maps an ini key
                                /// to a system name, and only systems whose name matches a
                                /// LandscapeGlobal message server are converted. Results go into
                                /// LandscapeLocal's services with ToBeSaved set, so the next Save
                                /// writes them. Errors are logged.
                                /// </summary>
                                protected async Task LoadIniSystemsAsLandscapeServices(string iniPath)
 {
  using (new Footprint<Configuration>("Load ini file systems, convert them into landscape format"))
  {
   try
   {
    var filePath = iniPath.IsSet() ? iniPath : CfgUtil.GetIniFilePath(NwbcConnectionTypeID.SAPGUI);
    if (!File.Exists(filePath))
     return;
    var sysNamesKeyItemDic = LandscapeParser.GetSystemNamesFromIniFileAsValuePairs();
    if ((sysNamesKeyItemDic == null) || (sysNamesKeyItemDic.Count == 0))
     return;
    foreach (var sysEntry in sysNamesKeyItemDic)
    {
     var logonKeyEntry = sysEntry.Key;
     var logonValueEntry = sysEntry.Value;
     var msgServer = LandscapeGlobal.Instance.GetMessageServerByName(logonValueEntry);
     if (msgServer != null)
     {
      var name = LandscapeParser.GetItemValueFromIniFile(logonKeyEntry, "Description");
      var SncChoise = LandscapeParser.GetSncChoiseFromIniFile(logonKeyEntry);
      var SncName = LandscapeParser.GetSncNameFromIniFile(logonKeyEntry);
      var SncNoSSO = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "SncNoSSO");
      var SapCpg = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "Codepage");
      var CodepageIndex = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "CodepageIndex");
      var Origin = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "Origin");
      var LowSpeedConnection = LandscapeParser.GetItemValueAsIntFromIniFile(logonKeyEntry, "LowSpeedConnection");
      var Utf8_off = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "Utf8Off");
      var EncodingID = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "EncodingID");
      var sapSesnManKey = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "SessManKey");
      var Database = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "Database");
      var RouterChoice = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "RouterChoice");
      var appserver = LandscapeParser.GetItemValueFromIniFile(logonKeyEntry, "Server");
                                                // SncNoSso and Utf8Off become true only for the
                                                // exact value "1"; other values, such as "true",
                                                // give false.
                                                var lsObject = new LandscapeServiceSapGui {
                      Name = name,
                      Description = msgServer.Description,
                      SystemID = logonValueEntry,
                      MsgServerID = msgServer.GUID,
                      MsgServer = msgServer.Host,
                      AppServer = appserver,
                      SncChoice = SncChoise,
                      SncName = SncName,
                      SncNoSso = SncNoSSO.IsSet() && SncNoSSO.Equals("1"),
                      SapCpg = SapCpg,
                      CodepageIndex = CodepageIndex,
                      Utf8Off = Utf8_off.IsSet() && Utf8_off.Equals("1"),
                                                    EncodingID = EncodingID,
                      Database = Database,
                      ToBeSaved = true
                     };
      // An unknown router name leaves RouterID unset.
      var routerName = LandscapeParser.GetValueFromIniFile(logonKeyEntry, "Router");
      if (routerName.IsSet()) {
       Router router = LandscapeGlobal.Instance.GetRouterByName(routerName);
       if (router != null) {
        lsObject.RouterID = router.GUID;
       }
      }
      Log.Verbose("Following system converted into landscape configurationObject and added into landscape: " + lsObject);
      LandscapeLocal.Instance.Services.Add(lsObject);

      // Items are added to the default workspace only when no logon tree file exists (see
      // ExistSapLogonTree).
      if (LandscapeLocal.Instance.ExistSapLogonTree() == false) {
        Workspace workspace = LandscapeLocal.Instance.GetOrCreateDefaultWorkspace();
        await workspace.AddChildItem(lsObject);
      }
     }
    }
   }
   catch (Exception ex)
   {
    Log.LogException(ex, "Failed to load ini file messsage servers");
   }
  }
 }

                                protected async Task LoadIniShortcutsAsLandscapeServices() {
                                    await LoadIniShortcutsAsLandscapeServices(null);
                                }

                                /// <summary>
                                /// Same flow as the systems import, except the system id comes from
                                /// the "sid" parameter of each shortcut's Command value. Each
                                /// shortcut is tied to a message server found by that name.
                                /// </summary>
                                protected async Task LoadIniShortcutsAsLandscapeServices(string iniPath) {
                                    using (new Footprint<Configuration>("Load ini file shortcuts, convert them into landscape format"))
  {
   try
   {
    var filePath = iniPath.IsSet() ? iniPath : CfgUtil.GetIniFilePath(NwbcConnectionTypeID.SAPGUI_SHORTCUT);
    if (!File.Exists(filePath))
     return;
    var sysNamesKeyItemDic = LandscapeParser.GetShortCutItemsFromIniFileAsValuePairs();
    // A null result stops the import; an empty dictionary simply adds nothing.
    if (sysNamesKeyItemDic == null)
     return;
    foreach (var sysEntry in sysNamesKeyItemDic)
    {
     var logonKeyEntry = sysEntry.Key;

     var logonValueEntry = LandscapeParser.GetShortCutValueFromIniFile(logonKeyEntry, "Command", "sid");
     var msgServer = LandscapeGlobal.Instance.GetMessageServerByName(logonValueEntry);
     if (msgServer != null)
     {
      var descr = LandscapeParser.GetShortCutValueFromIniFile(logonKeyEntry, "Command", "desc");
      var name = LandscapeParser.GetShortCutValueFromIniFile(logonKeyEntry, "Command", "tit");

      var lsObject = new LandscapeServiceShortcut
      {
       Name = name,
       Description = descr,
       SystemID = logonValueEntry,
       Type = NwbcConnectionTypeID.SAPGUI_SHORTCUT,
       ToBeSaved = true
      };
      Log.Verbose("Following system converted into landscape service and added into landscape: " +
                  lsObject.Name);
      LandscapeLocal.Instance.Services.Add(lsObject);

      if (LandscapeLocal.Instance.ExistSapLogonTree() == false) {
       Workspace workspace = LandscapeLocal.Instance.GetOrCreateDefaultWorkspace();
       await workspace.AddChildItem(lsObject);
      }
     }
    }
   }
   catch (Exception ex)
   {
    Log.LogException(ex, "Failed to load ini file shortcuts");
   }
  }
 }

 /// <summary>
 /// The tree file counts only outside simulator mode, so simulator runs always add imported
 /// services to the default workspace.
 /// </summary>
 private bool ExistSapLogonTree() {
  if (File.Exists(SapLogonTreeFilePath) && (TestContentSimulator.UseSimulator == false)) {
   return true;
  }
  return false;
 }

 /// <summary>
 /// Removes the XML element even when the object is not in LandscapeLocal's list.
 /// </summary>
 public void RemoveService(LandscapeServiceSearchProvider service) {
  CfgUtil.DeleteServiceFromXDocument(service);
  if (LandscapeLocal.Instance.Services.Contains(service))
   LandscapeLocal.Instance.Services.Remove(service);
 }

 /// <summary>
 /// Deduplicates with List.Contains, which uses the type's Equals, and always adds to
 /// LandscapeLocal.
 /// </summary>
 public virtual void AddService(LandscapeService service) {
  if (!LandscapeLocal.Instance.Services.Contains(service))
                                        LandscapeLocal.Instance.Services.Add(service);
 }

 /// <summary>
 /// Returns while any item in this instance's workspaces still refers to the service. Otherwise it
 /// removes every LandscapeLocal service with that GUID, deleting each XML element and firing the
 /// deleted event once per removal. NwbcConfiguration.Instance must be set.
 /// </summary>
 private void DeleteService(LandscapeService landscapeService) {
  if (landscapeService == null) {
   return;
  }

  if (GetWorkspaceItemByServiceId(landscapeService.GUID) != null) {
   return;
  }

  while (LandscapeLocal.Instance.GetServiceById(landscapeService.GUID) != null) {
   LandscapeService service = LandscapeLocal.Instance.GetServiceById(landscapeService.GUID);
   CfgUtil.DeleteServiceFromXDocument(service);
   LandscapeLocal.Instance.Services.Remove(service);

   NwbcConfiguration.Instance.FireServiceDeletedEvent(service);
  }
 }

 /// <summary>
 /// Follows NeedToContactServer. When contact is needed, it loads the file or the reachable HTTP
 /// destination. Failing that, it falls back to a cached copy after a warning, or shows an error
 /// that includes the reason HttpDestinationExists returned. When no contact is needed, it parses
 /// the cached copy. Returns true only when LoadLandscapeFile parsed something.
 /// </summary>
 public async Task<bool> GetLandscapeContent()
 {
  var success = false;
  object cachedContent = null;

  // first check cache
  bool contactNeeded = LandscapeFilePath != null && NeedToContactServer(LandscapeFilePath, out cachedContent);

  if (contactNeeded) {
   var exists = await WebUtil.HttpDestinationExists(LandscapeFilePath);
   if ((File.Exists(LandscapeFilePath) || exists.Item1)) {
    success = await LoadLandscapeFile();
   } else {
    // Cached content from NeedToContactServer is preferred; otherwise WebUtil supplies one.
    cachedContent = cachedContent != null ? cachedContent : WebUtil.GetLandscapeFromCache(LandscapeFilePath);
    if (cachedContent != null) {

     var messageBoxTitle =
      Translation.Get(NwbcTextID.SH_MESSAGE_TYPE_WARNING);
     var text = Translation.Get(NwbcTextID.SH_LOAD_LANDSCAPE_FILE_FAILED_USE_CACHE, LandscapeFilePath);
     NwbcConfiguration.Instance.ShowMessageBoxOkCancel(
      messageBoxTitle, text);

     // Any cached object that is not a Stream is treated as a string.
     if (cachedContent is Stream) {
      LandscapeAsXDocument = XDocument.Load(cachedContent as Stream);
     } else {
      LandscapeAsXDocument = XDocument.Parse(cachedContent as string);
     }

     success = await LoadLandscapeFile();
    } else {
     var messageBoxTitle =
      Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
     var reason = exists.Item2;
     var message =
      Translation.Get(NwbcTextID.SH_LOAD_LANDSCAPE_FILE_FAILED,
       LandscapeFilePath, reason);
     message += " " + Translation.Get(NwbcTextID.SH_NO_CONTENT_TEXT);
     NwbcConfiguration.Instance.ShowMessageBoxOkCancel(
      messageBoxTitle, message);
    }
   }
  }
  else {
   if (cachedContent != null) {
    if (cachedContent is Stream) {
     LandscapeAsXDocument = XDocument.Load(cachedContent as Stream);
    } else {
     LandscapeAsXDocument = XDocument.Parse(cachedContent as string);
    }
    success = await LoadLandscapeFile();
   } else {
    Log.Error("Not possible to load file for following path : " + LandscapeFilePath);
    var messageBoxTitle =
     Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
    // reason not known at this stage
    var reason = "Unknown";
    var message =
     Translation.Get(NwbcTextID.SH_LOAD_LANDSCAPE_FILE_FAILED,
      LandscapeFilePath, reason);
    NwbcConfiguration.Instance.ShowMessageBoxOkCancel(
     messageBoxTitle, message);
   }
  }
  return success;
 }
                    }
                }
