/*
 * Provides static helpers for the configuration and landscape code: reflection over configuration
 * properties, value conversion, per-user registry access, file and folder locations, cache updates
 * and edits to the landscape XML. A map from numeric property id to PropertyInfo is built lazily
 * by scanning the ConfigurationObject types of one assembly. That map backs the id lookups,
 * ConvertValue and the enum labels, and the labels are cached per enum type. Several members read
 * the NwbcConfiguration, Landscape and LandscapeLocal singletons, so their results depend on how
 * far those are set up. Most of the registry, file, cache and XML helpers catch exceptions, log
 * them, and return null, false or nothing instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.config;
using com.sap.nw.nwbc.util.trace;
using Win32Registry = Microsoft.Win32.Registry;
using Win32RegistryKey = Microsoft.Win32.RegistryKey;
using Win32RegistryValueKind = Microsoft.Win32.RegistryValueKind;

namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// Helpers shared by the configuration and landscape code: attribute lookups, value conversion,
    /// registry access, file locations, cache and landscape XML helpers.
    /// </summary>
    public static class CfgUtil
    {
        /// <summary>
        /// These file names are combined with the app-data folder, the common folder or a
        /// configured folder. The landscape names are appended to a configured path only when
        /// AppendFileNameToFolder decides that path is a folder.
        /// </summary>
        private const string OptionsFileName = "NwbcOptions.xml";
        private const string LandscapeLocalFileName = "SAPUILandscape.xml";
        private const string LandscapeGlobalFileName = "SAPUILandscapeGlobal.xml";
        private const string SapLogonTreeFileName = "SapLogonTree.xml";
        /// <summary>
        /// Read by GetLandscapePathEnvironmentVariable, which expands environment references inside
        /// a set value.
        /// </summary>
        private const string LandscapeEnvironmentVariable = "SAPLOGON_LSXML_FILE";
        /// <summary>
        /// The folder and value name are shared by the read and the delete of the migration state,
        /// so both touch the same HKCU value.
        /// </summary>
        private const string MigrationRegistryFolder = @"Software\SAP\NWBC\LandscapeMigration";
        private const string MigrationRegistryValue = "State";

        /// <summary>
        /// Maps property id to PropertyInfo and is built once, on first use, by BuildPropertyMap.
        /// The true argument makes the Lazy thread-safe, so concurrent first callers share one map.
        /// A failed build leaves the map partly filled or empty rather than throwing, and id
        /// lookups then return null.
        /// </summary>
        private static readonly Lazy<Dictionary<long, PropertyInfo>> PropertiesById =
            new Lazy<Dictionary<long, PropertyInfo>>(BuildPropertyMap, true);

        /// <summary>
        /// Enum member labels per enum type, filled by GetLabels. GetPredefinedValues hands out
        /// copies, so callers cannot change these cached dictionaries.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Dictionary<Enum, string>> LabelsByEnumType =
            new ConcurrentDictionary<Type, Dictionary<Enum, string>>();

        /// <summary>Attribute and override kinds; the names are also parts of override keys.</summary>
        public enum CustomAttributeID
        {
            /// <summary>
            /// Value and IsFinal have no attribute class. They appear only inside override keys of
            /// the form id~kind, as IsPersistent builds for IsNonPersistent.
            /// </summary>
            Value,
            IsFinal,
            IsReadOnly,
            IsNonVisible,
            IsNonPersistent,
            DisplayName,
            DisplayDescription,
            CanBeChangedByUser,
            CanBeSynchronized,
            PropertyID,
            RegistryFolderName,
            RegistryKeyName,
            RegistryValueKind,
            DefaultValue,
            ConstantValue,
            ExpectedCharacterCount,
            MaxLength,
            IsServiceName,
            IsMandatory,
            /// <summary>
            /// GetCustomAttributeTypeByName maps this member to plugin_api.IsRegistryProperty,
            /// while any key text uses this member's own name.
            /// </summary>
            IsRegistryPropperty
        }

        /// <summary>Stands for ids that have no attribute class; it is never applied, so it matches nothing.</summary>
        [AttributeUsage(AttributeTargets.All)]
        private sealed class NoAttribute : Attribute
        {
        }

        #region Extensions

        /// <summary>True when the string is neither null nor empty.</summary>
        public static bool IsSet(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>True when the sequence is not null and holds at least one element.</summary>
        public static bool IsAny<T>(this IEnumerable<T> items)
        {
            // Any() moves the enumerator at most once, so a lazy sequence is started but not
            // consumed.
            return items != null && items.Any();
        }

        #endregion

        #region Attributes and property ids

        /// <summary>Process-wide switch that shows every connection as read-only.</summary>
        public static bool ShowConnectionsAsReadOnly { get; set; }

        /// <summary>Attribute class for an attribute id; never null.</summary>
        public static Type GetCustomAttributeTypeByName(CustomAttributeID id)
        {
            // Every id except Value and IsFinal maps to the plugin_api attribute class of the same
            // name; IsRegistryPropperty maps to IsRegistryProperty.
            switch (id)
            {
                case CustomAttributeID.IsReadOnly:
                    return typeof(plugin_api.IsReadOnly);
                case CustomAttributeID.IsNonVisible:
                    return typeof(plugin_api.IsNonVisible);
                case CustomAttributeID.IsNonPersistent:
                    return typeof(plugin_api.IsNonPersistent);
                case CustomAttributeID.DisplayName:
                    return typeof(plugin_api.DisplayName);
                case CustomAttributeID.DisplayDescription:
                    return typeof(plugin_api.DisplayDescription);
                case CustomAttributeID.CanBeChangedByUser:
                    return typeof(plugin_api.CanBeChangedByUser);
                case CustomAttributeID.CanBeSynchronized:
                    return typeof(plugin_api.CanBeSynchronized);
                case CustomAttributeID.PropertyID:
                    return typeof(plugin_api.PropertyID);
                case CustomAttributeID.RegistryFolderName:
                    return typeof(plugin_api.RegistryFolderName);
                case CustomAttributeID.RegistryKeyName:
                    return typeof(plugin_api.RegistryKeyName);
                case CustomAttributeID.RegistryValueKind:
                    return typeof(plugin_api.RegistryValueKind);
                case CustomAttributeID.DefaultValue:
                    return typeof(plugin_api.DefaultValue);
                case CustomAttributeID.ConstantValue:
                    return typeof(plugin_api.ConstantValue);
                case CustomAttributeID.ExpectedCharacterCount:
                    return typeof(plugin_api.ExpectedCharacterCount);
                case CustomAttributeID.MaxLength:
                    return typeof(plugin_api.MaxLength);
                case CustomAttributeID.IsServiceName:
                    return typeof(plugin_api.IsServiceName);
                case CustomAttributeID.IsMandatory:
                    return typeof(plugin_api.IsMandatory);
                case CustomAttributeID.IsRegistryPropperty:
                    return typeof(plugin_api.IsRegistryProperty);
                // Callers get NoAttribute here rather than null, so a GetCustomAttributes call
                // with the result finds nothing instead of failing.
                default:
                    // Value and IsFinal are only override keys.
                    return typeof(NoAttribute);
            }
        }

        /// <summary>Name of the member that carries the property id; the id's text when none does.</summary>
        public static string GetMemberNameByPropertyID(CfgEnums id)
        {
            // The id is looked up in the reflected property map.
            var property = GetPropertyInfo(id);
            // An id that no scanned property carries falls back to the enum text, so the result is
            // never null.
            return property != null ? property.Name : id.ToString();
        }

        /// <summary>True when the member must not be written to the options file.</summary>
        public static bool IsPersistent(string propertyName, ConfigurationObject configurationObject)
        {
            // Collects all members of that name on the object's runtime type, public or not,
            // static or instance. A null name or object gives none, and so false.
            var members = GetMembers(propertyName, configurationObject);
            if (members.Length == 0)
            {
                return false;
            }

            // Only the first member with a numeric PropertyID supplies the id for the override
            // key.
            var propertyId = GetPropertyId(members);
            if (propertyId.HasValue)
            {
                // The key reads as the CfgEnums text of the id, then ~IsNonPersistent. A true
                // entry in either the user or the global temporary table returns true at once. A
                // false or missing entry falls through to the declared attribute.
                var key = propertyId.Value + "~" + CustomAttributeID.IsNonPersistent;
                var configuration = NwbcConfiguration.Instance;
                if (configuration != null
                    && (IsTrueEntry(configuration.TemporarelyPropertyAttributes, key)
                        || IsTrueEntry(configuration.TemporarelyPropertyAttributesGlobal, key)))
                {
                    return true;
                }
            }

            // Any member carrying IsNonPersistent with Value true makes the result true; an
            // attribute with Value false does not.
            return HasTrueAttribute<plugin_api.IsNonPersistent>(members);
        }

        /// <summary>True when the member carries IsRegistryProperty with value true.</summary>
        public static bool IsRegistryProperty(string propertyName, ConfigurationObject configurationObject)
        {
            return HasTrueAttribute<plugin_api.IsRegistryProperty>(GetMembers(propertyName, configurationObject));
        }

        /// <summary>True when the member carries IsLandscapeProperty with value true.</summary>
        public static bool IsLandscapeProperty(string propertyName, ConfigurationObject configurationObject)
        {
            // Uses the same member lookup as IsPersistent, but consults no override tables.
            return HasTrueAttribute<plugin_api.IsLandscapeProperty>(GetMembers(propertyName, configurationObject));
        }

        /// <summary>True when a changed property with this member name and object waits to be saved.</summary>
        public static bool IsPropertyDirty(string propertyName, ConfigurationObject configurationObject)
        {
            var configuration = NwbcConfiguration.Instance;
            var dirtyProperties = configuration != null ? configuration.DirtyProperties : null;
            if (dirtyProperties == null || propertyName == null)
            {
                return false;
            }

            // ToList snapshots the dirty set before the predicate runs. A match needs the same
            // member name and either the same object or another object of the exact same runtime
            // type. So a dirty name on one instance of a type marks that name dirty for every
            // instance of the type. Two null objects match by reference.
            return dirtyProperties.ToList().Any(property =>
                property != null
                && propertyName.Equals(property.MemberName)
                && (ReferenceEquals(property.CorrespondingConfigurationObject, configurationObject)
                    || (property.CorrespondingConfigurationObject is object owner
                        && configurationObject is object other
                        && owner.GetType() == other.GetType())));
        }

        #endregion

        #region Predefined values and conversion

        /// <summary>Choices of an enum-typed property (member to its name); null for other properties.</summary>
        public static Dictionary<Enum, string> GetPredefinedValues(CfgEnums id)
        {
            // Returns a copy of the cached labels, so callers may change it. An unknown id or a
            // non-enum property gives null.
            var labels = GetLabels(id);
            return labels != null ? new Dictionary<Enum, string>(labels) : null;
        }

        /// <summary>The value unchanged: enum choices are labelled with their member names, so typed reads get the enum itself.</summary>
        public static object GetPredifinedValueByEnum(CfgEnums id, object value)
        {
            return value;
        }

        /// <summary>Enum choice whose label is the given text; null when none matches.</summary>
        public static Enum GetPredifinedKeyByValue(CfgEnums id, string displayText)
        {
            var labels = GetLabels(id);
            if (labels == null || displayText == null)
            {
                return null;
            }

            // The first pass requires an exact, case-sensitive match of the untrimmed text.
            foreach (var pair in labels)
            {
                if (string.Equals(pair.Value, displayText, StringComparison.Ordinal))
                {
                    return pair.Key;
                }
            }

            // The second pass trims the input and ignores case. With labels Small and Large, the
            // input " large " misses the first pass and resolves to Large here.
            foreach (var pair in labels)
            {
                if (string.Equals(pair.Value, displayText.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Key;
                }
            }

            return null;
        }

        /// <summary>Converts a value to the type of the property behind the id.</summary>
        public static object ConvertValue(CfgEnums id, object value)
        {
            // Null values and ids with no mapped property pass through unchanged.
            var property = GetPropertyInfo(id);
            if (value == null || property == null)
            {
                return value;
            }

            // ConvertToType may throw on text it cannot parse, and nothing here catches that.
            return ConvertToType(value, property.PropertyType);
        }

        #endregion

        #region Registry

        /// <summary>Value HKCU\folder\keyName: a DWORD as bool, strings expanded; null when missing.</summary>
        public static object GetRegistryPathByKeyName(string keyName, string registryFolder)
        {
            // Reads only under HKCU; without a folder there is nothing to open.
            if (!registryFolder.IsSet())
            {
                return null;
            }

            try
            {
                using (var key = Win32Registry.CurrentUser.OpenSubKey(registryFolder))
                {
                    // A missing folder yields a null key and so a null result.
                    var value = key?.GetValue(keyName);
                    switch (value)
                    {
                        case null:
                            return null;
                        // Integer values are reported as flags: 0 is false and any other number is
                        // true, so a DWORD 2 reads as true. QWORD values below are treated the
                        // same way.
                        case int number:
                            return number != 0;
                        case long number:
                            return number != 0;
                        case string text:
                            // Strings have environment references expanded here, so a plain string
                            // holding %TEMP% resolves as well.
                            return Environment.ExpandEnvironmentVariables(text);
                        default:
                            // Other kinds, such as binary data or multi-string arrays, come back
                            // as the registry API returns them.
                            return value;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, such as denied access, is logged and read as a missing value.
                Log.LogException(e, "Reading registry value failed: " + registryFolder + "\\" + keyName);
                return null;
            }
        }

        /// <summary>Writes HKCU\folder\keyName with the given kind; "1"/"0" become an int DWORD.</summary>
        public static void SetRegistryValue(string registryFolder, string keyName, string value, Win32RegistryValueKind kind)
        {
            // A missing folder, name or value means nothing is written, and no exception is
            // raised.
            if (!registryFolder.IsSet() || keyName == null || value == null)
            {
                return;
            }

            try
            {
                // CreateSubKey opens the folder, creating it and any missing parents first.
                using (var key = Win32Registry.CurrentUser.CreateSubKey(registryFolder))
                {
                    if (key == null)
                    {
                        Log.Warn("Registry folder could not be opened: " + registryFolder);
                        return;
                    }

                    if (kind == Win32RegistryValueKind.DWord)
                    {
                        // DWORD text goes through ToRegistryNumber. "1" gives 1, text that ToBool
                        // reads as a flag gives 1 or 0, and other text throws FormatException,
                        // which is logged below.
                        key.SetValue(keyName, (int)ToRegistryNumber(value), kind);
                    }
                    else
                    {
                        key.SetValue(keyName, value, kind);
                    }
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not thrown, so the caller cannot tell whether the write
                // happened.
                Log.LogException(e, "Writing registry value failed: " + registryFolder + "\\" + keyName);
            }
        }

        /// <summary>Stored landscape migration state (HKCU\Software\SAP\NWBC\LandscapeMigration, State); null when none.</summary>
        public static string GetLandscapeMigrationState()
        {
            try
            {
                using (var key = Win32Registry.CurrentUser.OpenSubKey(MigrationRegistryFolder))
                {
                    var value = key?.GetValue(MigrationRegistryValue);
                    // Any stored kind is returned as invariant-culture text, so a DWORD 3 reads as
                    // "3".
                    return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : null;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Reading landscape migration state failed");
                return null;
            }
        }

        /// <summary>Deletes the stored landscape migration state so that the check runs again.</summary>
        public static void DeleteRegistryPathOfMigrationState()
        {
            try
            {
                // The folder is opened writable. A missing folder gives a null key, so there is
                // nothing to delete.
                using (var key = Win32Registry.CurrentUser.OpenSubKey(MigrationRegistryFolder, true))
                {
                    // The false argument means a missing value is not treated as an error.
                    key?.DeleteValue(MigrationRegistryValue, false);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Deleting landscape migration state failed");
            }
        }

        #endregion

        #region Paths

        /// <summary>The user's options file (the file Save writes).</summary>
        public static string UserConfigFilePath => Path.Combine(ConfigUtil.GetAppDataPath(true), OptionsFileName);

        /// <summary>The administrator's options file.</summary>
        public static string AdminConfigFilePath => Path.Combine(ConfigUtil.GetAppDataPath(false), OptionsFileName);

        /// <summary>Common folder of the logon pad files: ApplicationData/SAP/Common.</summary>
        public static string GetSapCommonPath()
        {
            // Per-user application data folder. The logon pad files, the default local landscape
            // and the copy of the global landscape all resolve below it.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP", "Common");
        }

        /// <summary>The logon pad tree file in the common folder.</summary>
        public static string SapLogonTreeFilePath => Path.Combine(GetSapCommonPath(), SapLogonTreeFileName);

        /// <summary>Local landscape file as loaded, else the one the next load reads (where its backups go).</summary>
        public static string LandscapeLocalCommonFolderPath
        {
            get
            {
                try
                {
                    // Prefers the path of the landscape already loaded. When that yields no local
                    // path, or reading it throws, the path from GetLandscapeLocalFilePath is used
                    // instead.
                    var loadedPath = WebUtil.ToLocalPath(LandscapeLocal.Instance?.LandscapeFilePath);
                    if (loadedPath.IsSet())
                    {
                        return loadedPath;
                    }
                }
                catch (Exception e)
                {
                    Log.LogException(e, "Local landscape path could not be read");
                }

                // .Result does not wait here, because GetLandscapeLocalFilePath returns an already
                // completed task.
                return WebUtil.ToLocalPath(GetLandscapeLocalFilePath().Result);
            }
        }

        /// <summary>Copy of the global landscape file in the common folder.</summary>
        public static string LandscapeGlobalCommonFolderPath => Path.Combine(GetSapCommonPath(), LandscapeGlobalFileName);

        /// <summary>Ini file of the logon pad for the connection type; null for other types.</summary>
        public static string GetIniFilePath(NwbcConnectionTypeID connectionType)
        {
            // Only the two GUI connection types have ini files; every other type gives null, which
            // callers must handle.
            switch (connectionType)
            {
                case NwbcConnectionTypeID.SAPGUI:
                    return Path.Combine(GetSapCommonPath(), "saplogon.ini");
                case NwbcConnectionTypeID.SAPGUI_SHORTCUT:
                    return Path.Combine(GetSapCommonPath(), "sapshortcut.ini");
                default:
                    return null;
            }
        }

        /// <summary>Value of the environment variable SAPLOGON_LSXML_FILE, or null.</summary>
        public static Task<string> GetLandscapePathEnvironmentVariable()
        {
            // An unset or empty variable is returned as it is (null or empty), without expansion.
            var value = Environment.GetEnvironmentVariable(LandscapeEnvironmentVariable);
            return Task.FromResult(value.IsSet() ? Environment.ExpandEnvironmentVariables(value) : value);
        }

        /// <summary>Local landscape file or URL from the user path option, else the common default.</summary>
        public static Task<string> GetLandscapeLocalFilePath()
        {
            // The user path option may name a folder, a file or a URL; ReadPathOption has already
            // trimmed it and expanded environment references.
            var configured = ConvertUtils.ConvertStringToPath(ReadPathOption(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH));
            // A configured folder gets the local landscape file name appended, while a file path
            // or URL is used unchanged. With no option set, the file in the common folder is used.
            var path = configured.IsSet()
                ? AppendFileNameToFolder(configured, LandscapeLocalFileName)
                : Path.Combine(GetSapCommonPath(), LandscapeLocalFileName);
            return Task.FromResult(path);
        }

        /// <summary>Global landscape path or URL ("" when none); Key tells whether it must be copied to the common folder.</summary>
        public static Task<KeyValuePair<bool, string>> GetLandscapeGlobalFilePath()
        {
            // A file: URI becomes a local path: the landscape loader reads only paths and URLs.
            var configured = ConvertUtils.ConvertStringToPath(ReadPathOption(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH));
            // Without an admin path the result is false with an empty string, not null.
            if (!configured.IsSet())
            {
                return Task.FromResult(new KeyValuePair<bool, string>(false, string.Empty));
            }

            var path = AppendFileNameToFolder(configured, LandscapeGlobalFileName);
            var localPath = WebUtil.ToLocalPath(path);
            // A copy is needed when the path has no local form, such as a URL, or when its folder
            // differs from the common folder. A global file on a share therefore gives true, and
            // one already in the common folder gives false.
            var copyNeeded = localPath == null || !IsSameFolder(Path.GetDirectoryName(localPath), GetSapCommonPath());
            return Task.FromResult(new KeyValuePair<bool, string>(copyNeeded, path));
        }

        #endregion

        #region Files, streams and cache

        /// <summary>True when the file can be opened for writing, or created in a writable folder.</summary>
        public static bool IsFileAccessible(string path)
        {
            return IsFileAccessible(path, out _);
        }

        /// <summary>As IsFileAccessible(path); the exception is set whenever false is returned.</summary>
        public static bool IsFileAccessible(string path, out Exception exception)
        {
            exception = null;
            try
            {
                // A path with no local form fails here without touching the disk.
                var localPath = WebUtil.ToLocalPath(path);
                if (!localPath.IsSet())
                {
                    exception = new ArgumentException("Not a local file path: " + path);
                    return false;
                }

                if (File.Exists(localPath))
                {
                    // Opening read-write with shared access checks write permission without
                    // shutting out other readers or writers. The stream is closed again at once.
                    using (new FileStream(localPath, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                    }

                    return true;
                }

                // An existing folder of that name is reported as not accessible rather than
                // probed.
                if (Directory.Exists(localPath))
                {
                    exception = new UnauthorizedAccessException("Path is a folder: " + path);
                    return false;
                }

                // For a file that does not exist yet, its parent folder is created if needed and a
                // probe file is written and deleted there. This means the check can leave a new
                // empty folder behind.
                var folder = Path.GetDirectoryName(Path.GetFullPath(localPath));
                if (!folder.IsSet())
                {
                    exception = new DirectoryNotFoundException("No folder for: " + path);
                    return false;
                }

                Directory.CreateDirectory(folder);
                ProbeFolder(folder);
                return true;
            }
            catch (Exception e)
            {
                // Every failure ends here with the exception kept for the caller; nothing
                // propagates.
                exception = e;
                Log.Verbose("File is not accessible: " + path + " - " + e.Message);
                return false;
            }
        }

        /// <summary>Creates the cache folder if needed and checks that it is writable.</summary>
        public static bool CheckForCacheFolder(string cacheLocation, string lastUsedCacheLocation)
        {
            // Without a location there is no cache folder to check.
            if (!cacheLocation.IsSet())
            {
                return false;
            }

            try
            {
                Directory.CreateDirectory(cacheLocation);
                // Writing and deleting a probe file proves write access, which the mere existence
                // of the folder would not.
                ProbeFolder(cacheLocation);
                // A changed location is only logged; the old folder is neither moved nor cleaned
                // here.
                if (lastUsedCacheLocation.IsSet() && !IsSameFolder(cacheLocation, lastUsedCacheLocation))
                {
                    Log.Verbose("Cache location changed from " + lastUsedCacheLocation + " to " + cacheLocation);
                }

                return true;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Cache folder is not usable: " + cacheLocation);
                return false;
            }
        }

        /// <summary>UTF-8 stream of the text, positioned at 0.</summary>
        public static Stream GenerateStreamFromString(string value)
        {
            // Null text gives an empty stream instead of an exception.
            var stream = new MemoryStream(Encoding.UTF8.GetBytes(value ?? string.Empty));
            stream.Position = 0;
            return stream;
        }

        /// <summary>Last-Modified stamp of a URL or file; null when unknown.</summary>
        public static async Task<string> GetLastModifiedOfDestination(string url)
        {
            if (!url.IsSet())
            {
                return null;
            }

            try
            {
                // The URL is trimmed first. Any failure, such as a network error, is logged and
                // reported as null.
                return await WebUtil.GetLastModifiedAsync(url.Trim()).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Log.LogException(e, "Last modified could not be read for: " + url);
                return null;
            }
        }

        /// <summary>Stores content under the trimmed key with its stamp and the time of this contact.</summary>
        public static void UpdateCache(string content, string key, string lastModified, CacheManagerType cacheManagerType,
            int retries, NWBCCacheType cacheType = NWBCCacheType.FILE, bool asString = true, object context = null)
        {
            // Nothing is cached without a key or content, but empty content is still stored.
            if (!key.IsSet() || content == null)
            {
                return;
            }

            try
            {
                var cacheManager = CacheManagerFactory.GetCacheManager(cacheManagerType, true);
                // The key is trimmed, so " a " and "a" share one entry.
                var entry = cacheManager.GetOrCreateCacheEntry(key.Trim());
                // The contact time is local time in fourteen digits, year first, built with the
                // invariant culture.
                entry.lastContactWithServer = DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                cacheManager.AddContent(entry, lastModified, content);
                // The whole store is saved after each update, even for a single entry.
                cacheManager.SaveAll();
            }
            catch (Exception e)
            {
                Log.LogException(e, "Cache update failed for: " + key);
            }
        }

        /// <summary>Expiry window of cached landscapes in hours (config entry); "" when not set.</summary>
        public static string GetLandscapeCacheExpiryPeriod()
        {
            // A missing entry reads as empty text rather than null, so callers need to handle only
            // one case.
            return ConfigManager.Instance.ReadValue<string>(ConfigEntry.LandscapeCacheExpiryPeriod) ?? string.Empty;
        }

        #endregion

        #region Landscape

        /// <summary>Per-system status URL: the SingleSystemStatusURL value followed by the SID; null when not configured.</summary>
        public static string GetSystemStatusUrl(string systemId)
        {
            // The prefix is used as it is, and the SID is trimmed and URI-escaped. A prefix P and
            // " AB C " give P followed by AB%20C. A missing prefix or SID gives null.
            var prefix = Landscape.Instance.GetConfigurationValue(LandscapeAccessor.SingleSystemStatus);
            return prefix.IsSet() && systemId.IsSet() ? prefix + Uri.EscapeDataString(systemId.Trim()) : null;
        }

        /// <summary>Merges configuration parameters into the target, Landscape.Instance when null.</summary>
        public static void AddConfigParametersFromInclude(Dictionary<string, string> parameters, LandscapeAccessor target)
        {
            // With nothing to merge, the target is not touched, not even to create its dictionary.
            if (parameters == null || parameters.Count == 0)
            {
                return;
            }

            try
            {
                // A null target means the Landscape singleton.
                target = target ?? Landscape.Instance;
                if (target.ConfigurationParameters == null)
                {
                    target.ConfigurationParameters = new Dictionary<string, string>();
                }

                // Later values overwrite existing keys of the same name; null keys are skipped
                // because the dictionary rejects them.
                foreach (var pair in parameters.ToList())
                {
                    if (pair.Key != null)
                    {
                        target.ConfigurationParameters[pair.Key] = pair.Value;
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Configuration parameters could not be added");
            }
        }

        /// <summary>Sets the global landscape path as the index-0 include of the local landscape.</summary>
        public static void UpdateIncludeByGlobalLandscapePath(string globalLandscapePath)
        {
            if (!globalLandscapePath.IsSet())
            {
                return;
            }

            // With no local landscape loaded, the call does nothing.
            LandscapeLocal.Instance?.SetLandscapeFileOnServerPathAsInclude(globalLandscapePath);
        }

        /// <summary>First Include child; with indexZeroOnly only the one with index "0".</summary>
        public static XElement GetFirstIncludeAsXElement(XElement includes, bool indexZeroOnly)
        {
            if (includes == null)
            {
                return null;
            }

            // The index attribute is compared after trimming, so " 0 " counts as index 0. Without
            // indexZeroOnly, the first Include in document order is returned.
            return includes.Elements("Include").FirstOrDefault(include =>
                !indexZeroOnly || string.Equals(((string)include.Attribute("index"))?.Trim(), "0", StringComparison.Ordinal));
        }

        /// <summary>Service child with that uuid; null when none or no parent.</summary>
        public static XElement GetServiceAsXElementByGuid(string guid, XElement servicesParent)
        {
            // Only direct children are searched, and IsUuid trims both uuids and ignores case.
            return FindChildByUuid(servicesParent, "Service", guid);
        }

        /// <summary>Workspace child with the workspace's uuid.</summary>
        public static XElement GetWorkspaceAsXElementByGuid(Workspace workspace, XElement workspacesParent)
        {
            return FindChildByUuid(workspacesParent, "Workspace", workspace?.GUID);
        }

        /// <summary>Node child with the node's uuid.</summary>
        public static XElement GetWorkspaceNodeAsXElementByGuid(XElement parent, WorkspaceNode node)
        {
            return FindChildByUuid(parent, "Node", node?.GUID);
        }

        /// <summary>Item child with that uuid.</summary>
        public static XElement GetWorkspaceItemAsXElementByGuid(XElement parent, string itemGuid)
        {
            return FindChildByUuid(parent, "Item", itemGuid);
        }

        /// <summary>Item with that uuid anywhere below the workspace; out the uuid of its direct holder.</summary>
        public static XElement GetWorkspaceItemAsXElementByGuid(XElement workspace, string itemGuid, out string parentNodeUuid)
        {
            // The out value is cleared first, so it is null whenever the item is not found.
            parentNodeUuid = null;
            if (workspace == null || !itemGuid.IsSet())
            {
                return null;
            }

            // The workspace's own Item children are checked before any Node, and a hit reports the
            // workspace's uuid as the holder.
            var item = FindChildByUuid(workspace, "Item", itemGuid);
            if (item != null)
            {
                parentNodeUuid = (string)workspace.Attribute("uuid");
                return item;
            }

            // Nodes are searched depth-first in document order. The recursive call resets
            // parentNodeUuid on branches that miss, so only the branch holding the item leaves it
            // set.
            foreach (var node in workspace.Elements("Node"))
            {
                item = GetWorkspaceItemAsXElementByGuid(node, itemGuid, out parentNodeUuid);
                if (item != null)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>Messageserver child with that uuid.</summary>
        public static XElement GetMessageServerAsXElementByGuid(XElement parent, string guid)
        {
            return FindChildByUuid(parent, "Messageserver", guid);
        }

        /// <summary>Removes the item's Item elements from the local landscape document.</summary>
        public static void DeleteWorkspaceItemFromXDocument(WorkspaceItem item)
        {
            // Every Item with that uuid anywhere under Workspaces is removed, so an item placed in
            // several workspaces disappears from each of them.
            RemoveFromWorkspaces("Item", item?.GUID);
        }

        /// <summary>Removes the node's element from the local landscape document.</summary>
        public static void DeleteWorkspaceNodeFromXDocument(WorkspaceNode node)
        {
            // A Workspace is also a WorkspaceNode. It is removed from the top-level workspace list
            // rather than searched as a Node.
            if (node is Workspace workspace)
            {
                DeleteWorkspaceFromXDocument(workspace);
                return;
            }

            RemoveFromWorkspaces("Node", node?.GUID);
        }

        /// <summary>Removes the workspace's element from the local landscape document.</summary>
        public static void DeleteWorkspaceFromXDocument(Workspace workspace)
        {
            // Only Workspace elements directly under /Landscape/Workspaces match, and only the
            // in-memory document is changed.
            RemoveByPath("/Landscape/Workspaces/Workspace", workspace?.GUID);
        }

        /// <summary>Removes the service's element from the local landscape document.</summary>
        public static void DeleteServiceFromXDocument(LandscapeService service)
        {
            // Only Service elements directly under /Landscape/Services match, and all of them with
            // that uuid are removed.
            RemoveByPath("/Landscape/Services/Service", service?.GUID);
        }

        #endregion

        #region Private helpers

        private static Dictionary<long, PropertyInfo> BuildPropertyMap()
        {
            var map = new Dictionary<long, PropertyInfo>();
            try
            {
                Type[] types;
                try
                {
                    // Scans every type in the assembly that defines ConfigurationObject.
                    types = typeof(ConfigurationObject).Assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    // When some types fail to load, the ones that did load are kept. One type that
                    // cannot load on this runtime therefore does not empty the whole map.
                    types = e.Types.Where(type => type != null).ToArray();
                }

                // The order decides which property owns a shared id. ConfigurationObject comes
                // first, then CfgSingleOptions, then the rest sorted by full name. The first type
                // to claim an id keeps it.
                var configurationTypes = types
                    .Where(IsConfigurationType)
                    .OrderBy(type => type == typeof(ConfigurationObject) ? 0 : type == typeof(CfgSingleOptions) ? 1 : 2)
                    .ThenBy(type => type.FullName, StringComparer.Ordinal);

                foreach (var type in configurationTypes)
                {
                    AddPropertiesOfType(type, map);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Property id map could not be built");
            }

            return map;
        }

        private static bool IsConfigurationType(Type type)
        {
            try
            {
                // IsAssignableFrom may have to load the type's dependencies and can throw, in
                // which case the type is skipped.
                return typeof(ConfigurationObject).IsAssignableFrom(type);
            }
            catch (Exception)
            {
                // A type whose field types cannot be loaded on this runtime.
                return false;
            }
        }

        private static void AddPropertiesOfType(Type type, Dictionary<long, PropertyInfo> map)
        {
            try
            {
                // DeclaredOnly makes each type add only its own properties; inherited ones are
                // picked up when their declaring type is scanned.
                const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
                foreach (var property in type.GetProperties(flags))
                {
                    // Only the first PropertyID attribute counts, and a value that does not
                    // convert to a number is skipped like a missing one.
                    var attribute = property.GetCustomAttributes(typeof(plugin_api.PropertyID), true)
                        .OfType<plugin_api.PropertyID>().FirstOrDefault();
                    var id = ToIdNumber(attribute?.Value);
                    if (!id.HasValue)
                    {
                        continue;
                    }

                    // The first claimant keeps the id. A later property with the same id and
                    // another name is logged and ignored. The same name again, as for an override
                    // in a subclass, is skipped silently.
                    if (!map.TryGetValue(id.Value, out var known))
                    {
                        map.Add(id.Value, property);
                    }
                    else if (known.Name != property.Name)
                    {
                        Log.Warn("Property id " + id.Value + " is used by " + known.Name + " and " + property.Name);
                    }
                }
            }
            catch (Exception e)
            {
                // A type whose properties cannot be read is skipped, and the scan goes on with the
                // next type.
                Log.Warn("Properties of " + type.FullName + " could not be read: " + e.Message);
            }
        }

        private static PropertyInfo GetPropertyInfo(CfgEnums id)
        {
            PropertyInfo property;
            // Ids are compared as long, the same key type that ToIdNumber produces for attribute
            // values.
            return PropertiesById.Value.TryGetValue((long)id, out property) ? property : null;
        }

        private static long? ToIdNumber(object value)
        {
            if (value == null)
            {
                return null;
            }

            try
            {
                // Accepts anything Convert.ToInt64 takes, such as numbers, numeric text or an enum
                // member; anything else gives null.
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Dictionary<Enum, string> GetLabels(CfgEnums id)
        {
            var property = GetPropertyInfo(id);
            if (property == null)
            {
                return null;
            }

            // Nullable types are unwrapped, so an option of type T? still gets the labels of T.
            var enumType = GetCoreType(property.PropertyType);
            if (!enumType.IsEnum)
            {
                return null;
            }

            // Under a race GetOrAdd may run the builder more than once, but only one dictionary is
            // kept per type.
            return LabelsByEnumType.GetOrAdd(enumType, type =>
            {
                var labels = new Dictionary<Enum, string>();
                foreach (var name in Enum.GetNames(type))
                {
                    var key = (Enum)Enum.Parse(type, name);
                    // Names sharing one value map to the same key, so only the first name listed
                    // keeps the label.
                    if (!labels.ContainsKey(key))
                    {
                        labels.Add(key, name);
                    }
                }

                return labels;
            });
        }

        private static Type GetCoreType(Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        private static bool IsNumericType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    // Enums share the integer type codes, so they are excluded explicitly.
                    return !type.IsEnum;
                default:
                    return false;
            }
        }

        private static object ConvertToType(object value, Type targetType)
        {
            // Only reference types and Nullable<T> can take null, so only they turn blank text
            // into null below.
            var isNullable = Nullable.GetUnderlyingType(targetType) != null || !targetType.IsValueType;
            var type = GetCoreType(targetType);
            // A value that is already of the target type, or a subtype of it, is returned as it
            // is.
            if (type.IsInstanceOfType(value))
            {
                return value;
            }

            var text = value as string;
            // Blank text for a nullable non-string target means no value. For a plain int it falls
            // through, and the number parse below throws.
            if (text != null && text.Trim().Length == 0 && type != typeof(string) && isNullable)
            {
                return null;
            }

            if (type.IsEnum)
            {
                if (text != null || value is Enum)
                {
                    // Text and members of other enums are parsed by name, ignoring case.
                    // Enum.Parse also accepts numeric text and comma-separated flag names, such as
                    // "Large" or "2".
                    return Enum.Parse(type, value.ToString().Trim(), true);
                }

                if (IsNumericType(value.GetType()))
                {
                    // Numbers map by value, even to values with no named member: 7 becomes the
                    // enum value 7.
                    return Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }

                // Anything else is returned unconverted.
                return value;
            }

            if (type.IsArray)
            {
                var elementType = type.GetElementType();
                IEnumerable<object> parts;
                if (text != null)
                {
                    // Text is split on commas and each trimmed part is converted, so "1, 2,3"
                    // becomes an int array of 1, 2 and 3.
                    parts = text.Split(',').Select(part => (object)part.Trim());
                }
                else if (value is IEnumerable sequence)
                {
                    // Other sequences are converted element by element, and a single non-sequence
                    // value becomes a one-element array.
                    parts = sequence.Cast<object>();
                }
                else
                {
                    parts = new[] { value };
                }

                // Null parts are passed on as null without conversion.
                var converted = parts.Select(part => part == null ? null : ConvertToType(part, elementType)).ToList();
                var array = Array.CreateInstance(elementType, converted.Count);
                for (var i = 0; i < converted.Count; i++)
                {
                    array.SetValue(converted[i], i);
                }

                return array;
            }

            if (type == typeof(string))
            {
                if (value is IEnumerable sequence && !(value is string))
                {
                    // Non-string sequences are joined with commas, the reverse of the array split
                    // above: an int array of 1 and 2 becomes "1,2".
                    return string.Join(",", sequence.Cast<object>().Select(part => Convert.ToString(part, CultureInfo.InvariantCulture)));
                }

                // The invariant culture writes 1.5 as "1.5" whatever the user's locale.
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }

            if (type == typeof(bool) && text != null)
            {
                // ToBool is tried first for the spellings it accepts. Otherwise bool.Parse takes
                // True or False in any case and throws on anything else.
                var flag = text.ToBool();
                if (flag.HasValue)
                {
                    return flag.Value;
                }

                return bool.Parse(text.Trim());
            }

            if (text != null && IsNumericType(type))
            {
                // Numeric text is parsed with the invariant culture, so "125.5" means one hundred
                // twenty-five and a half even under a comma-decimal locale. Bad text throws
                // FormatException.
                return Convert.ChangeType(text.Trim(), type, CultureInfo.InvariantCulture);
            }

            if (value is IConvertible && (IsNumericType(type) || type == typeof(bool)))
            {
                // Other convertible values go through Convert.ChangeType, such as an int into a
                // double, or a double into a bool where non-zero is true.
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }

            // Other targets, such as classes with no rule here, get the value back unchanged.
            return value;
        }

        private static MemberInfo[] GetMembers(string memberName, ConfigurationObject configurationObject)
        {
            if (memberName == null || configurationObject == null)
            {
                return new MemberInfo[0];
            }

            // Returns public and non-public, static and instance members of that name; overloaded
            // methods yield several.
            return configurationObject.GetType().GetMember(memberName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        }

        private static CfgEnums? GetPropertyId(IEnumerable<MemberInfo> members)
        {
            foreach (var member in members)
            {
                var attribute = member.GetCustomAttributes(typeof(plugin_api.PropertyID), true)
                    .OfType<plugin_api.PropertyID>().FirstOrDefault();
                var id = ToIdNumber(attribute?.Value);
                if (id.HasValue)
                {
                    // Enum.ToObject also accepts ids with no named CfgEnums member, in which case
                    // the override key holds the number.
                    return (CfgEnums)Enum.ToObject(typeof(CfgEnums), id.Value);
                }
            }

            return null;
        }

        private static bool HasTrueAttribute<TAttribute>(IEnumerable<MemberInfo> members) where TAttribute : BooleanCustomAttribute
        {
            // Inherited attributes count as well, but only one whose Value is true.
            return members.Any(member => member.GetCustomAttributes(typeof(TAttribute), true)
                .OfType<TAttribute>().Any(attribute => attribute.Value));
        }

        private static bool IsTrueEntry(Dictionary<string, object> entries, string key)
        {
            // A missing table, a missing key or a null entry all read as false.
            if (entries == null || !entries.TryGetValue(key, out var value) || value == null)
            {
                return false;
            }

            if (value is bool flag)
            {
                return flag;
            }

            // A non-bool entry is judged by its text, so the string "true" counts when ToBool
            // accepts it.
            return value.ToString().ToBool() == true;
        }

        private static string ReadPathOption(CfgEnums id)
        {
            try
            {
                // Reads through the configuration singleton, so a value that is not a string reads
                // as unset.
                var value = NwbcConfiguration.Instance?.GetSinglePropertyValue(id) as string;
                // Blank values give null so callers fall back to their defaults. Otherwise the
                // value is trimmed and its environment references are expanded.
                return value.IsSet() ? Environment.ExpandEnvironmentVariables(value.Trim()) : null;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Option could not be read: " + id);
                return null;
            }
        }

        private static string AppendFileNameToFolder(string path, string fileName)
        {
            // URLs and file URIs are taken to name the file itself, so no file name is appended to
            // them.
            if (WebUtil.IsUrlDestination(path) || WebUtil.IsUriFileDestination(path))
            {
                return path;
            }

            try
            {
                var endsWithSeparator = path.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                    || path.EndsWith(Path.AltDirectorySeparatorChar.ToString(), StringComparison.Ordinal);
                // A path counts as a folder when it exists as one, ends in a separator, or is
                // neither an existing file nor has an extension. A path ending in cfg gets the
                // file name appended; one ending in my.xml does not.
                var isFolder = Directory.Exists(path)
                    || endsWithSeparator
                    || (!File.Exists(path) && !Path.GetExtension(path).IsSet());
                return isFolder ? Path.Combine(path, fileName) : path;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Path could not be checked: " + path);
                // If the checks throw, for example on invalid characters, the path is used as
                // given.
                return path;
            }
        }

        private static bool IsSameFolder(string first, string second)
        {
            if (!first.IsSet() || !second.IsSet())
            {
                return false;
            }

            try
            {
                // Case is ignored only where backslash is the separator; elsewhere case counts.
                var comparison = Path.DirectorySeparatorChar == '\\' ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                // Paths are made full and trailing separators are dropped, so a/b/ and a/b compare
                // equal. Paths that cannot be resolved compare as different.
                var a = Path.GetFullPath(first).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var b = Path.GetFullPath(second).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                return string.Equals(a, b, comparison);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void ProbeFolder(string folder)
        {
            // The random name keeps the probe from clashing with existing files or parallel
            // probes. A failed write or delete propagates to the caller, which treats it as no
            // access.
            var probe = Path.Combine(folder, "~probe_" + Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(probe, string.Empty);
            File.Delete(probe);
        }

        private static long ToRegistryNumber(string value)
        {
            var text = value.Trim();
            // Numbers come first, so "42" gives 42; only text that is not a number is tried as a
            // flag.
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            var flag = text.ToBool();
            if (flag.HasValue)
            {
                return flag.Value ? 1 : 0;
            }

            // Text that is neither a number nor a flag throws; SetRegistryValue logs this and
            // writes nothing.
            throw new FormatException("Not a registry number: " + value);
        }

        private static XElement FindChildByUuid(XElement parent, string elementName, string guid)
        {
            if (parent == null || !guid.IsSet())
            {
                return null;
            }

            // If several children share a uuid, the first in document order wins.
            return parent.Elements(elementName).FirstOrDefault(element => IsUuid(element, guid));
        }

        private static bool IsUuid(XElement element, string guid)
        {
            var uuid = (string)element.Attribute("uuid");
            // Both uuids are trimmed and compared ignoring case, so " ABC-1 " matches "abc-1". An
            // element without a uuid never matches.
            return uuid != null && string.Equals(uuid.Trim(), guid.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        private static XDocument LocalLandscapeDocument()
        {
            // Null when no local landscape is loaded, and the removal helpers then do nothing.
            return LandscapeLocal.Instance?.LandscapeAsXDocument;
        }

        private static void RemoveFromWorkspaces(string elementName, string guid)
        {
            try
            {
                var document = LocalLandscapeDocument();
                if (document == null || !guid.IsSet())
                {
                    return;
                }

                // Descendants reaches items or nodes at any depth under every Workspaces element.
                var matches = document.XPathSelectElements("/Landscape/Workspaces")
                    .SelectMany(workspaces => workspaces.Descendants(elementName))
                    .Where(element => IsUuid(element, guid))
                    .ToList();
                // The matches are collected before any is removed, so removal does not disturb the
                // query's enumeration.
                foreach (var element in matches)
                {
                    element.Remove();
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Removing " + elementName + " " + guid + " from the landscape failed");
            }
        }

        private static void RemoveByPath(string path, string guid)
        {
            try
            {
                var document = LocalLandscapeDocument();
                if (document == null || !guid.IsSet())
                {
                    return;
                }

                // Uses the same collect-then-remove order. XPath reaches only the exact path, so
                // elements of that name elsewhere in the document are kept.
                var matches = document.XPathSelectElements(path).Where(element => IsUuid(element, guid)).ToList();
                foreach (var element in matches)
                {
                    element.Remove();
                }
            }
            catch (Exception e)
            {
                Log.LogException(e, "Removing " + path + " " + guid + " from the landscape failed");
            }
        }

        #endregion
    }
}
