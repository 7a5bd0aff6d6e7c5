/*
 * Loads, merges and saves the client's options. A single shared instance reads an optional remote
 * or local admin options XML, then the per-user options XML, and fills static holders for single
 * options, browser features, ChromiumSettings values and keyboard shortcut commands. Admin
 * documents mainly feed the per-property table that marks values final, read-only or hidden, while
 * only the user document becomes the live option objects; registry values and an environment
 * variable then override some single options. Setters queue property, rename and add
 * notifications, and Save flushes them in a fixed order before the user XDocument is written back.
 * Initialize must run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Win32;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.runtime.simulator;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.settings;
using com.sap.nw.nwbc.translation.api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.config;
using System.Diagnostics;
using com.sap.nw.nwbc.util.exception;
using com.sap.nw.nwbc.util.trace.ambit;
using RegistryValueKind = Microsoft.Win32.RegistryValueKind;
using PluginRegistryValueKind = com.sap.nw.nwbc.plugin_api.RegistryValueKind;

namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// Most state lives in static fields even though access goes through Instance, so ClearCache
    /// and the load methods reset state that every caller sees.
    /// </summary>
    public class NwbcConfiguration
    {
        /// <summary>
        /// Element names of the options XML. Names starting with a slash are absolute XPath
        /// expressions used to find sections in a loaded document; the bare names are used to
        /// create those same elements when a section has to be added before saving.
        /// </summary>
        private const string NwbcTag = @"NwbcOptions";
        private const string NewSinglesettingsTag = @"/NwbcOptions/SingleOptions";
        private const string SinglesettingsTag = @"SingleOptions";
        private const string RuntimeConnectionsTag = @"RuntimeConnections";
        private const string RuntimeConnectionTag = @"RuntimeConnection";
        private const string SearchProviderConnectionsTag = @"SearchProviderConnections";
        private const string SearchProviderConnectionTag = @"SearchProviderConnection";
        private const string SidePanelConnectionsTag = @"SidePanelConnections";

        /// <summary>
        /// Absolute path to every command element; the constants below give the enclosing section
        /// as XPath, the section's bare element name and the single command element name, used when
        /// adding and matching commands.
        /// </summary>
        private const string CommandsTag = @"/NwbcOptions/Nwbc40Commands/NwbcCommand";
        private const string Commands40AreaTag = @"/NwbcOptions/Nwbc40Commands";
        private const string Commands40Tag = @"Nwbc40Commands";
        private const string CommandTag = @"NwbcCommand";
               
        private const string SidePanelConnectionTag = @"SidePanelConnection";

        /// <summary>
        /// Only looked up in admin documents; ParseOptionsFile ignores this section in user files.
        /// </summary>
        private const string WebbrowserFeaturesTag = @"/NwbcOptions/WebbrowserFeatures";

        /// <summary>
        /// The full path selects the ChromiumSettings section in a loaded document, and the bare
        /// name creates it when the user file is written.
        /// </summary>
        private const string ChromiumSettingsTagFull = @"/NwbcOptions/ChromiumSettings";
        private const string ChromiumSettingsTag = @"ChromiumSettings";

        /// <summary>
        /// In this class these lists are only emptied, by ClearCache.
        /// </summary>
        private static readonly List<ConfigurationObject> PluginSettingsUser
            = new List<ConfigurationObject>();

        private static readonly List<ConfigurationObject> PluginSettingsAdmin
            = new List<ConfigurationObject>();

        // THe collection of all shortcut commands
        internal Dictionary<string, CfgCommand> CachedCommands = new Dictionary<string, CfgCommand>();
        
        // section of single options
        private static CfgSingleOptions _singleOptionsByUser = new CfgSingleOptions(true);
        /// <summary>
        /// Per-session attribute overrides keyed by "propertyId~attributeId", for example
        /// "NWBC_PROPERTY_SHOW_TECHNICAL_NAMES~IsNonVisible". The table is created lazily by
        /// SetTemporarelyPropertyAttribute, so its getter returns null until the first set.
        /// </summary>
        private static Dictionary<string, object> _temporarelyPropertyAttributes;
        /// <summary>
        /// Same key format as the table above, but filled by SetTemporarelyPropertyAttributeGlobal,
        /// for example when an environment variable fixes the user configuration file path.
        /// </summary>
        private static Dictionary<string, object> _temporarelyPropertyAttributesGlobal;
        /// <summary>
        /// Values and flags taken from admin documents by ParseSingleOptionAttributes, keyed
        /// "propertyId~attributeId". The later write for a key wins, so every admin document parsed
        /// in a session feeds this one table.
        /// </summary>
        private static Dictionary<string, object> _singleOptionsByAdmin;

        /// <summary>
        /// ParseWebbrowserFeatures writes straight into this object, so browser feature values
        /// persist across loads until ClearCache replaces it with a fresh default.
        /// </summary>
        private static CfgWebbrowserFeature _webbrowserFeature = new CfgWebbrowserFeature(true);
        
        /// <summary>
        /// Replaced by a new object each time a user file is parsed; admin ChromiumSettings are
        /// parsed into a throwaway object and reach only the admin attribute table.
        /// </summary>
        private static CfgChromiumSettings _chromiumSettingsByUser = new CfgChromiumSettings(true);

        /// <summary>
        /// Chosen once when the type is initialized: with the test simulator active, a differently
        /// named remote options file is looked up in the app-data folders.
        /// </summary>
        internal static string RemoteconfigFileName =
            TestContentSimulator.UseSimulator ? "NwbcRemoteOptionsTest.xml" : "NwbcRemoteOptions.xml";


        /// <summary>
        /// Properties changed since the last write. AddPropertyChangedEvent appends to it, and
        /// WritePropertiesToXDocument replaces it with an empty list after each call.
        /// </summary>
        private List<CfgProperty> _dirtyProperties = new List<CfgProperty>();

        /// <summary>
        /// Queue of changed properties waiting for Save. Entries are unique by list equality, and
        /// they are dropped when their configuration object is deleted.
        /// </summary>
        private readonly List<CfgProperty> _propertyChangedEvents =
            new List<CfgProperty>();

        public delegate void PropertyChangedDelegate(CfgProperty property);

        /// <summary>
        /// Added services waiting for Save; only the three service types accepted by
        /// AddServiceAddedEvent end up here.
        /// </summary>
        private readonly List<LandscapeService> _serviceAddedEvents =
            new List<LandscapeService>();

        public delegate void ServiceAddedDelegate(LandscapeService service);

        public delegate void ServiceDeletedDelegate(ConfigurationObject configurationObject);

        public delegate void ServiceRenamedDelegate(LandscapeService service, string oldName, string newName);

        /// <summary>
        /// Pending renames per configuration object, stored as "oldName~newName" and split on the
        /// tilde when fired. A second rename of the same object replaces the first entry.
        /// </summary>
        private readonly Dictionary<ConfigurationObject, string> _serviceRenamedEvents =
            new Dictionary<ConfigurationObject, string>();

        /// <summary>
        /// Created eagerly when the type initializes; the private constructor keeps this the only
        /// instance.
        /// </summary>
        private static readonly NwbcConfiguration _instance =
            new NwbcConfiguration();
       
        /// <summary>
        /// Backing flags for the read-only getters further down. Those getters also consult a
        /// single option, so setting a flag to false does not by itself make a page writable.
        /// </summary>
        private static bool _isSidePanelConnectionPageReadOnly = false;
        private static bool _isSearchProviderConnectionPageReadOnly = false;

        /// <summary>
        /// Set by the static Initialize. While it is null, the message helpers fall back to
        /// WinForms message boxes.
        /// </summary>
        private IMessageBox _dialogInterface;
        /// <summary>
        /// Holds the result of the first check in IsConfigFileAccessible; later calls reuse it even
        /// if the file's permissions change.
        /// </summary>
        private static bool? _isConfigFileAccessible;
        

        private NwbcConfiguration()
        {
        }

        /// <summary>
        /// Set only after the whole load sequence in Initialize finishes. If loading throws, the
        /// flag stays false and a later Initialize call runs the load again.
        /// </summary>
        public bool IsInitialized { get; set; } = false;

        public static NwbcConfiguration Instance
            => _instance;

        public IMessageBox DialogInterface
        {
            get
            {
                return _dialogInterface;
            }
        }

        #region Constructor / Load ConfigurationXmlFile
        
        /// <summary>
        /// Returns at once when loading already finished. Otherwise it stores the dialog interface
        /// first, so error dialogs shown during loading use it, then runs the load on a thread-pool
        /// task and marks the instance initialized at the end.
        /// </summary>
        public static Task Initialize(IMessageBox dialogBox)
        {
            if (_instance.IsInitialized) return Task.CompletedTask;

            return Task.Run(async () =>
            {
                _instance._dialogInterface = dialogBox;
                await _instance.Initialize().ConfigureAwait(false);
                _instance.IsInitialized = true;
            });
        }

        /// <summary>
        /// Options are loaded before the local landscape, which receives this instance and so can
        /// read the already parsed single options. The footprint scope traces the whole sequence.
        /// </summary>
        private async Task Initialize()
        {
            using var footPrint =
                new Footprint<Ambits.Configuration>();
            await LoadAndParseOptions(false).ConfigureAwait(false);
            await LandscapeLocal.Initialize(Instance).ConfigureAwait(false); // load local landscape
        }

        //Throws exception if loading of options fails
        private async Task LoadAndParseOptions(bool resetCommands = false)
        {
            // The default shortcut list is built only when the cache is empty or a reset is asked
            // for. Admin and user command entries from the files below are then applied on top of
            // the defaults, never the other way round.
            if (CachedCommands.Count == 0 || resetCommands)
            {
                if (resetCommands)
                {
                    CachedCommands.Clear();
                }
                CachedCommands = BuildDefaultCommandList();
            }

            // load default options file provided by admin
            if (!await TryLoadRemoteOptions().ConfigureAwait(false) && File.Exists(CfgUtil.AdminConfigFilePath))
            {
                // Reached only when no remote options were loaded. A successful remote load takes
                // the admin role, and the local admin file is then not read at all.
                await LoadOptionsFile(NwbcOptionsFileType.NWBC_ADMIN_FILE, CfgUtil.AdminConfigFilePath).ConfigureAwait(false);
            }

            // save file locally if it doesn't already exists, so user can easily adapt his user options
            if (!File.Exists(CfgUtil.UserConfigFilePath))
            {
                // With no user file yet, Save(true) writes the current user options, still the
                // defaults at this point, to NwbcOptions.xml in the app-data folder, and it also
                // saves the local landscape.
                Save(true);
            }
            // The user file is parsed last. Its commands can then take default gestures from the
            // admin entries already in the cache, and its single options become the live
            // _singleOptionsByUser.
            await LoadOptionsFile(NwbcOptionsFileType.NWBC_USER_FILE, CfgUtil.UserConfigFilePath).ConfigureAwait(false);
        }

        // Throws exception if loading file in XMLDocument or General UI showing of popup failed 
        private async Task<bool> TryLoadRemoteOptions()
        {
            // Looks for the remote options pointer file first in the folder from
            // GetAppDataPath(false), then in the one from GetAppDataPath(true). When neither
            // exists the method returns false, and the caller uses the local admin file.
            var remoteOptionsPath = Path.Combine(ConfigUtil.GetAppDataPath(false),
                RemoteconfigFileName);
            if (!File.Exists(remoteOptionsPath))
            {
                remoteOptionsPath = Path.Combine(ConfigUtil.GetAppDataPath(true),
                    RemoteconfigFileName);
                if (!File.Exists(remoteOptionsPath))
                {
                    return false;
                }
            }

            try
            {
                var configDoc = new XDocument();
                using (var remoteOptionsStream = new FileStream(remoteOptionsPath, FileMode.Open, FileAccess.Read))
                {
                    // The pointer file is read through a read-only stream that is closed before
                    // any network access starts.
                    configDoc = XDocument.Load(remoteOptionsStream);
                }
                // Only the first /NwbcRemoteOptions/Path element is used; without it the remote
                // mechanism is treated as absent and false is returned.
                var remoteOptionsEle = configDoc.XPathSelectElement(@"/NwbcRemoteOptions/Path");
                if (remoteOptionsEle == null)
                {
                    return false;
                }
                var url = remoteOptionsEle.Value;

                // Caching stays off unless the cacheable attribute equals "true" ignoring case:
                // cacheable="TRUE" enables it, cacheable="yes" does not.
                bool cacheable = false;
                if (remoteOptionsEle.Attribute("cacheable") != null && remoteOptionsEle.Attribute("cacheable").Value.IsSet())
                {
                    cacheable = remoteOptionsEle.Attribute("cacheable").Value.ToLowerInvariant().Equals("true");
                }

                if (url.IsSet())
                {
                    url = url.Trim();
                    try
                    {
                        string lastModified = null;
                        object cachedContent = null;
                        // With caching on, the destination's last-modified value is fetched first
                        // and decides whether the stored cache entry is still current. With
                        // caching off, lastModified stays null and no cache lookup happens.
                        if (cacheable)
                        {
                            // Request header last modified to check if cache entry exists
                            lastModified = await CfgUtil.GetLastModifiedOfDestination(url).ConfigureAwait(false);
                            cachedContent = GetCachedContentOfDestination(url, lastModified);
                        }

                        bool cacheAvailable = cachedContent != null;
                        bool success;
                        string contentString = null;
                        Stream contentStream = null;
                        // A cache hit may hold a string or a stream; the two as-casts set at most
                        // one of them, and the parse step below tries the string first and the
                        // stream second.
                        if (cacheAvailable)
                        {
                            contentString = cachedContent as string;
                            contentStream = cachedContent as Stream;
                            success = true;
                        }
                        else
                        {
                            // Destinations that WebUtil recognises as URLs go through an HTTP
                            // request; anything else is read with DoFileWebRequest.
                            if (WebUtil.IsUrlDestination(url))
                            {
                                using var response = await WebUtil.SendHttpRequestAsync(url).ConfigureAwait(false);
                                success = response.IsSuccessful;
                                contentString = response.ContentString;
                            }
                            else
                            {
                                success = WebUtil.DoFileWebRequest(url, out contentString);
                            }
                        }

                        // Starts as an empty document and is replaced only when content was
                        // obtained; the parse below runs on whichever document results.
                        var optionsDocument = new XDocument();

                        if (success)
                        {
                            if (contentString.IsSet())
                            {
                                optionsDocument = XDocument.Parse(contentString);
                            }
                            else if (contentStream != null)
                            {
                                using (contentStream)
                                {
                                    optionsDocument = XDocument.Load(contentStream);
                                }
                            }
                        }

                        // Remote content is parsed as an admin file, so it sets admin attributes,
                        // commands and browser features. Unlike LoadOptionsFile, there is no root
                        // element check, and OptionsAdminAsXDocument is not set.
                        await ParseOptionsFile(optionsDocument, NwbcOptionsFileType.NWBC_ADMIN_FILE).ConfigureAwait(false);

                        // Add new cache entry
                        if (!cacheAvailable && contentString.IsSet())
                        {
                            // A cache entry is written only for freshly fetched text; content
                            // served from the cache, or stream content, is not written back.
                            // lastModified is null here when the cacheable attribute was not set.
                            CfgUtil.UpdateCache(contentString, url, lastModified, CacheManagerType.Landscape,
                                1, NWBCCacheType.FILE, true, null);
                        }

                        // Returning true stops LoadAndParseOptions from reading the local admin
                        // file.
                        return true;
                    }
                    catch (Exception e)
                    {
                        // Any failure while fetching or parsing the remote content shows an error
                        // and ends the process through ShowMessageBoxAndCloseClient, so the local
                        // admin file is not tried instead.
                        ShowErrorMessageRemoteAccess(url, e);
                    }
                }

                return false;
            }
            catch (Exception e)
            {
                // A failure while reading the pointer file itself also ends the process; the
                // message then names the pointer file path rather than a URL.
                ShowErrorMessageRemoteAccess(remoteOptionsPath, e);
                return false;
            }
        }

        /// <summary>
        /// Returns the cached content for the trimmed path only when the landscape cache manager
        /// reports a cache file for that entry and last-modified value. A null path or no matching
        /// file gives null. The result can be a string or a stream, which TryLoadRemoteOptions
        /// handles.
        /// </summary>
        internal static object GetCachedContentOfDestination(string path, string lastModifiedOfDestination)
        {
            if (path != null)
            {
                path = path.Trim();
                var cacheManager = CacheManagerFactory.GetCacheManager(CacheManagerType.Landscape);
                var cacheEntry = cacheManager.GetCacheEntry(path);
                if (cacheManager.IsCacheFileExistsForEntry(cacheEntry, lastModifiedOfDestination))
                {
                    return cacheManager.GetContent(cacheEntry);
                }
            }

            return null;
        }

        // Throws exception if loading file in XMLDocument or General UI showing of popup failed 
        private async Task LoadOptionsFile(NwbcOptionsFileType type, string filePath)
        {
            // Starts a configuration performance measurement covering end-to-end time and CPU and
            // memory changes; the end of the method stops it.
            var kpiMask = new PerformanceKpiBits();
            kpiMask.Set(PerformanceKpiBits.END_TO_END_RESPONSE_TIME);
            kpiMask.Set(PerformanceKpiBits.CPU_MEMORY_CHANGES);
            PerformanceMeasurement.StartMeasurement(PerformanceMeasurement.MeasurementScenario.Configuration, kpiMask);

            using var footPrint =
                new Footprint<Ambits.Configuration>(@"Loading of " + type + " file from : " + filePath);

            PerformanceMeasurement.LogToMeasurement(PerformanceMeasurement.MeasurementScenario.Configuration,
                                                    $"Get options path: {filePath}");
            var fileName = Path.GetFileName(filePath);
            // A file that does not exist is logged and skipped: no dialog is shown, and the
            // in-memory options stay as they are.
            if (!File.Exists(filePath))
            {
                var textMessage = @"File " + fileName + @" doesn't exist";
                Log.LogException(new FileNotFoundException(textMessage), "Load of options failed");
                return;
            }

            // A user file that exists but cannot be accessed is still loaded, but every options
            // page is then marked read-only.
            if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE) && !CfgUtil.IsFileAccessible(filePath))
            {
                SetAllPagesAsReadOnly();
            }
            try
            {
                var document =
                    XDocument.Load(filePath);
                // The root's local name must be NwbcOptions. Any other root, such as the
                // NwbcRemoteOptions pointer format, raises an exception that the catch below
                // handles.
                if (!document.Root.Name.LocalName.Equals(NwbcTag))
                {
                    throw new Exception("Invalid options file content: root tag name of options file must be \"" +
                                        NwbcTag + "\" but actual root tag name is \"" + document.Root.Name + "\"");
                }
                await ParseOptionsFile(document, type).ConfigureAwait(false);

                PerformanceMeasurement.LogToMeasurement(PerformanceMeasurement.MeasurementScenario.Configuration,
                                       $"Get options path: {filePath}");

                if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE))
                {
                    // The loaded user document is kept and later edited in place and saved by
                    // Save, so elements this class does not know about survive a round trip.
                    OptionsUserAsXDocument = document;
                }
                else if (type.Equals(NwbcOptionsFileType.NWBC_ADMIN_FILE))
                {
                    OptionsAdminAsXDocument = document;
                }
            }
            catch (Exception e)
            {
                // Errors in the user file offer OK or Cancel, and Cancel ends the process. Errors
                // in the admin file show a message and always end the process, because closeClient
                // is true.
                Log.LogException(e, "Loading of NWBC options failed!");
                var title = Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
                if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE))
                {
                    var message = Translation.Get(NwbcTextID.SH_LOAD_FILE_FAILED, filePath, e.Message);
                    ShowMessageBoxOkCancel(title, message);
                }
                else
                {
                    var message = Translation.Get(NwbcTextID.SH_LOAD_FILE_FAILED, filePath, e.Message);
                    Log.Error(message);
                    ShowMessageBoxAndCloseClient(message, title, true);
                }
                

            }

            PerformanceMeasurement.StopMeasurement(PerformanceMeasurement.MeasurementScenario.Configuration);

        }

        /// <summary>
        /// The user document that all write methods change. It is null until a user file is loaded;
        /// in that case the write helpers create a new one.
        /// </summary>
        private static XDocument OptionsUserAsXDocument { get; set; }

        private static XDocument OptionsAdminAsXDocument { get; set; }


        /// <summary>
        /// Parses one options document: commands for admin and user files, browser features for
        /// admin files only, then the ChromiumSettings and SingleOptions sections for every type.
        /// Each section goes into a freshly made object, and only for the user file do those
        /// objects replace _chromiumSettingsByUser and _singleOptionsByUser; for other types the
        /// values matter only through side effects such as the admin attribute table. An exception
        /// the helpers do not handle leads to an OK/Cancel dialog.
        /// </summary>
        internal async Task ParseOptionsFile(XDocument document, NwbcOptionsFileType type)
        {
            using var footPrint = new Footprint<Ambits.Configuration>(null, type);
            try
            {
                var configDoc = document;
                var singleSettings = new CfgSingleOptions(true);


                // Commands are read from admin and user documents only; other file types skip
                // them.
                if (type.Equals(NwbcOptionsFileType.NWBC_ADMIN_FILE)
                    || type.Equals(NwbcOptionsFileType.NWBC_USER_FILE))
                {
                    var commands =
                        configDoc.XPathSelectElements(CommandsTag);
                    if (commands.IsAny())
                    {
                        ParseCommandsAndAddToCache(commands,
                            type.Equals(NwbcOptionsFileType.NWBC_ADMIN_FILE));
                    }
                }

                // Browser features come only from admin documents; a WebbrowserFeatures section in
                // a user file is ignored.
                if (type.Equals(NwbcOptionsFileType.NWBC_ADMIN_FILE))
                {
                    var webbrowserFeatures =
                        configDoc.XPathSelectElements(WebbrowserFeaturesTag);
                    if (webbrowserFeatures.IsAny())
                    {
                        ParseWebbrowserFeatures(webbrowserFeatures);
                    }
                }

                // A new default object on each call, so the user's ChromiumSettings never keep
                // values from an earlier user load.
                var chromiumSettings = new CfgChromiumSettings(true);

                var chromiumSettingsNodes = configDoc.XPathSelectElements(ChromiumSettingsTagFull);

                if (chromiumSettingsNodes.IsAny())
                {
                    ParseChromiumSettings(type, chromiumSettings, chromiumSettingsNodes);
                }

                // Assigned even when the section is absent, so a user file without
                // ChromiumSettings resets the live settings to defaults.
                if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE))
                {
                    _chromiumSettingsByUser = chromiumSettings;
                }

                var singleSettingsNodes =
                    configDoc.XPathSelectElements(NewSinglesettingsTag);
                if (singleSettingsNodes.IsAny())
                {
                    await ParseSingleOptions(type, singleSettings, singleSettingsNodes).ConfigureAwait(false);
                }

                // Also runs when the user file has no SingleOptions section; the live options then
                // become defaults, and the registry alignment inside ParseSingleOptions does not
                // run for this object.
                if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE))
                {
                    _singleOptionsByUser = singleSettings;
                }
                
            }
            catch (Exception e)
            {
                // The dialog names the document's BaseUri, which depends on how the document was
                // loaded. Cancel ends the process, as in ShowMessageBoxOkCancel.
                Log.Verbose(e, "Loading of NWBC options failed!");
                var title = Translation.Get(NwbcTextID.SH_APP_UNEXPECTED_ERROR_TITLE);
                var fileName = document != null
                    ? document.BaseUri
                    : "File path is undefined";
                var message = Translation.Get(NwbcTextID.SH_LOAD_FILE_FAILED, fileName, e.Message);
                ShowMessageBoxOkCancel(title, message);
            }
        }

        /// <summary>
        /// Applies each child of every WebbrowserFeatures element to the shared _webbrowserFeature,
        /// matching element names regardless of case. A failure on one child is logged and parsing
        /// goes on with the next; unknown names only produce a warning. Features the document does
        /// not name keep the values the shared object already held.
        /// </summary>
        internal void ParseWebbrowserFeatures(IEnumerable<XElement> webbrowserFeatures)
        {
            using var footPrint =
                new Footprint<Ambits.Configuration>();
            foreach (var child in webbrowserFeatures)
            {
                var nodeList = child.Elements();
                foreach (XElement queryItem in nodeList)
                {
                    try
                    {
                        // Lowercasing makes <EnableGpuRendering> and <enablegpurendering>
                        // equivalent.
                        switch (queryItem.Name.LocalName.ToLowerInvariant())
                        {
                            case "enablescripturlmitigation":
                                _webbrowserFeature.EnableScriptUrlMitigation = queryItem.Value.ToBool();
                                break;
                            case "enablegpurendering":
                                _webbrowserFeature.EnableGpuRendering = queryItem.Value.ToBool();
                                break;
                            case "enablewebcontrolvisuals":
                                _webbrowserFeature.EnableWebControlVisuals = queryItem.Value.ToBool();
                                break;
                            case "enablelegacyinputmodel":
                                _webbrowserFeature.EnableLegacyInputModel = queryItem.Value.ToBool();
                                break;
                            case "enablehighdpirendering":
                                _webbrowserFeature.EnableHighDPIRendering = queryItem.Value.ToBool();
                                break;
                            case "useoriginaluseragentforstandardmodes":
                                _webbrowserFeature.UseOriginalUserAgentForStandardmodes = queryItem.Value.ToBool();
                                break;
                            case "ignorecertificateerrorsintrustedzone":
                                _webbrowserFeature.IgnoreCertificateErrorsInTrustedZone = queryItem.Value.ToBool();
                                break;
                            case "dumponabortedfontdownload":
                                _webbrowserFeature.DumpOnAbortedFontDownload = queryItem.Value.ToBool();
                                break;
                            case "preconnectcrosssites":
                                _webbrowserFeature.PreconnectCrossSites = queryItem.Value.ToBool();
                                break;
                            case "uiblockedtimeout":
                                // A non-numeric value skips this child through continue and keeps
                                // the previous timeout: "abc" is ignored, "30" sets 30.
                                if (!int.TryParse(queryItem.Value, out int uiBlockedTimeout)) continue;
                                _webbrowserFeature.UiBlockedTimeout = uiBlockedTimeout;
                                break;
                            case "reusablebrowserpoolsize":
                                if (!int.TryParse(queryItem.Value, out int reusableBrowserPool)) continue;
                                _webbrowserFeature.ReusableBrowserPoolSize = reusableBrowserPool;
                                break;
                            case "enablebrowseremulation":
                                // Accepts the older boolean form: a value ToBool reads as true
                                // maps to Edge, and one it reads as false maps to None. Any other
                                // text is parsed case-sensitively as an NwbcBrowserEmulationModeID
                                // member; text that fails to parse throws into the catch below and
                                // is logged.
                                var valueAssignedLegacy = queryItem.Value.ToBool();
                                if (valueAssignedLegacy.HasValue)
                                {
                                    _webbrowserFeature.BrowserEmulationMode =
                                        valueAssignedLegacy.Value
                                            ? NwbcBrowserEmulationModeID.Edge
                                            : NwbcBrowserEmulationModeID.None;
                                }
                                else
                                {
                                    _webbrowserFeature.BrowserEmulationMode =
                                        (NwbcBrowserEmulationModeID)Enum.Parse(typeof(NwbcBrowserEmulationModeID),
                                            queryItem.Value);
                                }

                                break;
                            default:
                                Log.Warn("Parameter :" + queryItem.Name.LocalName +
                                         " couldn't be assigned to webbrowser features");
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, @"Exception while parsing webbrowser features");
                    }
                }
            }
        }

        /// <summary>
        /// Reads ChromiumSettings children into the given object. For user files, a child is
        /// skipped unless the matching CfgChromiumSettings member carries the
        /// can-be-changed-by-user attribute. For admin files every child is read, and each accepted
        /// value also goes to ParseSingleOptionAttributes, so admin Final and Visible flags are
        /// recorded. Errors on a child are logged, and the loop moves on.
        /// </summary>
        internal void ParseChromiumSettings(NwbcOptionsFileType type, CfgChromiumSettings chromiumSettings, IEnumerable<XElement> chromiumSettingsNodes)
        {
            using var footPrint = new Footprint<Ambits.Configuration>();

            foreach (var chromiumSettingsNode in chromiumSettingsNodes)
            {
                var nodeList = chromiumSettingsNode.Elements();
                foreach (XElement queryItem in nodeList)
                {
                    try
                    {

                        // The member lookup in CanValueBeChangedByUserOptions is case-sensitive
                        // while the switch below is not, so in a user file <disablegpu> is skipped
                        // while <DisableGPU> is read.
                        if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE)
                            && !CanValueBeChangedByUserOptions<CfgChromiumSettings>(queryItem))
                        {
                            continue;
                        }

                        // Each value is assigned before its attributes are recorded, so the admin
                        // table receives the already converted value.
                        switch (queryItem.Name.LocalName.ToLowerInvariant())
                        {
                            case "enablepermonitordpi":
                                chromiumSettings.EnablePerMonitorDpi = queryItem.Value.ToBool();
                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_PER_MONITOR_DPI,
                                    type,
                                    chromiumSettings.EnablePerMonitorDpi
                                );
                                break;
                            case "winhttpproxyresolver":
                                chromiumSettings.WinHttpProxyResolver = queryItem.Value.ToBool();
                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_WINHTTP_PROXY_RESOLVER,
                                    type,
                                    chromiumSettings.WinHttpProxyResolver
                                );
                                break;
                            case "certificateerrorhandling":
                                // TryParse accepts member names in any letter case and also
                                // numeric text. IsDefined then rejects numbers that match no
                                // member (for example "99" when no member has that value), and
                                // such entries are skipped through continue without recording
                                // attributes.
                                if (!Enum.TryParse(queryItem.Value, ignoreCase: true, out CertificateErrorMode parsedCertificateErrorHandling) ||
                                    !Enum.IsDefined(typeof(CertificateErrorMode), parsedCertificateErrorHandling))
                                {
                                    continue;
                                }

                                chromiumSettings.CertificateErrorHandling = parsedCertificateErrorHandling;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_CERTIFICATE_ERROR_HANDLING,
                                    type,
                                    chromiumSettings.CertificateErrorHandling
                                );
                                break;
                            case "downloadpath":
                                chromiumSettings.DownloadPath = queryItem.Value;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_DOWNLOADPATH,
                                    type,
                                    chromiumSettings.DownloadPath
                                );
                                break;
                            case "askforfilelocationbeforedownload":
                                chromiumSettings.AskForFileLocationBeforeDownload = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_ASK_FOR_FILELOCATION_BEFORE_DOWNLOAD,
                                    type,
                                    chromiumSettings.AskForFileLocationBeforeDownload
                                );
                                break;
                            case "uselocalcache":
                                chromiumSettings.UseLocalCache = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_USE_LOCAL_CACHE,
                                    type,
                                    chromiumSettings.UseLocalCache
                                );
                                break;
                            case "disablegpu":
                                chromiumSettings.DisableGPU = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_DISABLE_GPU,
                                    type,
                                    chromiumSettings.DisableGPU
                                );
                                break;
                            case "tlsversionmin":
                                chromiumSettings.TLSVersionMin = queryItem.Value;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_TLS_VERSION_MIN,
                                    type,
                                    chromiumSettings.TLSVersionMin
                                );
                                break;
                            case "tlsversionmax":
                                chromiumSettings.TLSVersionMax = queryItem.Value;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_TLS_VERSION_MAX,
                                    type,
                                    chromiumSettings.TLSVersionMax
                                );
                                break;
                            case "rendererstartupdialog":
                                chromiumSettings.RendererStartupDialog = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_RENDERER_STARTUP_DIALOG,
                                    type,
                                    chromiumSettings.RendererStartupDialog
                                );
                                break;
                            case "showimages":
                                chromiumSettings.ShowImages = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_SHOW_IMAGES,
                                    type,
                                    chromiumSettings.ShowImages
                                );
                                break;
                            case "allowimagesforurls":
                                // Comma-separated list with each entry trimmed: "a.example,
                                // b.example" becomes ["a.example", "b.example"]. An empty value
                                // yields a one-element array holding an empty string.
                                var allowImagesUrls = queryItem.Value.Split(',');
                                for (int i = 0; i < allowImagesUrls.Length; i++)
                                {
                                    allowImagesUrls[i] = allowImagesUrls[i].Trim();
                                }
                                chromiumSettings.AllowImagesForUrls = allowImagesUrls;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_IMAGES_WHITELIST,
                                    type,
                                    chromiumSettings.AllowImagesForUrls
                                );
                                break;
                            case "enablejavascript":
                                chromiumSettings.EnableJavascript = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_JAVASCRIPT,
                                    type,
                                    chromiumSettings.EnableJavascript
                                );
                                break;
                            case "enablejavascriptforurls":
                                var enableJavascriptUrls = queryItem.Value.Split(',');
                                for (int i = 0; i < enableJavascriptUrls.Length; i++)
                                {
                                    enableJavascriptUrls[i] = enableJavascriptUrls[i].Trim();
                                }
                                chromiumSettings.EnableJavascriptForUrls = enableJavascriptUrls;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_JAVASCRIPT_WHITELIST,
                                    type,
                                    chromiumSettings.EnableJavascriptForUrls
                                );
                                break;
                            case "commandlineargs":
                                // Splits only at the first comma, so "--flag, a,b" gives the
                                // argument "--flag" and the value "a,b". Text without a comma is
                                // skipped.
                                var argumentPair = queryItem.Value.Split(new[] {','}, 2);
                                if (argumentPair.Length < 2) continue;

                                var arg = argumentPair[0].Trim();
                                var argValue = argumentPair[1].Trim();
                                // The dictionary is created on first use and shared by all
                                // commandlineargs children of this document, so several children
                                // add several arguments.
                                if (chromiumSettings.CommandLineArgs == null)
                                {
                                    chromiumSettings.CommandLineArgs = new StringDictionary();
                                }

                                // StringDictionary keys are case-insensitive, and Add throws for a
                                // repeated key. A second entry for the same argument is therefore
                                // logged by the catch and dropped.
                                chromiumSettings.CommandLineArgs.Add(arg, argValue);
                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_COMMAND_LINE_ARGS,
                                    type,
                                    chromiumSettings.CommandLineArgs
                                );
                                break;
                            case "injectextjscode":
                                chromiumSettings.InjectExtJsCode = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_INJECT_EXT_JS_CODE,
                                    type,
                                    chromiumSettings.InjectExtJsCode
                                );
                                break;
                            case "traceresponsefilter":
                                chromiumSettings.TraceResponseFilter = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_TRACE_RESPONSE_FILTER,
                                    type,
                                    chromiumSettings.TraceResponseFilter
                                );
                                break;
                            case "enablefileexecutionafterdownload":
                                chromiumSettings.EnableFileExecutionAfterDownload = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_FILE_EXECUTION_AFTER_DOWNLOAD,
                                    type,
                                    chromiumSettings.EnableFileExecutionAfterDownload
                                );
                                break;
                            case "enablefileexecutionforextensions":
                                var executableFileExtensions = queryItem.Value.Split(',');
                                for (int i = 0; i < executableFileExtensions.Length; i++)
                                {
                                    executableFileExtensions[i] = executableFileExtensions[i].Trim();
                                }
                                chromiumSettings.EnableFileExecutionForExtensions = executableFileExtensions;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_FILE_EXECUTION_WHITELIST,
                                    type,
                                    chromiumSettings.EnableFileExecutionForExtensions
                                );
                                break;
                            case "exposewindowexternalinsameoriginsubframes":
                                chromiumSettings.ExposeWindowExternalInSameOriginSubFrames = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_EXPOSE_WINDOW_EXTERNAL_IN_SAME_ORIGIN_SUBFRAMES,
                                    type,
                                    chromiumSettings.ExposeWindowExternalInSameOriginSubFrames
                                );
                                break;
                            case "activateadvancedtrace":
                                chromiumSettings.ActivateAdvancedTrace = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_ACTIVATE_ADVANCED_TRACE,
                                    type,
                                    chromiumSettings.ActivateAdvancedTrace
                                );
                                break;
                            case "enablelegacychromiumunloadhandling":
                                chromiumSettings.EnableLegacyChromiumUnloadHandling = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_LEGACY_UNLOAD_HANDLING,
                                    type,
                                    chromiumSettings.EnableLegacyChromiumUnloadHandling
                                );
                                break;
                            case "disablesamesitecookiepolicy":
                                chromiumSettings.DisableSameSiteCookiePolicy = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_DISABLE_SAME_SITE_COOKIE_POLICY,
                                    type,
                                    chromiumSettings.DisableSameSiteCookiePolicy
                                );
                                break;
                            case "forcerendereraccessibility":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out FeatureState parsedForceRendererAccessibility) ||
                                    !Enum.IsDefined(typeof(FeatureState), parsedForceRendererAccessibility))
                                {
                                    continue;
                                }

                                chromiumSettings.ForceRendererAccessibility = parsedForceRendererAccessibility;

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_FORCE_RENDERER_ACCESSIBILITY,
                                    type,
                                    chromiumSettings.ForceRendererAccessibility
                                );
                                break;
                            case "securedllloadingforchromium":
                                chromiumSettings.SecureDllLoadingForChromium = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                    queryItem
                                    , CfgEnums.NWBC_PROPERTY_CHROMIUM_SECURE_DLL_LOADING
                                    , type
                                    , chromiumSettings.SecureDllLoadingForChromium
                                );
                                break;
                            case "activatedynamicencoding":
                                chromiumSettings.ActivateDynamicEncoding = queryItem.Value.ToBool();

                                ParseSingleOptionAttributes(
                                     queryItem,
                                     CfgEnums.NWBC_PROPERTY_CHROMIUM_ACTIVATE_DYNAMIC_ENCODING,
                                     type,
                                     chromiumSettings.ActivateDynamicEncoding
                                 );
                                break;
                            case "parallelcachemode":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase: true, out ChromiumParallelCacheMode parsedParallelCacheMode) ||
                                    !Enum.IsDefined(typeof(ChromiumParallelCacheMode), parsedParallelCacheMode))
                                {
                                    continue;
                                }

                                chromiumSettings.ParallelCacheMode = parsedParallelCacheMode;

                                ParseSingleOptionAttributes(
                                    queryItem
                                    , CfgEnums.NWBC_PROPERTY_CHROMIUM_PARALLEL_CACHE_MODE
                                    , type
                                    , chromiumSettings.ParallelCacheMode
                                );
                                break;
                            case "storagequotalimit":
                                // A non-numeric limit keeps the previous value, but the attributes
                                // are still recorded with that unchanged value.
                                if (int.TryParse(queryItem.Value, out int quotaLimit))
                                {
                                    chromiumSettings.StorageQuotaLimit = quotaLimit;
                                }

                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_CHROMIUM_STORAGE_QUOTA_LIMIT,
                                    type,
                                    chromiumSettings.StorageQuotaLimit
                                );
                                break;
                            default:
                                // Unknown names are logged as warnings and otherwise ignored.
                                Log<Ambits.Configuration>.Warn("Parameter :" + queryItem.Name.LocalName +
                                         " couldn't be assigned to chromium settings");
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Log<Ambits.Configuration>.LogException(e, @"Exception while parsing chromium settings");
                    }
                }
            }
        }

        // Exception is handled both locally and causes popup to be shown
        internal void ParseCommandsAndAddToCache(IEnumerable<XElement> commands, bool isAdminCommand = false)
        {
            // Parses each NwbcCommand element into a new CfgCommand and uses it to replace the
            // cached entry with the same ID. Commands whose ID is not already cached, for example
            // one that is not among the defaults, are dropped. Admin commands also set the default
            // gesture that user commands fall back on. Parse errors are logged per child.
            using var footPrint =
                new Footprint<Ambits.Configuration>();
            foreach (var child in commands)
            {
                var command = new CfgCommand(true);
                var nodeList = child.Elements();
                foreach (XElement queryItem in nodeList)
                {
                    try
                    {
                        switch (queryItem.Name.LocalName.ToLowerInvariant())
                        {
                            case "guid":
                                command.GUID = queryItem.Value;
                                break;
                            case "final":
                                command.Final = queryItem.Value.ToBool(false);
                                break;
                            case "id":
                                command.ID = queryItem.Value;
                                break;
                            case "modifierkeys":
                                command.ModifierKeys = SplitToKeys(queryItem.Value);
                                break;
                            case "key":
                                command.Key = ConvertStringToKey(queryItem.Value);
                                break;
                            default:
                                Log<Ambits.Configuration>.Warn("Parameter :" + queryItem.Name.LocalName +
                                         " couldn't be assigned to shortcut commands");
                                break;
                        }
                        // Runs after every child, so the default gesture is rebuilt each time and
                        // ends up reflecting both Key and ModifierKeys in any element order. With
                        // <Key>F5</Key> before <ModifierKeys>Ctrl</ModifierKeys>, the first pass
                        // builds F5 alone and the second replaces it with Ctrl+F5.
                        if (command.Key != Key.None && isAdminCommand)
                        {
                            command.DefaultKeyGesture = new KeyGesture(
                                command.Key,
                                command.ModifierKeys,
                                KeyboardMapping.GetTranslatedKeyGesture(command.Key,command.ModifierKeys));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, @"Exception while parsing of shortcut commands");
                    }
                }

                // Only IDs already present, from the defaults or an earlier file in this load, are
                // replaced.
                if (CachedCommands.ContainsKey(command.ID))
                {
                    // A command with no modifiers or no key is ignored unless its key is one of F1
                    // to F24. Refresh as F5 with no modifier is kept, while a bare letter key such
                    // as A is skipped.
                    if (command.ModifierKeys.Equals(ModifierKeys.None) || command.Key.Equals(Key.None))
                    {
                        if (!IsFunctionKeySelected(command.Key))
                        {
                            continue;
                        }
                    }
                    // A user entry without its own default gesture takes the one the cached entry
                    // holds, so GetDefaultKeyGestureById still reports that gesture after the user
                    // override.
                    if (!isAdminCommand && command.DefaultKeyGesture == null)
                    {
                        command.DefaultKeyGesture = CachedCommands[command.ID].DefaultKeyGesture;
                    }

                    // Replacing the whole entry means fields the file does not set take the values
                    // of a fresh CfgCommand(true), not those of the previous entry; the inherited
                    // default gesture is the only exception.
                    CachedCommands[command.ID] = command; //replace default option by user option
                    Log.Verbose("Following shortcut command was replaced by admin config file: " +
                                command.ID +
                                ", with key: " + command.Key + " and modifier keys: " + command.ModifierKeys);
                }
            }
        }

        /// <summary>
        /// Relies on F1 through F24 being consecutive members of the WPF Key enum, so the range
        /// test matches exactly the function keys.
        /// </summary>
        private bool IsFunctionKeySelected(Key key)
        {
            if (key >= Key.F1 && key <= Key.F24)
            {
                return true;
            }

            return false;
        }

        //Exception is handled locally
        private static Key ConvertStringToKey(string keyAsString)
        {
            // Uses the WPF KeyConverter, so names such as "F5" or "Tab" convert. A
            // NotSupportedException or a null result gives Key.None; other exceptions reach the
            // caller's per-child catch.
            var keyConverter = new KeyConverter();
            try
            {
                var key = keyConverter.ConvertFromString(keyAsString);
                if (key != null)
                {
                    return (Key) key;
                }

                return Key.None;
            }
            catch (NotSupportedException e)
            {
                Log.LogException(e, @"Not able to convert following string to key: " + keyAsString);
                return Key.None;
            }
        }

        /// <summary>
        /// Built-in shortcuts keyed by command ID. Options files can only replace these IDs,
        /// because ParseCommandsAndAddToCache ignores unknown ones. Key.D0 to D3 are the digit keys
        /// of the main keyboard, so FocusTabs is Alt+0.
        /// </summary>
        internal Dictionary<string, CfgCommand> BuildDefaultCommandList()
        {
            var dictionary = new Dictionary<string, CfgCommand>
            {
                {CommandIds.FocusSpeedBar, new CfgCommand(CommandIds.FocusSpeedBar, Key.L, ModifierKeys.Control | ModifierKeys.Alt)},
                {CommandIds.CloseCurrentTab, new CfgCommand(CommandIds.CloseCurrentTab, Key.W, ModifierKeys.Control)},
                {CommandIds.OpenNewTab, new CfgCommand(CommandIds.OpenNewTab, Key.T, ModifierKeys.Control)},
                {CommandIds.Refresh, new CfgCommand(CommandIds.Refresh, Key.F5, ModifierKeys.None)},
                {CommandIds.NewWindow, new CfgCommand(CommandIds.NewWindow, Key.N, ModifierKeys.Control)},
                {CommandIds.Favorites, new CfgCommand(CommandIds.Favorites, Key.I, ModifierKeys.Control | ModifierKeys.Shift)},
                {CommandIds.Navipanel, new CfgCommand(CommandIds.Navipanel, Key.N, ModifierKeys.Control | ModifierKeys.Shift)},
                {CommandIds.Sidepanel, new CfgCommand(CommandIds.Sidepanel, Key.P, ModifierKeys.Control | ModifierKeys.Shift)},
                {CommandIds.FullScreen, new CfgCommand(CommandIds.FullScreen, Key.F11, ModifierKeys.Control | ModifierKeys.Alt)},
                {CommandIds.StretchScreen, new CfgCommand(CommandIds.StretchScreen, Key.F11, ModifierKeys.Control | ModifierKeys.Alt | ModifierKeys.Shift)},
                {CommandIds.FocusNextGroup, new CfgCommand(CommandIds.FocusNextGroup, Key.F6, ModifierKeys.None)},
                {CommandIds.FocusPreviousGroup, new CfgCommand(CommandIds.FocusPreviousGroup, Key.F6, ModifierKeys.Shift)},
                {CommandIds.FocusMenu, new CfgCommand(CommandIds.FocusMenu, Key.M, ModifierKeys.Control | ModifierKeys.Alt)},
                {CommandIds.FocusTabs, new CfgCommand(CommandIds.FocusTabs, Key.D0, ModifierKeys.Alt)},
                {CommandIds.FocusLeftPanel, new CfgCommand(CommandIds.FocusLeftPanel, Key.D1, ModifierKeys.Alt)},
                {CommandIds.FocusMainCanvas, new CfgCommand(CommandIds.FocusMainCanvas, Key.D2, ModifierKeys.Alt)},
                {CommandIds.FocusSidepanel, new CfgCommand(CommandIds.FocusSidepanel, Key.D3, ModifierKeys.Alt)},
                {CommandIds.ShowShortCuts, new CfgCommand(CommandIds.ShowShortCuts, Key.K, ModifierKeys.Control | ModifierKeys.Alt)},
                {CommandIds.DOMExplorer, new CfgCommand(CommandIds.DOMExplorer, Key.F12, ModifierKeys.None)},
                {CommandIds.MoveCurrentTabLeft, new CfgCommand(CommandIds.MoveCurrentTabLeft, Key.Left, ModifierKeys.Control)},
                {CommandIds.MoveCurrentTabRight, new CfgCommand(CommandIds.MoveCurrentTabRight, Key.Right, ModifierKeys.Control)},
                {CommandIds.RefreshSidePanel, new CfgCommand(CommandIds.RefreshSidePanel, Key.R, ModifierKeys.Control)},
                {CommandIds.DisconnectSidePanel, new CfgCommand(CommandIds.DisconnectSidePanel, Key.D, ModifierKeys.Control)},
                {CommandIds.ReconnectSidePanel, new CfgCommand(CommandIds.ReconnectSidePanel, Key.D, ModifierKeys.Control | ModifierKeys.Shift)},
                {CommandIds.SelectNexTab, new CfgCommand(CommandIds.SelectNexTab, Key.Tab, ModifierKeys.Control)},
                {CommandIds.SelectPreviousTab, new CfgCommand(CommandIds.SelectPreviousTab, Key.Tab, ModifierKeys.Control | ModifierKeys.Shift)},
                {CommandIds.NavigateBackwards, new CfgCommand(CommandIds.NavigateBackwards, Key.Left, ModifierKeys.Alt)},
                {CommandIds.OpenFind, new CfgCommand(CommandIds.OpenFind, Key.F, ModifierKeys.Control)},
                {CommandIds.OpenDownloadsPanel, new CfgCommand(CommandIds.OpenDownloadsPanel, Key.J, ModifierKeys.Control)}
            };

            // Logged as one verbose message listing every default, one line per command.
            var logMessage = " Following shortcut commands were added to the cache:";

            foreach (var pair in dictionary)
            {
                logMessage += "\n" +
                              "      ID: " + pair.Key + ", with key: " + pair.Value.Key + " and modifier keys: " + pair.Value.ModifierKeys;
            }
            Log<Ambits.Configuration>.Verbose(logMessage);
            return dictionary;
        }

        /// <summary>
        /// Turns a comma list such as "Ctrl, Shift" into Control|Shift. Each item is normalised by
        /// ValidateKeyString, parsed as a ModifierKeys name, and the results are OR-ed together.
        /// Unrecognised items such as "Meta" are logged and ignored, and an empty string yields
        /// None.
        /// </summary>
        private static ModifierKeys SplitToKeys(string keysSeparatedByComma)
        {
            var keys = ModifierKeys.None;
            var stringKeys = keysSeparatedByComma.Split(',');
            var modifierKeys = new List<ModifierKeys>();
            foreach (var stringKey in stringKeys)
            {
                try
                {
                    var key = ValidateKeyString(stringKey);
                    // This Enum.Parse is case-sensitive, which is why ValidateKeyString returns
                    // capitalised member names.
                    modifierKeys.Add((ModifierKeys) Enum.Parse(typeof(ModifierKeys), key));
                }
                catch (Exception)
                {
                    Log.Warn("No corresponding modifier key found for value: " + stringKey);
                }
            }

            foreach (var modifierKey in modifierKeys)
            {
                keys = keys | modifierKey;
            }

            return keys;
        }

        /// <summary>
        /// Removes spaces and lowercases the text, then maps known aliases to ModifierKeys member
        /// names: "CTRL" and "Control" both give "Control", and "" gives "None". Any other text
        /// comes back lowercased and so fails the case-sensitive parse in SplitToKeys.
        /// </summary>
        private static string ValidateKeyString(string keyAsString)
        {
            var trimmedLowcaseString = keyAsString.Replace(" ", string.Empty).ToLowerInvariant();
            if (trimmedLowcaseString.Equals("ctrl") || trimmedLowcaseString.Equals("control")) return "Control";
            if (trimmedLowcaseString.Equals("alt")) return "Alt";
            if (trimmedLowcaseString.Equals("shift")) return "Shift";
            if (trimmedLowcaseString.Equals("windows")) return "Windows";
            if (trimmedLowcaseString.Equals("") || trimmedLowcaseString.Equals("none")) return "None";
            // https://msdn.microsoft.com/en-us/library/system.windows.input.modifierkeys(v=vs.110).aspx

            return trimmedLowcaseString;
        }

        /// <summary>
        /// Reads the SingleOptions children into singleSettings. Known names get their own
        /// conversion and validation, and every other name is matched to a public CfgSingleOptions
        /// property by reflection. For user files, children whose member lacks the
        /// can-be-changed-by-user attribute are skipped. After all children, registry and
        /// environment values are aligned onto the same object; errors are logged per child.
        /// </summary>
        private async Task ParseSingleOptions(NwbcOptionsFileType type, CfgSingleOptions singleSettings, IEnumerable<XElement> singleSettingsNodes)
        {
            using var footPrint = new Footprint<Ambits.Configuration>();
            
            
            foreach (var singleSettingsNode in singleSettingsNodes)
            {
                var nodeList = singleSettingsNode.Elements();
                foreach (XElement queryItem in nodeList)
                {
                    
                    try
                    {
                        // The member lookup is case-sensitive, so a user-file <final> finds no
                        // member (the property is Final) and is skipped.
                        if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE) && !CanValueBeChangedByUserOptions<CfgSingleOptions>(queryItem))
                        {
                            continue;
                        }

                        // Sets the global WinInet switch immediately. The element then also
                        // reaches the switch below, whose default branch sets a CfgSingleOptions
                        // property of the same name if one exists.
                        if (queryItem.Name.LocalName == "UseWinInetApiForHttpRequests")
                        {
                            WebUtil.UseWinInet = "true".Equals(
                                queryItem.Value,
                                StringComparison.InvariantCultureIgnoreCase);
                        }

                        // handle properties from NWBC namespace/section
                        switch ((queryItem.Name.LocalName))
                        {
                            case "GUID":
                                singleSettings.GUID = queryItem.Value;
                                break;
                            case "final":
                            case "Final":
                                singleSettings.Final = queryItem.Value.ToBool(false);
                                break;
                            case "Theme":
                                singleSettings.Theme = queryItem.Value;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME, type, singleSettings.Theme);
                                break;
                            case "Fontsize":
                                // An empty Fontsize clears the value to null. Otherwise the text
                                // is read with the invariant culture, so "12.5" gives 12.5 on
                                // every system locale, and text that is not a number throws into
                                // the catch and is logged.
                                if (queryItem.Value.Equals(""))
                                {
                                    singleSettings.Fontsize = null;
                                }
                                else
                                {
                                    singleSettings.Fontsize = Convert.ToDouble(queryItem.Value, CultureInfo.InvariantCulture);
                                }

                                ParseSingleOptionAttributes(queryItem,
                                    CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE, type, singleSettings.Fontsize);
                                break;
                            case "CanvasFontSize":
                                // Same name-or-number parse with a membership check as in
                                // ParseChromiumSettings; invalid values keep the previous value
                                // and record no admin attributes.
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out NwbcCanvasFontSize parsedCanvasFontSize) ||
                                    !Enum.IsDefined(typeof(NwbcCanvasFontSize), parsedCanvasFontSize))
                                {
                                    continue;
                                }

                                singleSettings.CanvasFontSize = parsedCanvasFontSize;
                                ParseSingleOptionAttributes(queryItem,
                                    CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE, type, singleSettings.CanvasFontSize);
                                break;
                            case "WindowDecoration":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out NwbcWindowDecoration parsedTitlebarStyle) ||
                                    !Enum.IsDefined(typeof(NwbcWindowDecoration), parsedTitlebarStyle))
                                {
                                    continue;
                                }

                                singleSettings.WindowDecoration = parsedTitlebarStyle;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_SHELL_WINDOW_DECORATION, type, singleSettings.WindowDecoration);
                                break;
                            case "TraceLevel":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out NwbcTraceLevelID parsedNwbcTraceLevelID) ||
                                    !Enum.IsDefined(typeof(NwbcTraceLevelID), parsedNwbcTraceLevelID))
                                {
                                    continue;
                                }

                                singleSettings.TraceLevel = parsedNwbcTraceLevelID;

                                ParseSingleOptionAttributes(queryItem,
                                    CfgEnums.NWBC_PROPERTY_RT_GLOBAL_TRACE_LEVEL, type, singleSettings.TraceLevel);
                                break;
                            case "RecentsSavingMode":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out RecentsMode parsedRecentsMode) ||
                                    !Enum.IsDefined(typeof(RecentsMode), parsedRecentsMode))
                                {
                                    continue;
                                }
                                singleSettings.RecentsSavingMode = parsedRecentsMode;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_RECENTS_SAVING_MODE, type, singleSettings.RecentsSavingMode); 
                                break;
                            case "TraceNotificationMode":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out NotificationsMode parsedNotificationsMode) ||
                                    !Enum.IsDefined(typeof(NotificationsMode), parsedNotificationsMode))
                                {
                                    continue;
                                }

                                singleSettings.TraceNotificationMode = parsedNotificationsMode;

                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_TRACE_NOTIFICATION, type,
                                    singleSettings.TraceNotificationMode);
                                break;

                            case "EntryPage":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase:true, out NwbcEntryPage parsedNwbcEntryPage) ||
                                    !Enum.IsDefined(typeof(NwbcEntryPage), parsedNwbcEntryPage))
                                {
                                    continue;
                                }
                                singleSettings.EntryPage = parsedNwbcEntryPage;
                                ParseSingleOptionAttributes(
                                    queryItem, 
                                    CfgEnums.NWBC_PROPERTY_SHELL_LOGON_ENTRY_PAGE, 
                                    type, 
                                    singleSettings.EntryPage
                                );
                                break;

                            case "DefaultBrowserControl":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase: true, out BrowserType parsedDefaultBrowserControl) ||
                                    !Enum.IsDefined(typeof(BrowserType), parsedDefaultBrowserControl))
                                {
                                    continue;
                                }

                                singleSettings.DefaultBrowserControl = parsedDefaultBrowserControl;
                                ParseSingleOptionAttributes(
                                    queryItem,
                                    CfgEnums.NWBC_PROPERTY_DEFAULT_BROWSER_CONTROL,
                                    type,
                                    singleSettings.DefaultBrowserControl
                                );
                                break;
                            case "VisibilityAdminConnectionConfigurationFile":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase: true, out NwbcDialogFieldsVisibilityMode parsedVisibilityAdmin) ||
                                    !Enum.IsDefined(typeof(NwbcDialogFieldsVisibilityMode), parsedVisibilityAdmin))
                                {
                                    continue;
                                }
                                singleSettings.VisibilityAdminConnectionConfigurationFile = parsedVisibilityAdmin;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_SHELL_VISIBILITY_ADMIN_CONN_CONFIG_FILE, type, singleSettings.VisibilityAdminConnectionConfigurationFile);
                                break;
                            case "VisibilityUserConnectionConfigurationPath":
                                if (!Enum.TryParse(queryItem.Value, ignoreCase: true, out NwbcDialogFieldsVisibilityMode parsedVisibilityUserConfigPath) ||
                                    !Enum.IsDefined(typeof(NwbcDialogFieldsVisibilityMode), parsedVisibilityUserConfigPath))
                                {
                                    continue;
                                }
                                singleSettings.VisibilityUserConnectionConfigurationPath = parsedVisibilityUserConfigPath;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_SHELL_VISIBILITY_USER_CONN_CONFIG_PATH, type, singleSettings.VisibilityUserConnectionConfigurationPath);
                                break;
                            case "DefaultConnectionBaseUrls":
                                // Each comma-separated entry is trimmed, so " a , b " becomes
                                // ["a", "b"].
                                var baseUrls = queryItem.Value.Split(',');
                                for (var j = 0; j < baseUrls.Length; j++)
                                {
                                    baseUrls[j] = baseUrls[j].Trim();
                                }

                                singleSettings.DefaultConnectionBaseUrls = baseUrls;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_DEFAULT_CONNECTION_BASE_URLS, type, singleSettings.DefaultConnectionBaseUrls);
                                break;
                            case "DefaultFioriLaunchpadUrls":
                                var flpUrls = queryItem.Value.Split(',');
                                for (var j = 0; j < flpUrls.Length; j++)
                                {
                                    flpUrls[j] = flpUrls[j].Trim();
                                }

                                singleSettings.DefaultFioriLaunchpadUrls = flpUrls;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_DEFAULT_FLP_URLS, type, singleSettings.DefaultFioriLaunchpadUrls);
                                break;
                            case "SystemSelectorTableColumns":
                                var systemSelectorTableColumns = queryItem.Value.Split(',');
                                for (var j = 0; j < systemSelectorTableColumns.Length; j++)
                                {
                                    systemSelectorTableColumns[j] = systemSelectorTableColumns[j].Trim();
                                }

                                singleSettings.SystemSelectorTableColumns = systemSelectorTableColumns;
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_SYSTEM_SELECTOR_TABLE_COLUMNS, type, singleSettings.SystemSelectorTableColumns);
                                break;
                            case "ShowConnectionTypes":
                                var connectionTypes = queryItem.Value.Split(',');
                                for (var j = 0; j < connectionTypes.Length; j++)
                                {
                                    connectionTypes[j] = connectionTypes[j].Trim();
                                }

                                // Names are matched case-sensitively, and those that are not
                                // LandscapeServiceType members are dropped without a log entry, so
                                // the resulting array may be empty.
                                var connectionTypeList = new List<LandscapeServiceType>();
                                foreach (var connectionTypeStr in connectionTypes)
                                {
                                    try
                                    {
                                        if (Enum.TryParse(connectionTypeStr, out LandscapeServiceType landscapeServiceType))
                                        {
                                            connectionTypeList.Add(landscapeServiceType);
                                        }
                                    }
                                    catch (ArgumentException e)
                                    {
                                        Log.LogException(e, "Could not convert to LandscapeServiceType");
                                    }
                                }

                                singleSettings.ShowConnectionTypes = connectionTypeList.ToArray();
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_SHOW_CONNECTION_TYPES, type, singleSettings.ShowConnectionTypes);
                                break;
                            case "UseWinHttpForProxyDetection":
                                // Convert.ToBoolean accepts only true or false in any letter case
                                // and throws otherwise; the per-child catch logs that. The global
                                // WinHttp switch is updated only when a value was set.
                                singleSettings.UseWinHttpForProxyDetection = Convert.ToBoolean(queryItem.Value);
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_USE_WINHTTP_FOR_PROXY_DETECTION, type, singleSettings.UseWinHttpForProxyDetection);
                                if (!singleSettings.UseWinHttpForProxyDetection.HasValue) continue;
                                WebUtil.UseWinHttpForProxyDetection = singleSettings.UseWinHttpForProxyDetection.Value;
                                break;
                            case "HttpInterceptorTraceLevel":
                                // Enum.IsDefined on a string checks an exact, case-sensitive
                                // member name, so both numeric text and different casing are
                                // skipped.
                                if (!Enum.IsDefined(typeof(HttpInterceptorTracelevel), queryItem.Value))
                                {
                                    continue;
                                }
                                singleSettings.HttpInterceptorTraceLevel = (HttpInterceptorTracelevel)Enum.Parse(typeof(HttpInterceptorTracelevel), queryItem.Value);
                                ParseSingleOptionAttributes(queryItem, CfgEnums.NWBC_PROPERTY_HTTP_INTERCEPTOR_TRACE_LEVEL, type, singleSettings.HttpInterceptorTraceLevel);
                                break;
                            case "CacheLocation":
                                // An empty CacheLocation falls back to a Cache folder under the
                                // local application data folder. The same default is used for the
                                // last used location when Settings holds none.
                                if (queryItem.Value.IsSet())
                                {
                                    singleSettings.CacheLocation = queryItem.Value;
                                }
                                else
                                {
                                    singleSettings.CacheLocation = Path.Combine(
                                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                        @"SAP\NWBC\Cache");
                                }

                                var cachedLastUsedLocation = Settings.INSTANCE.Fetch("LastUsedCacheLocation");
                                if (!cachedLastUsedLocation.IsSet())
                                {
                                    cachedLastUsedLocation =
                                        Path.Combine(
                                            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                            @"SAP\NWBC\Cache");
                                }

                                // If the folder check fails, the error dialog ends the process, so
                                // the lines after it run only with a usable location. On success
                                // the location is stored in Settings for the next start.
                                if (!CfgUtil.CheckForCacheFolder(singleSettings.CacheLocation, cachedLastUsedLocation))
                                {
                                    ShowErrorMessageNoFolderAccess(singleSettings.CacheLocation);
                                }
                                else
                                {
                                    Settings.INSTANCE.Store("LastUsedCacheLocation",
                                        singleSettings.CacheLocation);
                                }
                                // The cache manager factory uses the new location for all later
                                // cache access.
                                CacheManagerFactory.CacheLocation = singleSettings.CacheLocation;
                                break;

                            default:

                                // next try to handle properties from other sections

                                var property =
                                    singleSettings.GetType().GetProperty(queryItem.Name.LocalName);
                                // The default branch maps the element name to a public
                                // CfgSingleOptions property, case-sensitively; elements with no
                                // such property are skipped.
                                if (property == null)
                                {
                                    continue;
                                }

                                // The text is converted to the property type, so empty text gives
                                // null for nullable types. Attributes are parsed only when the
                                // property carries a PropertyID attribute that ties it to a
                                // CfgEnums value.
                                var value = NullableSafeChangeType(queryItem.Value, property.PropertyType);
                                property.SetValue(singleSettings, value, null);

                                // parsing attributes if there are any
                                if (property.GetCustomAttribute(typeof(PropertyID)) != null)
                                {
                                    var propertyId = (CfgEnums) (((PropertyID) property.GetCustomAttribute(typeof(PropertyID))).Value);
                                    ParseSingleOptionAttributes(queryItem, propertyId, type, value);
                                }
                                break;
                        }
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, "Error while loading of single settings");
                    }
                }
            }

            // loading single settings from registry and files (no config file guid, this cannot be interpreted in some cases).

            await AlignSingleSettingsToRegistrySettings(type, singleSettings).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns true only when the member of T named like the element carries the
        /// can-be-changed-by-user custom attribute. A name with no member makes member[0] throw;
        /// that is logged and yields false, so unknown user elements are ignored.
        /// </summary>
        private static bool CanValueBeChangedByUserOptions<T>(XElement childNode)
        {
            var objectType = typeof(T);
            var member = objectType.GetMember(childNode.Name.LocalName);
            try
            {
                if (
                    member[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(
                            CfgUtil.CustomAttributeID.CanBeChangedByUser),
                        true) is Attribute[] attributeItemsArray && attributeItemsArray.Length > 0)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Warn(e, "Failed to get bool value for member name: " + childNode.Name.LocalName +
                            @" and custom attribute: " + CfgUtil.CustomAttributeID.CanBeChangedByUser);
            }

            return false;
        }

        /// <summary>
        /// Runs once per parsed SingleOptions section. For admin files it first publishes
        /// ShowConnectionsAsReadOnly globally, counting null as false. A landscape path from the
        /// environment then takes over the user configuration path and marks related properties
        /// hidden, read-only or non-persistent for the session; otherwise both configuration paths
        /// come from the registry. An empty user path falls back to the common path, and the two
        /// client-language properties always come from the registry.
        /// </summary>
        private async Task AlignSingleSettingsToRegistrySettings(NwbcOptionsFileType type, CfgSingleOptions singleSettings)
        {
            Log.Verbose("Reading of registry single settings begins for type :" + type);

            if (type.Equals(NwbcOptionsFileType.NWBC_ADMIN_FILE))
            {
                CfgUtil.ShowConnectionsAsReadOnly = singleSettings.ShowConnectionsAsReadOnly.HasValue && singleSettings.ShowConnectionsAsReadOnly.Value;
            }
            var landscapeFile = await CfgUtil.GetLandscapePathEnvironmentVariable().ConfigureAwait(false);
            // Only feeds the log line below.
            var attrLandscapePath = landscapeFile.IsSet() ? landscapeFile : @" is empty";

            Log.Verbose("Environment variable SAPLOGON_LSXML_FILE: " + attrLandscapePath);

            // Usage of environment variable overrules the value in options
            if (landscapeFile.IsSet())
            {
                singleSettings.UserConfigurationFilePath = landscapeFile;
                // hide admin configuration file since the path is defined by admin via environment variable
                SetTemporarelyPropertyAttributeGlobal(
                    CfgEnums.NWBC_PROPERTY_SHELL_VISIBILITY_ADMIN_CONN_CONFIG_FILE,
                    CfgUtil.CustomAttributeID.Value,
                    NwbcDialogFieldsVisibilityMode.HIDDEN);
                // The display name and description switch to other text IDs, and the user path is
                // marked read-only and non-persistent in the global temporary table for this
                // session.
                SetTemporarelyPropertyAttributeGlobal(
                    CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH,
                    CfgUtil.CustomAttributeID.DisplayName,
                    "TXT_NWBC_PROPERTY_CONFIG_FILE_PATH");
                // overwrite display description of user config path property
                SetTemporarelyPropertyAttributeGlobal(
                    CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH,
                    CfgUtil.CustomAttributeID.DisplayDescription,
                    "TXT_NWBC_PD_CONFIG_FILE_PATH");
                
                SetTemporarelyPropertyAttributeGlobal(
                    CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH,
                    CfgUtil.CustomAttributeID.IsReadOnly,
                    true);
                SetTemporarelyPropertyAttributeGlobal(
                    CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH,
                    CfgUtil.CustomAttributeID.IsNonPersistent,
                    true);
                
                SetTemporarelyPropertyAttributeGlobal(
                    CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH,
                    CfgUtil.CustomAttributeID.IsNonPersistent,
                    true);
                
            }

            // normal case
            else
            {
                // Without the environment value the registry wins over the file: whatever the
                // registry lookup returns replaces the parsed path values.
                SetRegistryValueByPropertyId(singleSettings, CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH);
                SetRegistryValueByPropertyId(singleSettings, CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH);
            }

            // If user path hasn't been defined
            if (!singleSettings.UserConfigurationFilePath.IsSet())
            {
                // Ensures later readers never find the user path unset.
                singleSettings.UserConfigurationFilePath = CfgUtil.GetSapCommonPath();
                Log.Verbose("SAP Common path is : " + CfgUtil.GetSapCommonPath());
            }

            SetRegistryValueByPropertyId(singleSettings,
                CfgEnums.NWBC_PROPERTY_USE_CLIENT_LANGUAGE_ON_LOGON_SCREEN);
            SetRegistryValueByPropertyId(singleSettings,
                CfgEnums.NWBC_PROPERTY_SHELL_CLIENT_LANGUAGE);
        }

        /// <summary>
        /// Looks up the CfgSingleOptions property for the ID, reads its registry folder, key and
        /// kind from custom attributes, and stores the registry value in it. For the client
        /// language, a set value is lowercased and mapped with ToNwbcClientLanguage, and an empty
        /// one becomes FOLLOW_LOGON_SCREEN. Read-only properties are logged and left alone, and any
        /// exception is logged without rethrowing.
        /// </summary>
        private static void SetRegistryValueByPropertyId(CfgSingleOptions singleSettings, CfgEnums propertyId)
        {
            try
            {
                Log.Verbose("Trying to set registry property: " + propertyId);
                var property =
                    singleSettings.GetType().GetProperty(CfgUtil.GetMemberNameByPropertyID(propertyId));
                if (property == null)
                {
                    return;
                }

                var type = singleSettings.GetType();
                string path, keyName;
                RegistryValueKind kind;
                GetRegistryPropertyAttributes(property, type, out path, out keyName, out kind);

                object result = CfgUtil.GetRegistryPathByKeyName(keyName, path);
                if (propertyId.Equals(CfgEnums.NWBC_PROPERTY_SHELL_CLIENT_LANGUAGE))
                {
                    result = ((string)result).IsSet()
                        ? ((string)result).ToLowerInvariant().ToNwbcClientLanguage()
                        : NwbcClientLanguage.FOLLOW_LOGON_SCREEN;
                }

                if (property.CanWrite)
                {
                    property.SetValue(singleSettings, result);
                    Log.Verbose("    Property was set to: " + result);
                }
                else
                {
                    Log.Verbose("    Property was not set because propertyInfo is not writable ");
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "   Not possible to get registry for property :" + propertyId);
            }
        }

        /// <summary>
        /// Converts option text to a property type. Nullable enums are parsed by member name and
        /// give null on any parse failure. Other nullable types give null for null or empty text
        /// and are otherwise converted with the invariant culture: "3" to int? gives 3, and ""
        /// gives null. Non-nullable types go straight to Convert.ChangeType with the current
        /// culture, so bad text throws to the caller.
        /// </summary>
        private static object NullableSafeChangeType(string input, Type type)
        {
            var underlyingType = Nullable.GetUnderlyingType(type);

            if (underlyingType != null && underlyingType.IsEnum)
            {
                try
                {
                    // This is a Nullable Enum, parse it using the underlying Type
                    return Enum.Parse(underlyingType, input);
                }
                catch
                {
                    return null;
                }
            }

            return underlyingType == null ? Convert.ChangeType(input, type) :
                input == null || input == "" ? null : Convert.ChangeType(input, underlyingType, CultureInfo.InvariantCulture);
        }

       
        #endregion

        #region Methods

        /// <summary>
        /// Called when the user file cannot be accessed. ClearCache does not reset these flags.
        /// </summary>
        private void SetAllPagesAsReadOnly()
        {
            IsRuntimeConnectionPageReadOnly = true;
            IsSearchProviderConnectionPageReadOnly = true;
            IsSidePanelConnectionPageReadOnly = true;
            IsSingleOptionsPageReadOnly = true;
        }

        // Returns whether the property tagged as FINAL in admin file
        protected internal static bool IsSidePanelConnectionPageFinal { get; set; } = false;

        /// <summary>
        /// True when the flag was set, for example by SetAllPagesAsReadOnly, or when the
        /// show-side-panels-as-read-only single option is true; the option's value is cast to bool.
        /// </summary>
        protected internal static bool IsSidePanelConnectionPageReadOnly
        {
            get => _isSidePanelConnectionPageReadOnly || (bool)Instance.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SIDE_PANELS_AS_READ_ONLY, false);
            set => _isSidePanelConnectionPageReadOnly = value;
        }

        protected internal static bool IsSearchProviderConnectionPageFinal { get; set; } = false;

        /// <summary>
        /// Same combination for search providers, with their own single option.
        /// </summary>
        protected internal static bool IsSearchProviderConnectionPageReadOnly
        {
            get => _isSearchProviderConnectionPageReadOnly || (bool)Instance.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SEARCH_PROVIDERS_AS_READ_ONLY, false);
            set => _isSearchProviderConnectionPageReadOnly = value;
        }

        protected internal static bool IsRuntimeConnectionPageFinal { get; set; } = false;
        /// <summary>
        /// A plain flag with no single option behind it; SetAllPagesAsReadOnly sets it together
        /// with the other page flags.
        /// </summary>
        protected internal static bool IsRuntimeConnectionPageReadOnly { get; set; } = false;

        protected internal static bool IsSingleOptionsPageReadOnly { get; set; } = false;

        /// <summary>
        /// Checks NwbcOptions.xml in the app-data folder once and keeps the answer. The translated
        /// access-denied text is produced on every call, even when the file is accessible, so
        /// callers should show it only when the result is false.
        /// </summary>
        public bool IsConfigFileAccessible(out string messageText)
        {
            var appDataPath = ConfigUtil.GetAppDataPath(true);
            var configPath = Path.Combine(appDataPath, "NwbcOptions.xml");
            if (!_isConfigFileAccessible.HasValue)
            {
                _isConfigFileAccessible = CfgUtil.IsFileAccessible(configPath);
            }

            messageText = Translation.Get(NwbcTextID.SH_CONFIGFILE_ACCESSDENIES, configPath);
            return _isConfigFileAccessible.Value;
        }

        /// <summary>
        /// Records admin metadata for one parsed value and ignores user files. Final="true" marks
        /// the property final, read-only and hidden and stores the value; Final="false" stores just
        /// the value; Visible="false" hides it. &lt;Theme Visible="false"&gt;x&lt;/Theme&gt; in an
        /// admin file yields both NWBC_PROPERTY_SHELL_GLOBAL_THEME~IsNonVisible and
        /// NWBC_PROPERTY_SHELL_GLOBAL_THEME~Value entries.
        /// </summary>
        private void ParseSingleOptionAttributes(XElement node, CfgEnums propertyId, NwbcOptionsFileType type, object value)
        {
            if (type.Equals(NwbcOptionsFileType.NWBC_USER_FILE))
            {
                return;
            }

            var isFinalTagSpecified = false;
            var attributesEnumerable = from at in node.Attributes()
                               select at;
            // Materialises the attributes once so that IsAny and the loop do not enumerate twice.
            var attributes = attributesEnumerable as XAttribute[] ?? attributesEnumerable.ToArray();
            if (attributes.IsAny())
            {
        
                foreach (var attribute in attributes)
                {
                    switch (attribute.Name.LocalName)
                    {
                        case "Final":
                        case "final":
                            isFinalTagSpecified = true;
                            if (attribute.Value.ToBool(false))
                            {
                                SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.IsFinal, true);
                                SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.IsReadOnly, true);
                                SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.IsNonVisible, true);
                                SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.Value, value);
                            }
                            else
                            {
                                SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.Value, value);
                            }
                            break;
                        case "Visible":
                        case "visible":
                            if (!attribute.Value.ToBool(true))
                            {
                                SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.IsNonVisible, true);
                            }
                            break;
                    }
                }
            }

            // Only admin files get this default value entry; other non-user types record a value
            // only through a Final attribute.
            if (!isFinalTagSpecified && type.Equals(NwbcOptionsFileType.NWBC_ADMIN_FILE))
            {
                 SetSingleOptionsByAdmin(propertyId, CfgUtil.CustomAttributeID.Value, value);
            }
        }

        /// <summary>
        /// The live user options object. Each user load, ClearCache and ReloadCommands replace it
        /// rather than change it, so callers should not keep the reference across reloads.
        /// </summary>
        public CfgSingleOptions SingleOptionsByUser
        {
            get { return _singleOptionsByUser; }
        }

        #region Save

        //Throws exception if saving of single properties to XML document failed 
        public void FireEventsBeforeSave()
        {
            // Renames fire first, then property changes, then added services. Each queue is
            // emptied only when its event has a subscriber, so events queued without handlers wait
            // for a later save.
            FireServiceRenamedEventsBeforeSave();
            FirePropertyChangedEventsBeforeSave();
            FireServiceAddedEventsBeforeSave();
        }

        /// <summary>
        /// Flushes the queued events, then writes the user document to NwbcOptions.xml in the
        /// app-data folder and to a .bak copy. The landscape is saved only on request, as
        /// LoadAndParseOptions does when it creates the user file.
        /// </summary>
        public void Save(bool saveLandscape = false)
        {
            FireEventsBeforeSave();
            var appDataPath = ConfigUtil.GetAppDataPath(true);
            var configPath = Path.Combine(appDataPath, "NwbcOptions.xml");
            WriteOptionsToPath(configPath);
            // The backup is written after the main file from the same in-memory document, so both
            // hold the same content.
            WriteOptionsToPath(configPath + ".bak");
            if (saveLandscape)
            {
                LandscapeLocal.Instance.Save();
            }
        }

        //Throws exception if saving of single properties or commands to XML document failed 
        private void WriteOptionsToPath(string filePath)
        {
            // Writes the live single options and ChromiumSettings into the shared user document
            // and saves it. The helpers create the document first when there is none. Any failure
            // is logged and rethrown as InvalidFileAccessException to the caller of Save.
            using var footPrint = new Footprint(@"Write options into: " + filePath);
            try
            {
                WriteSinglePropertiesToXDocument(_singleOptionsByUser);
                WriteChromiumPropertiesToXDocument(_chromiumSettingsByUser);
                OptionsUserAsXDocument?.Save(filePath);
            }
            catch (Exception e)
            {
                Log.LogException(e, "Saving of options failed");
                throw new InvalidFileAccessException(e.Message);
            }
        }

        public event PropertyChangedDelegate PropertyChanged;

        /// <summary>
        /// Exposed so that WritePropertiesToXDocument can reset it through Instance after each
        /// write.
        /// </summary>
        internal List<CfgProperty> DirtyProperties
        {
            get => _dirtyProperties;
            set => _dirtyProperties = value;
        }

        public event ServiceAddedDelegate ServiceAdded;

        public event ServiceDeletedDelegate ServiceDeleted;

        public event ServiceRenamedDelegate ServiceRenamed;

        //Exception is handled locally
        private void FireServiceRenamedEventsBeforeSave()
        {
            // Each pending rename is split on '~' into old and new name: "SysA~SysB" fires
            // ServiceRenamed(service, "SysA", "SysB"). Handler exceptions are logged per entry, so
            // one failure does not stop the others.
            if (ServiceRenamed != null && _serviceRenamedEvents.Count > 0)
            {
                foreach (var pair in _serviceRenamedEvents)
                {
                    var param = pair.Value.Split('~');
                    try
                    {
                        var service = pair.Key as LandscapeService;
                        ServiceRenamed(service, param[0], param[1]);
                    }
                    catch (ArgumentException e)
                    {
                        Log.Warn("This item has already been added" + e);
                    }
                    catch (Exception e)
                    {
                        Log.Warn(e, "Saving for NWBC options failed because of wrong key for event firing, key: " +
                                    pair);
                    }
                }

                _serviceRenamedEvents.Clear();
            }
        }

        //Exception is handled locally
        private void FirePropertyChangedEventsBeforeSave()
        {
            // Values are pushed into their configuration objects before any handler runs, so
            // handlers already see the new values.
            if (PropertyChanged != null && _propertyChangedEvents.Count > 0)
            {
                UpdateCorrespondingProperties();
                foreach (var property in _propertyChangedEvents)
                {
                    try
                    {
                        PropertyChanged(property);
                    }
                    catch (ArgumentException e)
                    {
                        Log.Warn("This preview has already been added" + e);
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e,
                            "Saving for NWBC options failed because of wrong key for event firing, key: " +
                            property.CorrespondingConfigurationObject);
                    }
                }

                _propertyChangedEvents.Clear();
            }
        }

        //Exception is handled locally
        private void FireServiceAddedEventsBeforeSave()
        {
            // Handler exceptions are logged per service, and the queue is emptied afterwards
            // either way.
            if (ServiceAdded != null && _serviceAddedEvents.Count > 0)
            {
                foreach (var service in _serviceAddedEvents)
                {
                    try
                    {
                        ServiceAdded(service);
                    }
                    catch (ArgumentException e)
                    {
                        Log.Warn("Firing of service added event did not work, exception: " + e);
                    }
                    catch (Exception e)
                    {
                        Log.LogException(e, "Firing of service added event did not work for service " + service.Name);
                    }
                }

                _serviceAddedEvents.Clear();
            }
        }

        //Exception is handled in higher level function
        private static void WriteSinglePropertiesToXDocument(ConfigurationObject cfgObject)
        {
            // Ensures /NwbcOptions/SingleOptions exists in the user document, creating the
            // document, the root or the section as needed, then writes the object's properties
            // into that section.
            if (OptionsUserAsXDocument == null)
            {
                OptionsUserAsXDocument = new XDocument();
                var nwbcSettingsElement = new XElement(NwbcTag);
                
                OptionsUserAsXDocument.Add(nwbcSettingsElement);
                var singleSettingsElement = new XElement(SinglesettingsTag);
                nwbcSettingsElement.Add(singleSettingsElement);
            }
            
            var elementParent = OptionsUserAsXDocument.XPathSelectElement(NewSinglesettingsTag);
            if (elementParent == null)
            {
                elementParent = new XElement(SinglesettingsTag);
                var nwbcSettingParent = OptionsUserAsXDocument.XPathSelectElement(NwbcTag);
                if (nwbcSettingParent == null)
                {
                    nwbcSettingParent = new XElement(NwbcTag);
                    OptionsUserAsXDocument.Add(nwbcSettingParent);
                }

                nwbcSettingParent.Add(elementParent);
            }

            WritePropertiesToXDocument(cfgObject, elementParent);
        }

        //Exception is handled in higher level function
        private static void WriteChromiumPropertiesToXDocument(ConfigurationObject cfgObject)
        {

            // Same as WriteSinglePropertiesToXDocument, but for the ChromiumSettings section. When
            // the document itself has to be created, the new root gets the section at once, so the
            // lookup that follows finds it.
            if (OptionsUserAsXDocument == null)
            {
                OptionsUserAsXDocument = new XDocument();
                var nwbcSettingsElement = new XElement(NwbcTag);

                OptionsUserAsXDocument.Add(nwbcSettingsElement);
                var singleSettingsElement = new XElement(ChromiumSettingsTag);
                nwbcSettingsElement.Add(singleSettingsElement);
            }

            var elementParent = OptionsUserAsXDocument.XPathSelectElement(ChromiumSettingsTagFull);
            if (elementParent == null)
            {
                elementParent = new XElement(ChromiumSettingsTag);

                var nwbcSettingParent = OptionsUserAsXDocument.XPathSelectElement(NwbcTag);
                if (nwbcSettingParent == null)
                {
                    nwbcSettingParent = new XElement(NwbcTag);
                    OptionsUserAsXDocument.Add(nwbcSettingParent);
                }

                nwbcSettingParent.Add(elementParent);
            }

            WritePropertiesToXDocument(cfgObject, elementParent);
        }

        //Exception is handled in higher level function
        private static void WritePropertiesToXDocument(ConfigurationObject cfgObject, XElement elementParent)
        {
            // Writes every public property of the object as a child element named after the
            // property, updating an existing element in place or appending a new one. A property
            // is written only when it is non-null, not named Final, and CfgUtil reports it as
            // neither persistent, registry nor landscape. Registry properties marked dirty are
            // written to the registry instead. Errors are logged per property.
            var type = cfgObject.GetType();
            var properties = type.GetProperties();
            foreach (var property in properties)
            {
                try
                {
                    var value = property.GetValue(cfgObject, null);
                    // Arrays are joined with commas, for example ["a","b"] becomes "a,b".
                    // This mirrors the split and trim done when the file is read.
                    if (value is Array)
                    {
                        var strArrayValue = "";
                        var first = true;
                        foreach (var str in (Array) value)
                        {
                            if (first)
                            {
                                first = false;
                            }
                            else
                            {
                                strArrayValue += ",";
                            }

                            strArrayValue += str;
                        }

                        value = strArrayValue;
                    }
                    // Secure strings are converted to plain text so they can be written as element
                    // content.
                    if (value is SecureString)
                    {
                        value = ((SecureString) value).AsString();
                    }

                    if (value != null &&

                        !property.Name.Equals("Final")
                        && !CfgUtil.IsPersistent(property.Name, cfgObject)
                        && !CfgUtil.IsRegistryProperty(property.Name, cfgObject)
                        && !CfgUtil.IsLandscapeProperty(property.Name, cfgObject))
                    {
                        // The element lookup uses the exact name, so an existing child that
                        // differs only in case is not found, and a second element is added.
                        var childProperty = elementParent.Element(property.Name);
                        if (childProperty != null)
                        {
                            childProperty.SetValue(value);
                        }
                        else
                        {
                            elementParent.Add(new XElement(property.Name, value));
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.LogException(e, "Failed to write single property with name: " + property.Name);
                }

                // Checked outside the try, so registry saving still runs for a property whose XML
                // write failed.
                if (CfgUtil.IsRegistryProperty(property.Name, cfgObject)
                    && CfgUtil.IsPropertyDirty(property.Name, cfgObject))
                {
                    SaveRegistryProperty(property, cfgObject);
                }
            }

            // The dirty list is reset after each object is written, including the command writes
            // from WriteCommandToXDocument.
            Instance.DirtyProperties = new List<CfgProperty>();
        }

        /// <summary>
        /// Searches the command elements for one whose ID child equals the command's ID and updates
        /// its ModifierKeys and Key text with the enum names, such as "Control, Shift" and "T";
        /// SplitToKeys reads that text back. Returns true only when such an element with both
        /// children was updated, and the caller otherwise appends a new element.
        /// </summary>
        private static bool UpdateCommandInXDocument(CfgCommand cfgCommand, XElement elementParent)
        {
            var childNodes =
                elementParent.Elements(CommandTag);
            foreach (var childNode in childNodes)
            {
                var element = childNode.Element("ID");
                if (element == null)
                {
                    return false;
                }

                if (element.Value != cfgCommand.ID)
                {
                    continue;
                }

                var modifierKeys = childNode.Element("ModifierKeys");
                var key = childNode.Element("Key");
                if (modifierKeys == null || key == null)
                {
                    return false;
                }

                modifierKeys.Value = cfgCommand.ModifierKeys.ToString();
                key.Value = cfgCommand.Key.ToString();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The result is an unboxing cast, so T must match the stored type exactly: a nullable int
        /// holding 5 can be read as int, but asking for long throws.
        /// </summary>
        public T GetSinglePropertyValue<T>(CfgEnums propertyId)
        {
            return (T) SingleOptionsByUser.GetPropertyValue(propertyId, false);
        }

        /// <summary>
        /// Passes ignoreDefaultValues straight to CfgSingleOptions.GetPropertyValue; the generic
        /// overload above always passes false.
        /// </summary>
        public object GetSinglePropertyValue(CfgEnums propertyId, bool ignoreDefaultValues = false)
        {
            return SingleOptionsByUser.GetPropertyValue(propertyId, ignoreDefaultValues);
        }

        /// <summary>
        /// Returns a new dictionary on each call, so callers can change it without touching the
        /// cache.
        /// </summary>
        public Dictionary<string, KeyGesture> GetAllCommands()
        {
            var commands = new Dictionary<string, KeyGesture>();
            foreach (var pair in CachedCommands)
            {
                commands[pair.Key] = pair.Value.KeyGesture;
            }

            return commands;
        }

        /// <summary>
        /// Finds shortcut clashes. Each command is compared only with the commands after it, which
        /// remainingCommands holds, and both sides of every match are collected once. If OpenFind
        /// were remapped to Ctrl+T, both OpenFind and OpenNewTab would be returned. The cost grows
        /// with the square of the command count.
        /// </summary>
        public Dictionary<string, CfgCommand> GetCommandsWithSameKeys()
        {
            var commandsWithSameKeys = new Dictionary<string, CfgCommand>();
            var remainingCommands = new Dictionary<string, CfgCommand>(CachedCommands);
            foreach (var currentCommand in CachedCommands)
            {
                remainingCommands.Remove(currentCommand.Key);
                var sameKeyCommands = remainingCommands
                    .Where(pair => pair.Value.ModifierKeys == currentCommand.Value.ModifierKeys
                                   && pair.Value.Key == currentCommand.Value.Key)
                    .ToDictionary(pair => pair.Key, pair => pair.Value);

                if (sameKeyCommands.Count == 0)
                {
                    continue;
                }

                if (!commandsWithSameKeys.ContainsKey(currentCommand.Key))
                {
                    commandsWithSameKeys.Add(currentCommand.Key, currentCommand.Value);
                }

                foreach (var sameKeyCommand in sameKeyCommands)
                {
                    if (!commandsWithSameKeys.ContainsKey(sameKeyCommand.Key))
                    {
                        commandsWithSameKeys.Add(sameKeyCommand.Key, sameKeyCommand.Value);
                    }
                }
            }

            return commandsWithSameKeys;
        }

        /// <summary>
        /// Unknown IDs are logged and give null.
        /// </summary>
        public KeyGesture GetCommandById(string id)
        {
            if (CachedCommands.ContainsKey(id))
            {
                return CachedCommands[id].KeyGesture;
            }

            Log.Warn("There is no command with id: " + id);
            return null;
        }

        /// <summary>
        /// Falls back to the current gesture when the command holds no default gesture.
        /// </summary>
        public KeyGesture GetDefaultKeyGestureById(string id)
        {
            if (CachedCommands.ContainsKey(id))
            {
                if (CachedCommands[id].DefaultKeyGesture != null)
                {
                    return CachedCommands[id].DefaultKeyGesture;
                }

                return CachedCommands[id].KeyGesture;
            }

            Log.Warn("There is no command with id: " + id);
            return null;
        }

        /// <summary>
        /// Updates the cached command's gesture and mirrors it into the user document; an unknown
        /// ID changes nothing. The file itself is written only by the next Save.
        /// </summary>
        public void WriteSingleCommand(string command, KeyGesture gesture)
        {
            CfgCommand cfgCommand = null;
            foreach (var pair in CachedCommands)
            {
                if (command == pair.Key)
                {
                    cfgCommand = pair.Value;
                    cfgCommand.KeyGesture = gesture;
                    break;
                }
            }

            if (cfgCommand != null)
            {
                WriteCommandToXDocument(cfgCommand);
            }
        }

        //Exception is handled locally
        private static void WriteCommandToXDocument(CfgCommand cfgCommand)
        {
            // Creates the Nwbc40Commands section under the root if needed, then updates the
            // existing element for the command or appends a new NwbcCommand element filled by
            // WritePropertiesToXDocument. Without a loaded user document the lookup throws, and
            // the failure is only logged.
            try
            {
                var commandsArea = OptionsUserAsXDocument.XPathSelectElement(Commands40AreaTag);
                if (commandsArea == null)
                {
                    commandsArea = new XElement(Commands40Tag);
                    var nwbcSettingParent = OptionsUserAsXDocument.XPathSelectElement(NwbcTag);
                    if (nwbcSettingParent == null)
                    {
                        nwbcSettingParent = new XElement(NwbcTag);
                        OptionsUserAsXDocument.Add(nwbcSettingParent);
                    }

                    nwbcSettingParent.Add(commandsArea);
                }

                if (!UpdateCommandInXDocument(cfgCommand, commandsArea))
                {
                    var commandElement = new XElement(CommandTag);
                    var commandsParent = OptionsUserAsXDocument.XPathSelectElement(Commands40AreaTag);
                    commandsParent.Add(commandElement);
                    WritePropertiesToXDocument(cfgCommand, commandElement);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Failed to save command to XML-document, command: " + cfgCommand.ID);
            }
        }

        /// <summary>
        /// Removes the whole command section from the in-memory user document, which must already
        /// be loaded. The cache keeps its values until a reload, and the file changes on the next
        /// Save.
        /// </summary>
        public static void DeleteAllUserCommands()
        {
            var commandsArea = OptionsUserAsXDocument.XPathSelectElement(Commands40AreaTag);
            commandsArea?.Remove();
        }

        /// <summary>
        /// Also needs the user document to be loaded.
        /// </summary>
        public static bool HasUserCommands()
        {
            return OptionsUserAsXDocument.XPathSelectElement(Commands40AreaTag) != null;
        }

        /// <summary>
        /// For an enum T, the stored value is converted through its text, so a value whose ToString
        /// is "Edge" becomes T's Edge member even when it is stored as another type.
        /// </summary>
        public T GetWebbrowserFeatureValue<T>(CfgEnums propertyId)
        {
            var value = _webbrowserFeature.GetPropertyValue(propertyId, false);
            if (typeof(T).IsEnum)
            {
                value = (T) Enum.Parse(typeof(T), value.ToString());
            }

            return (T) value;
        }

        /// <summary>
        /// Reads from the live user ChromiumSettings, not from admin values; enums are converted as
        /// in GetWebbrowserFeatureValue.
        /// </summary>
        public T GetChromiumSettingsValue<T>(CfgEnums propertyId)
        {
            var value = _chromiumSettingsByUser.GetPropertyValue(propertyId, false);
            if (typeof(T).IsEnum)
            {
                value = (T) Enum.Parse(typeof(T), value.ToString());
            }

            return (T) value;
        }

        /// <summary>
        /// Writes each queued property back to its owning object, using ValueId for properties with
        /// predefined values and Value otherwise. A change to the do-not-save-connection-user
        /// option also shows or hides the connection user field for the session; its Value is cast
        /// to bool.
        /// </summary>
        private void UpdateCorrespondingProperties()
        {
            foreach (var property in _propertyChangedEvents)
            {
                var configurationObject = property.CorrespondingConfigurationObject;
                if (property.HasPredefinedValues)
                {
                    configurationObject.SetPropertyValue(property.PropertyId, property.ValueId);
                }
                else
                {
                    configurationObject.SetPropertyValue(property.PropertyId, property.Value);
                }

                if (property.PropertyId.Equals(CfgEnums.NWBC_PROPERTY_DO_NOT_SAVE_CONNECTION_USER))
                {
                    SetTemporarelyPropertyAttributeGlobal(CfgEnums.NWBC_PROPERTY_RT_CONN_USER,
                        CfgUtil.CustomAttributeID.IsNonVisible, (bool) property.Value);
                }
            }
        }

        //Exception is handled in higher level function
        private static void SaveRegistryProperty(PropertyInfo property, ConfigurationObject cfgObject)
        {
            // Looks for the property's PropertyID attribute; without one the ID stays UNKNOWN, and
            // the lookup below decides whether anything is saved. Only persistent properties are
            // written, and a saved admin configuration path is also registered with the local
            // landscape as an include.
            var propertyId = CfgEnums.UNKNOWN;
            try
            {
                var type = cfgObject.GetType();
                var member = type.GetMember(property.Name);
                if (member[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(
                        CfgUtil.CustomAttributeID.PropertyID), true) is Attribute[] attributes &&
                    attributes.Length > 0)
                {
                    propertyId = (CfgEnums) ((PropertyID) attributes[0]).Value;
                }

                if (cfgObject.GetObjectMemberValueAsProperty(propertyId) != null && cfgObject.GetObjectMemberValueAsProperty(propertyId).IsPersistent)
                {
                    SetPropertyValueToRegistry(cfgObject, propertyId, property);
                    if (propertyId.Equals(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH))
                    {
                        var attrAdminPath =
                            cfgObject.GetPropertyValue(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH) as string;
                        LandscapeLocal.Instance.SetLandscapeFileOnServerPathAsInclude(attrAdminPath);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Not possible to save value for property: " + propertyId);
            }
        }

        //Exception is handled in higher level function
        private static void SetPropertyValueToRegistry(ConfigurationObject cfgObject, CfgEnums propertyId,
            PropertyInfo property)
        {
            // Reads the registry location from the property's attributes and the value through the
            // member mapped to the ID, then writes it as text. true becomes "1" and false becomes
            // "0", the client language is upper-cased to mirror the lowercasing on read, and null
            // values are not written.
            if (!cfgObject.GetObjectMemberValueAsProperty(propertyId).IsPersistent)
            {
                return;
            }

            var type = cfgObject.GetType();
            string path, keyName;
            RegistryValueKind kind;
            GetRegistryPropertyAttributes(property, type, out path, out keyName, out kind);
            var newProperty = type.GetProperty(CfgUtil.GetMemberNameByPropertyID(propertyId));
            var value = newProperty.GetValue(cfgObject, null);
            if (value is bool)
            {
                value = (bool) value ? "1" : "0";
            }

            if (value != null)
            {
                if (propertyId.Equals(CfgEnums.NWBC_PROPERTY_SHELL_CLIENT_LANGUAGE))
                {
                    value = value.ToString().ToUpperInvariant();
                }

                CfgUtil.SetRegistryValue(path, keyName, value.ToString(), kind);
            }
        }

        /// <summary>
        /// Reads the registry folder, key name and value kind attributes of the member; attributes
        /// that are not there leave null, null and Unknown. The plugin's kind text is parsed by
        /// name into the Win32 RegistryValueKind, so "DWord" becomes RegistryValueKind.DWord.
        /// </summary>
        private static void GetRegistryPropertyAttributes(PropertyInfo property, Type type, out string registryFolderName,
            out string registryKeyName, out RegistryValueKind registryValueKind)
        {
            var member = type.GetMember(property.Name);
            registryFolderName = null;
            registryKeyName = null;
            registryValueKind = RegistryValueKind.Unknown;
            if (member[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(
                    CfgUtil.CustomAttributeID.RegistryFolderName), true) is Attribute[] folderNameAttributes &&
                folderNameAttributes.Length > 0)
            {
                registryFolderName = ((RegistryFolderName) folderNameAttributes[0]).Value;
            }

            if (member[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(
                    CfgUtil.CustomAttributeID.RegistryKeyName), true) is Attribute[] keyNameAttributes &&
                keyNameAttributes.Length > 0)
            {
                registryKeyName = ((RegistryKeyName) keyNameAttributes[0]).Value;
            }

            if (member[0].GetCustomAttributes(CfgUtil.GetCustomAttributeTypeByName(
                    CfgUtil.CustomAttributeID.RegistryValueKind), true) is Attribute[] valueKindAttributes &&
                valueKindAttributes.Length > 0)
            {
                var kind = ((PluginRegistryValueKind) valueKindAttributes[0]).Value;
                registryValueKind = (RegistryValueKind) Enum.Parse(typeof(RegistryValueKind), kind);
            }
        }

        /// <summary>
        /// Shows an error with OK and Cancel: through WinForms when no dialog interface was given,
        /// otherwise through IMessageBox, whose returned label is compared with the Cancel label.
        /// Cancel ends the current process at once; OK returns, and loading continues.
        /// </summary>
        internal void ShowMessageBoxOkCancel(string title, string message)
        {
            var okLabel = Translation.Get(NwbcTextID.SH_OK_BUTTON);
            var cancelLabel = Translation.Get(NwbcTextID.SH_CANCEL_BUTTON);
            bool isCanceled;

            if (_dialogInterface == null)
            {
                isCanceled = System.Windows.Forms.MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.Error).Equals(DialogResult.Cancel);
            }
            else
            {
                isCanceled = _dialogInterface.Show(title, message, MessageIcon.Error, true, okLabel, okLabel, cancelLabel).Equals(cancelLabel);
            }

            if (isCanceled)
            {
                Log.Warn("Current process was canceled by user");
                // Process.Close only frees the component's resources; Kill is what terminates the
                // process.
                System.Diagnostics.Process.GetCurrentProcess().Close();
                System.Diagnostics.Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Used when the cache folder is not usable; it always ends the process.
        /// </summary>
        private void ShowErrorMessageNoFolderAccess(string path)
        {
            var title =
                Translation.Get(NwbcTextID.TXT_NWBC_PROPERTY_CACHE_NA_TITLE);
            var message =
                Translation.Get(NwbcTextID.TXT_NWBC_PROPERTY_CACHE_NA_Message, path);
            Log.Error(message);
            ShowMessageBoxAndCloseClient(message, title, true);
        }

        /// <summary>
        /// Used for failures with remote options. It always ends the process, so the statements
        /// after its call do not run.
        /// </summary>
        private void ShowErrorMessageRemoteAccess(string url, Exception e)
        {
            var title = Translation.Get(NwbcTextID.SH_REMOTEOPTIONS_FAILED_TITLE);
            var message = Translation.Get(NwbcTextID.SH_REMOTEOPTIONS_UNAVAILABLE, url, e.Message);
            Log.Error(message);
            ShowMessageBoxAndCloseClient(message, title, true);
        }

        /// <summary>
        /// Shows an OK-only error and, unless closeClient is false, ends the current process after
        /// the dialog closes.
        /// </summary>
        public void ShowMessageBoxAndCloseClient(string message, string title, bool closeClient = true)
        {
            var okLabel = Translation.Get(NwbcTextID.SH_OK_BUTTON);

            if (_dialogInterface == null)
            {
                System.Windows.Forms.MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                _dialogInterface.Show(title, message, MessageIcon.Error, false, okLabel, okLabel);
            }

            if (!closeClient) return;

            // Close releases the component's resources, and Kill then terminates the process.
            System.Diagnostics.Process.GetCurrentProcess().Close();
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        #endregion

        #region PropertyChanged- and ServiceRenamed-Events

        /// <summary>
        /// Queues the property for the next Save and marks it dirty. A property that is already
        /// queued is not added to either list again.
        /// </summary>
        internal void AddPropertyChangedEvent(CfgProperty property)
        {
            if (!_propertyChangedEvents.Contains(property))
            {
                _propertyChangedEvents.Add(property);
                _dirtyProperties.Add(property);
            }
        }

        /// <summary>
        /// Each accepted service is queued at most once, by list equality.
        /// </summary>
        internal void AddServiceAddedEvent(LandscapeService service)
        {
            if (!(service is LandscapeServiceNwbc) && !(service is LandscapeServiceSapGui) && !(service is LandscapeServiceFiori))
                return; //LandscapeServices other than Nwbc|SApGui will be saved immediately
            if (!_serviceAddedEvents.Contains(service))
            {
                _serviceAddedEvents.Add(service);
            }
        }

        /// <summary>
        /// Unlike the other events, deletion fires at once. Pending renames and property changes
        /// for the object are dropped first, so Save does not report changes on a deleted object. A
        /// null object is ignored.
        /// </summary>
        internal void FireServiceDeletedEvent(ConfigurationObject configurationObject)
        {
            if (configurationObject == null)
            {
                return;
            }

            if (_serviceRenamedEvents.ContainsKey(configurationObject))
            {
                _serviceRenamedEvents.Remove(configurationObject);
            }

            _propertyChangedEvents.RemoveAll(property => property.CorrespondingConfigurationObject == configurationObject);

            if (ServiceDeleted != null)
            {
                ServiceDeleted(configurationObject);
            }
        }

        /// <summary>
        /// Updates the active connection before queuing. That update saves immediately, so renames
        /// queued earlier fire then, while this one waits for the next Save. Renaming A to B and
        /// then B to C leaves only "B~C" queued.
        /// </summary>
        internal void AddServiceRenamedEvent(ConfigurationObject configObject, string oldName, string newName)
        {
            var value = oldName + "~" + newName;

            TryToSetActiveConnectionIfActiveConnectionWasChanged(oldName, newName);

            if (_serviceRenamedEvents.ContainsKey(configObject))
            {
                _serviceRenamedEvents.Remove(configObject);
            }

            _serviceRenamedEvents.Add(configObject, value);
        }

        /// <summary>
        /// Compares the stored active connection value with the old name; on a match it stores the
        /// new name and saves at once through SetSinglePropertyValue.
        /// </summary>
        private void TryToSetActiveConnectionIfActiveConnectionWasChanged(string oldName, string newName)
        {
            var activeConnection = GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_ACTIVE_CONNECTION_GUID) as string;
            if (activeConnection != null && activeConnection.IsSet() && activeConnection.Equals(oldName))
            {
                SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_ACTIVE_CONNECTION_GUID, newName);
            }
        }

        /// <summary>
        /// Keys join the enum names with '~', as in
        /// NWBC_PROPERTY_SHOW_TECHNICAL_NAMES~IsNonVisible, and a new value replaces any earlier
        /// one for the same key.
        /// </summary>
        public void SetTemporarelyPropertyAttribute(CfgEnums propertyId, CfgUtil.CustomAttributeID customAttributeId,
            object newVal)
        {
            var keyStr = propertyId + "~" + customAttributeId;
            if (_temporarelyPropertyAttributes == null)
            {
                _temporarelyPropertyAttributes = new Dictionary<string, object>();
            }

            if (_temporarelyPropertyAttributes.ContainsKey(keyStr))
            {
                _temporarelyPropertyAttributes.Remove(keyStr);
            }

            _temporarelyPropertyAttributes.Add(keyStr, newVal);
        }

        /// <summary>
        /// Same replace-on-repeat rule, applied to the global table.
        /// </summary>
        public void SetTemporarelyPropertyAttributeGlobal(CfgEnums propertyId, CfgUtil.CustomAttributeID customAttributeId,
            object newVal)
        {
            var keyStr = propertyId + "~" + customAttributeId;
            if (_temporarelyPropertyAttributesGlobal == null)
            {
                _temporarelyPropertyAttributesGlobal = new Dictionary<string, object>();
            }

            if (_temporarelyPropertyAttributesGlobal.ContainsKey(keyStr))
            {
                _temporarelyPropertyAttributesGlobal.Remove(keyStr);
            }

            _temporarelyPropertyAttributesGlobal.Add(keyStr, newVal);
        }

        /// <summary>
        /// Does nothing when the table was never created or the key is absent.
        /// </summary>
        public void RemoveTemporarelyPropertyAttribute(CfgEnums propertyId, CfgUtil.CustomAttributeID customAttributeId)
        {
            var keyStr = propertyId + "~" + customAttributeId;
            if (_temporarelyPropertyAttributes != null && _temporarelyPropertyAttributes.ContainsKey(keyStr))
            {
                _temporarelyPropertyAttributes.Remove(keyStr);
            }
        }

        public void RemoveTemporarelyPropertyAttributeGlobal(CfgEnums propertyId,
            CfgUtil.CustomAttributeID customAttributeId)
        {
            var keyStr = propertyId + "~" + customAttributeId;
            if (_temporarelyPropertyAttributesGlobal != null && _temporarelyPropertyAttributesGlobal.ContainsKey(keyStr))
            {
                _temporarelyPropertyAttributesGlobal.Remove(keyStr);
            }
        }

        /// <summary>
        /// The last write wins per key, so a later admin document overrides attributes recorded
        /// from an earlier one.
        /// </summary>
        internal void SetSingleOptionsByAdmin(CfgEnums propertyId, CfgUtil.CustomAttributeID customAttributeId,
            object newVal)
        {
            var keyStr = propertyId + "~" + customAttributeId;
            if (_singleOptionsByAdmin == null)
            {
                _singleOptionsByAdmin = new Dictionary<string, object>();
            }

            if (_singleOptionsByAdmin.ContainsKey(keyStr))
            {
                _singleOptionsByAdmin.Remove(keyStr);
            }

            _singleOptionsByAdmin.Add(keyStr, newVal);
        }
        #endregion

        /// <summary>
        /// Sets the value on the live user options, queues the change and, by default, saves
        /// immediately, which also fires all queued events. Pass triggerSave false to batch several
        /// changes before one Save. Nothing happens while no user options object exists.
        /// </summary>
        public void SetSinglePropertyValue(CfgEnums propertyId, object newVal, bool triggerSave = true)
        {
            if (SingleOptionsByUser != null)
            {
                SingleOptionsByUser.SetPropertyValue(propertyId, newVal);
                AddPropertyChangedEvent(GetSingleProperty(propertyId));
                if (triggerSave)
                {
                    Save();
                }
            }
        }
        
        //Exception is handled in locally
        public void SetSinglePropValueFromOtherProcess(CfgEnums propertyId, string sNewValue)
        {
            // Converts the text to the property's type and compares it with the current value, or
            // with ValueId for properties with predefined values. Only a different value is set;
            // it is not saved, and the property-changed events fire straight away. Unknown IDs and
            // equal values are ignored.
            if (SingleOptionsByUser != null)
            {
                var property =
                    SingleOptionsByUser.GetType().GetProperty(CfgUtil.GetMemberNameByPropertyID(propertyId));
                if (property != null)
                {
                    var newValue = NullableSafeChangeType(sNewValue, property.PropertyType);
                    var currentProp = GetSingleProperty(propertyId);
                    var oldCheckValue = currentProp.Value;
                    if (currentProp.HasPredefinedValues && currentProp.ValueId != null)
                    {
                        oldCheckValue = currentProp.ValueId;
                    }

                    if (!Equals(oldCheckValue, newValue))
                    {
                        SetSinglePropertyValue(propertyId, newValue, false);
                        FirePropertyChangedEventsBeforeSave();
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no user options object exists.
        /// </summary>
        public CfgProperty GetSingleProperty(CfgEnums propertyId)
        {
            return SingleOptionsByUser?.GetObjectMemberValueAsProperty(propertyId);
        }

        public CfgProperty GetSingleChromiumProperty(CfgEnums propertyId)
        {
            return _chromiumSettingsByUser?.GetObjectMemberValueAsProperty(propertyId);
        }

        /// <summary>
        /// Null until the first temporary attribute is set.
        /// </summary>
        public Dictionary<string, object> TemporarelyPropertyAttributes
        {
            get { return _temporarelyPropertyAttributes; }
        }

        public Dictionary<string, object> TemporarelyPropertyAttributesGlobal
        {
            get { return _temporarelyPropertyAttributesGlobal; }
        }

        public Dictionary<string, object> SingleOptionsByAdmin
        {
            get { return _singleOptionsByAdmin; }
        }

        #region Support for Sap Easy Access

        /// <summary>
        /// Forces the three remote-favorites and menu options off and read-only for this session
        /// through the non-global temporary table; ClearCache or a reload removes these overrides.
        /// </summary>
        public void SetSapEasyAccessToReadOnly()
        {
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_NAVTREE,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_MENUTREE,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_NAVTREE,
                CfgUtil.CustomAttributeID.IsReadOnly, true);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_MENUTREE,
                CfgUtil.CustomAttributeID.IsReadOnly, true);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU,
                CfgUtil.CustomAttributeID.IsReadOnly, true);
        }

        /// <summary>
        /// Forces the same options, plus showing technical names, off and hidden instead of
        /// read-only.
        /// </summary>
        public void SetSapEasyAccessToNonVisible()
        {
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_NAVTREE,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_MENUTREE,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_SHOW_TECHNICAL_NAMES,
                CfgUtil.CustomAttributeID.Value, false);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_NAVTREE,
                CfgUtil.CustomAttributeID.IsNonVisible, true);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_MENUTREE,
                CfgUtil.CustomAttributeID.IsNonVisible, true);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU,
                CfgUtil.CustomAttributeID.IsNonVisible, true);
            SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_SHOW_TECHNICAL_NAMES,
                CfgUtil.CustomAttributeID.IsNonVisible, true);
        }

        #endregion

        //Exception is handled locally
        public async Task ReloadOptions(bool deleteLandscapeCache = true)
        {
            // Clears the migration-state registry entry and every cached option, then reloads from
            // scratch; the emptied command cache makes LoadAndParseOptions rebuild the defaults.
            CfgUtil.DeleteRegistryPathOfMigrationState();
            ClearCache(deleteLandscapeCache);
            await LoadAndParseOptions();
        }

        /// <summary>
        /// Resets only the live user options before reloading with a command reset. The landscape,
        /// browser features and admin tables are kept, and the reload overwrites the admin entries
        /// key by key.
        /// </summary>
        public async Task ReloadCommands()
        {
            // Reset to empty
            if (_singleOptionsByUser != null)
            {
                _singleOptionsByUser = new CfgSingleOptions(true);
            }

            await LoadAndParseOptions(resetCommands: true);
        }

        /// <summary>
        /// Empties every options holder so that the next load starts from defaults: objects are
        /// replaced with new defaults, and tables and lists are cleared. Landscape services are
        /// cleared only when deleteLandscapeCache is true, and the read-only page flags are not
        /// reset.
        /// </summary>
        internal void ClearCache(bool deleteLandscapeCache = true)
        {
            if (LandscapeLocal.Instance.Services != null & deleteLandscapeCache)
            {
                LandscapeLocal.Instance.Services.Clear();
            }

            if (_webbrowserFeature != null)
            {
                _webbrowserFeature = new CfgWebbrowserFeature(true);
            }

            if (PluginSettingsUser != null)
            {
                PluginSettingsUser.Clear();
            }

            if (PluginSettingsAdmin != null)
            {
                PluginSettingsAdmin.Clear();
            }

            if (_singleOptionsByUser != null)
            {
                _singleOptionsByUser = new CfgSingleOptions(true);
            }

            if (_singleOptionsByAdmin != null)
            {
                _singleOptionsByAdmin.Clear();
            }

            if (_temporarelyPropertyAttributes != null)
            {
                _temporarelyPropertyAttributes.Clear();
            }

            if (_temporarelyPropertyAttributesGlobal != null)
            {
                _temporarelyPropertyAttributesGlobal.Clear();
            }

            if (CachedCommands != null)
            {
                CachedCommands.Clear();
            }
        }

        //Exception is handled in presenter
        public object GetSinglePropertyValueByString(string propertyId)
        {
            // Parses the text as a CfgEnums name or number. Numeric text that matches no member
            // returns null with a verbose log, and text that cannot be parsed returns null after a
            // console line.
            object id = null;
            try
            {
                id = (CfgEnums) Enum.Parse(typeof(CfgEnums), propertyId);
                if (!Enum.IsDefined(typeof(CfgEnums), id))
                {
                    Log.Verbose("{0} is not an underlying value of the NwbcPropertyID enumeration.", id);
                    return null;
                }
            }
            catch (ArgumentException)
            {
                Console.WriteLine("{0} is not an underlying value of the NwbcPropertyID enumeration.", id);
                return null;
            }

            return GetSinglePropertyValue((CfgEnums) id);
        }

        #endregion
    }
}
