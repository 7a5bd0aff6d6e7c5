/*
 * Tests the option handling of the NwbcConfiguration singleton. Its private steps are called
 * through reflection: LoadOptionsFile for admin and user files, TryLoadRemoteOptions for the
 * remote pointer file, then typed reads, sets, saves and change events. Reset clears caches,
 * queued events, handlers and dirty properties, and deletes the user file, its backup and the
 * remote pointer. Each test therefore starts from defaults, and Dispose leaves the same state for
 * the next one. Message boxes go to the Box recorder, except in the tests that compile and start a
 * child process to see whether a box ends the client.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.util.cache;
using Microsoft.Win32;
using Xunit;

namespace com.sap.nw.nwbc.config.tests
{
    /// <summary>Option jobs of NwbcConfiguration, loaded through the steps below Initialize (WPF is absent here).</summary>
    public class OptionsTests : IDisposable
    {
        /// <summary>
        /// Covers private, public, instance and static members, so Field, Set and Call find a
        /// member whatever its access.
        /// </summary>
        private const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        private const string LanguageKey = @"Software\SAP\General";
        private static readonly NwbcConfiguration Cfg = NwbcConfiguration.Instance;
        private readonly Box _box = new Box();
        /// <summary>
        /// Culture at construction, restored in Dispose because some tests switch to de-DE.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        /// <summary>
        /// Admin options: Theme is Final and so beats the user; Fontsize is hidden but still
        /// overridable by the user; NoSuchOption and the empty EnableSapEasyAccess check that odd
        /// content is tolerated without a message.
        /// </summary>
        private const string Admin = @"<NwbcOptions>
  <SingleOptions>
    <Theme Final='true'>BELIZE</Theme>
    <Fontsize Visible='false'>120</Fontsize>
    <CanvasFontSize Visible='true'>Larger</CanvasFontSize>
    <LoginScreenWidth>700.5</LoginScreenWidth>
    <MaxWdaSessions>7</MaxWdaSessions>
    <ShowConnectionTypes>NWBC, FIORI</ShowConnectionTypes>
    <DefaultConnectionBaseUrls>/a, /b</DefaultConnectionBaseUrls>
    <EnableSapEasyAccess></EnableSapEasyAccess>
    <NoSuchOption>x</NoSuchOption>
  </SingleOptions>
  <ChromiumSettings>
    <DownloadPath>/admin/dl</DownloadPath>
    <StorageQuotaLimit>300</StorageQuotaLimit>
    <ParallelCacheMode>disk</ParallelCacheMode>
  </ChromiumSettings>
  <WebbrowserFeatures>
    <EnableBrowserEmulation>false</EnableBrowserEmulation>
    <UiBlockedTimeout>12</UiBlockedTimeout>
  </WebbrowserFeatures>
</NwbcOptions>";

        /// <summary>
        /// User options, with worked precedence: Theme SAP_FIORI loses to admin Final BELIZE;
        /// Fontsize 90 beats admin 120; LoginScreenWidth 1 leaves admin 700.5; bogus TraceLevel
        /// reads as Off; quota 999 leaves admin 300; UiBlockedTimeout 99 leaves admin 12;
        /// DownloadPath /user/dl wins.
        /// </summary>
        private const string User = @"<NwbcOptions>
  <SingleOptions>
    <Theme>SAP_FIORI</Theme>
    <Fontsize>90</Fontsize>
    <LoginScreenWidth>1</LoginScreenWidth>
    <TraceLevel>bogus</TraceLevel>
  </SingleOptions>
  <ChromiumSettings>
    <DownloadPath>/user/dl</DownloadPath>
    <StorageQuotaLimit>999</StorageQuotaLimit>
  </ChromiumSettings>
  <WebbrowserFeatures><UiBlockedTimeout>99</UiBlockedTimeout></WebbrowserFeatures>
</NwbcOptions>";

        public OptionsTests()
        {
            TestEnv.Init();
            Reset();
        }

        public void Dispose()
        {
            Reset();
            CultureInfo.CurrentCulture = _culture;
        }

        private void Reset()
        {
            // Drops cached options and the parsed user document, so the next Load reads its file
            // afresh.
            Cfg.ClearCache(false);
            Set("OptionsUserAsXDocument", null);
            // A fresh user Chromium set replaces values left by earlier tests.
            Set("_chromiumSettingsByUser", new CfgChromiumSettings(true));
            Set("_dialogInterface", _box);
            // Null makes the accessibility check run again instead of reusing an earlier answer.
            Set("_isConfigFileAccessible", null);
            // Queued events are held in lists or dictionaries; each field is cleared whichever of
            // the two it is.
            foreach (var name in new[] { "_propertyChangedEvents", "_serviceAddedEvents", "_serviceRenamedEvents" })
            {
                var list = Field(name).GetValue(Cfg);
                (list as IList)?.Clear();
                (list as IDictionary)?.Clear();
            }
            // Handlers added by earlier tests are dropped, so they can't log into this one.
            foreach (var name in new[] { "PropertyChanged", "ServiceAdded", "ServiceRenamed", "ServiceDeleted" })
            {
                Set(name, null);
            }
            Cfg.DirtyProperties.Clear();
            NwbcConfiguration.IsSingleOptionsPageReadOnly = false;
            Environment.SetEnvironmentVariable("SAPLOGON_LSXML_FILE", null);
            // File.Delete ignores a missing file, so this also works before anything has been
            // written.
            foreach (var file in new[] { CfgUtil.UserConfigFilePath, CfgUtil.UserConfigFilePath + ".bak", RemotePointer })
            {
                File.Delete(file);
            }
        }

        private static FieldInfo Field(string name) => typeof(NwbcConfiguration).GetField(name, Any);

        /// <summary>
        /// When no field has the name, the static property of that name is set instead.
        /// </summary>
        private static void Set(string name, object value)
        {
            var field = Field(name);
            if (field != null)
            {
                field.SetValue(field.IsStatic ? null : Cfg, value);
            }
            else
            {
                typeof(NwbcConfiguration).GetProperty(name, Any).SetValue(null, value);
            }
        }

        /// <summary>
        /// Exceptions thrown inside the method surface wrapped in TargetInvocationException.
        /// </summary>
        private static object Call(string name, params object[] args) =>
            typeof(NwbcConfiguration).GetMethod(name, Any).Invoke(Cfg, args);

        /// <summary>
        /// Blocks on the returned Task so that the tests stay synchronous.
        /// </summary>
        private static void Load(NwbcOptionsFileType type, string path) =>
            ((Task)Call("LoadOptionsFile", type, path)).GetAwaiter().GetResult();

        private static bool LoadRemote() => ((Task<bool>)Call("TryLoadRemoteOptions")).GetAwaiter().GetResult();

        /// <summary>
        /// Pointer file naming where remote options live; LoadRemote returns false while it doesn't
        /// exist, as the first test checks.
        /// </summary>
        private static string RemotePointer => Path.Combine(util.config.ConfigUtil.GetAppDataPath(true), NwbcConfiguration.RemoteconfigFileName);

        private static string Write(string xml, string name = "NwbcOptions.xml")
        {
            // A new directory per call, so files from two calls never overwrite each other.
            var path = Path.Combine(TestEnv.NewDir("opts"), name);
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// Admin file first, then the user file written to the real user path, so Save and the
        /// precedence checks work on that file.
        /// </summary>
        private static void LoadAdminAndUser(string userXml = User)
        {
            Load(NwbcOptionsFileType.NWBC_ADMIN_FILE, Write(Admin));
            File.WriteAllText(CfgUtil.UserConfigFilePath, userXml);
            Load(NwbcOptionsFileType.NWBC_USER_FILE, CfgUtil.UserConfigFilePath);
        }

        private static T Get<T>(CfgEnums id) => Cfg.GetSinglePropertyValue<T>(id);

        // Job 1: admin file, user file written when missing, then the user file; Final/Visible; chromium and browser features.
        [Fact]
        public void OptionFilesAreReadIntoSingleChromiumAndBrowserOptions()
        {
            // German culture uses a decimal comma, so reading 700.5 and 90.0 correctly shows
            // numbers are parsed independently of culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Assert.False(LoadRemote());
            Load(NwbcOptionsFileType.NWBC_ADMIN_FILE, Write(Admin));
            // Loading the admin file alone writes no user file; the Save below creates it.
            Assert.False(File.Exists(CfgUtil.UserConfigFilePath));
            Cfg.Save();
            var user = XDocument.Load(CfgUtil.UserConfigFilePath);
            // The User options are appended to what Save wrote rather than replacing it.
            user.Root.Add(XElement.Parse(User).Elements());
            user.Save(CfgUtil.UserConfigFilePath);
            Load(NwbcOptionsFileType.NWBC_USER_FILE, CfgUtil.UserConfigFilePath);

            Assert.Equal("BELIZE", Get<string>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
            Assert.Equal(90.0, Get<double?>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE));
            Assert.Equal(700.5, Get<double?>(CfgEnums.NWBC_PROPERTY_LOGIN_SCREEN_WIDTH));
            Assert.Equal(7, Get<int?>(CfgEnums.NWBC_PROPERTY_MAX_WDA_SESSIONS));
            Assert.Equal(new[] { LandscapeServiceType.NWBC, LandscapeServiceType.FIORI },
                Get<LandscapeServiceType[]>(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTION_TYPES));
            Assert.Equal(new[] { "/a", "/b" }, Get<string[]>(CfgEnums.NWBC_PROPERTY_DEFAULT_CONNECTION_BASE_URLS));
            // The empty admin element reads as false.
            Assert.Equal(false, Get<bool?>(CfgEnums.NWBC_PROPERTY_ENABLE_SAPEASYACCESS));
            // The unparseable user value bogus falls back to Off.
            Assert.Equal(NwbcTraceLevelID.Off, Get<NwbcTraceLevelID?>(CfgEnums.NWBC_PROPERTY_RT_GLOBAL_TRACE_LEVEL));
            Assert.Equal("/user/dl", Cfg.GetChromiumSettingsValue<string>(CfgEnums.NWBC_PROPERTY_CHROMIUM_DOWNLOADPATH));
            // The quota stays at admin 300 although the user wrote 999, while the download path
            // takes the user's value.
            Assert.Equal(300, Cfg.GetChromiumSettingsValue<int?>(CfgEnums.NWBC_PROPERTY_CHROMIUM_STORAGE_QUOTA_LIMIT));
            Assert.Equal(ChromiumParallelCacheMode.Disk,
                Cfg.GetChromiumSettingsValue<ChromiumParallelCacheMode>(CfgEnums.NWBC_PROPERTY_CHROMIUM_PARALLEL_CACHE_MODE));
            Assert.Equal(NwbcBrowserEmulationModeID.None,
                Cfg.GetWebbrowserFeatureValue<NwbcBrowserEmulationModeID>(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_EMULATION_MODE));
            Assert.Equal(12, Cfg.GetWebbrowserFeatureValue<int?>(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_UI_BLOCKED_TIMEOUT));
            Assert.False(Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE).IsVisible);
            Assert.True(Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE).IsVisible);
            // Neither the unknown option nor the bad values produced a message.
            Assert.Empty(_box.Messages);
        }

        // Job 1: the remote options file by http (cached while Last-Modified stays) and by file path.
        [Fact]
        public void RemoteOptionsComeFromUrlOrFileAndAreCached()
        {
            // Port 0 makes the system pick a free port, which is released at once so HttpListener
            // can bind it.
            var free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var url = "http://127.0.0.1:" + port + "/opts.xml";
            var gets = 0;
            var stamp = "Mon, 01 Jan 2024 00:00:00 GMT";
            var body = Admin;
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // Serves the current body with the current Last-Modified stamp; both are captured
                // variables, so the test can change them between loads.
                Task.Run(() =>
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        if (context.Request.HttpMethod == "GET")
                        {
                            gets++;
                        }
                        context.Response.Headers["Last-Modified"] = stamp;
                        var bytes = System.Text.Encoding.UTF8.GetBytes(body);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
                // cacheable turns caching on for this URL; the spaces around the URL check that it
                // is trimmed.
                File.WriteAllText(RemotePointer, "<NwbcRemoteOptions><Path cacheable='true'> " + url + " </Path></NwbcRemoteOptions>");
                Assert.True(LoadRemote());
                Assert.Equal("BELIZE", Get<string>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
                // The body changes but the stamp doesn't; the load keeps BELIZE with gets still 1,
                // so the cached content was used. Only GETs are counted.
                body = Admin.Replace("BELIZE", "CHANGED");
                Assert.True(LoadRemote());
                Assert.Equal(1, gets);
                Assert.Equal("BELIZE", Get<string>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
                // A newer stamp makes the next load fetch again: gets goes to 2 and the theme
                // becomes CHANGED.
                stamp = "Tue, 02 Jan 2024 00:00:00 GMT";
                Assert.True(LoadRemote());
                Assert.Equal(2, gets);
                Assert.Equal("CHANGED", Get<string>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
                listener.Stop();
            }

            // A Path holding a plain file path loads that file directly.
            File.WriteAllText(RemotePointer, "<NwbcRemoteOptions><Path>" + Write(Admin.Replace("BELIZE", "FROMFILE")) + "</Path></NwbcRemoteOptions>");
            Assert.True(LoadRemote());
            Assert.Equal("FROMFILE", Get<string>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
            Assert.Empty(_box.Messages);
        }

        // Job 1: alignment with SAPLOGON_LSXML_FILE and with the registry values the properties name.
        [Fact]
        public void OptionsAreAlignedWithEnvironmentAndRegistry()
        {
            // Language FR in the current user's registry is read into the client language option.
            Registry.CurrentUser.CreateSubKey(LanguageKey).SetValue("Language", "FR");
            // The environment variable replaces the user landscape path, makes it read-only and
            // hides the admin file field.
            Environment.SetEnvironmentVariable("SAPLOGON_LSXML_FILE", "/srv/landscape.xml");
            try
            {
                LoadAdminAndUser();
                Assert.Equal(NwbcClientLanguage.fr, Get<NwbcClientLanguage?>(CfgEnums.NWBC_PROPERTY_SHELL_CLIENT_LANGUAGE));
                Assert.Equal("/srv/landscape.xml", Get<string>(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH));
                Assert.Equal(NwbcDialogFieldsVisibilityMode.HIDDEN,
                    Get<NwbcDialogFieldsVisibilityMode?>(CfgEnums.NWBC_PROPERTY_SHELL_VISIBILITY_ADMIN_CONN_CONFIG_FILE));
                Assert.True(Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH).IsReadOnly);
            }
            finally
            {
                // Removes the value from the real registry even when an assert failed.
                Registry.CurrentUser.OpenSubKey(LanguageKey, true).DeleteValue("Language", false);
            }
        }

        // Job 1: another root or broken XML gives the code's message through the caller's box; OK goes on.
        [Fact]
        public void BadUserFilesShowTheLoadMessage()
        {
            // Another root element and truncated XML both fail to load; answering OK lets loading
            // go on, so both messages are recorded in order.
            var otherRoot = Write("<Other/>");
            var broken = Write("<NwbcOptions><SingleOptions>");
            _box.Answer = "OK";
            Load(NwbcOptionsFileType.NWBC_USER_FILE, otherRoot);
            Load(NwbcOptionsFileType.NWBC_USER_FILE, broken);
            Assert.Equal(2, _box.Messages.Count);
            Assert.StartsWith("Loading the file " + otherRoot + " failed: Invalid options file content", _box.Messages[0]);
            Assert.StartsWith("Loading the file " + broken + " failed:", _box.Messages[1]);
        }

        // Job 2: precedence constant > temporary > admin Final > user > admin > default; typed reads of each type.
        [Fact]
        public void ReadsFollowThePrecedenceAndAreTyped()
        {
            LoadAdminAndUser();
            // The user sets true, yet the read gives false: a constant value outranks everything
            // else.
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SC_GLOBAL_ANIM_FOCUS, true, false);
            Assert.Equal(false, CfgSingleProperty.Get(CfgEnums.NWBC_PROPERTY_SC_GLOBAL_ANIM_FOCUS));
            // A temporary attribute outranks even admin Final; after it is removed, BELIZE comes
            // back.
            Cfg.SetTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME, CfgUtil.CustomAttributeID.Value, "TEMP");
            Assert.Equal("TEMP", CfgSingleProperty.Get<string>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
            Cfg.RemoveTemporarelyPropertyAttribute(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME, CfgUtil.CustomAttributeID.Value);
            Assert.Equal("BELIZE", Cfg.GetSinglePropertyValueByString("NWBC_PROPERTY_SHELL_GLOBAL_THEME"));
            // An unknown id string gives null rather than an exception.
            Assert.Null(Cfg.GetSinglePropertyValueByString("NO_SUCH_ID"));
            Assert.Equal(90.0, Cfg.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE));
            Assert.Equal(NwbcCanvasFontSize.Larger, Get<NwbcCanvasFontSize?>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE));
            Assert.Equal(NwbcCanvasFontSize.Larger, CfgSingleProperty.Get<NwbcCanvasFontSize>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE));
            // Options that no file sets come from their defaults.
            Assert.Equal(605.0, Get<double?>(CfgEnums.NWBC_PROPERTY_LOGIN_SCREEN_HEIGHT));
            Assert.Equal(50, Get<int?>(CfgEnums.NWBC_PROPERTY_LENGTH_NAVTREE_TO_PARSE_BY_STREAM));
            Assert.Equal(true, Get<bool?>(CfgEnums.NWBC_PROPERTY_BACKBUTTON_AVAILABLE));
            Assert.Equal(RecentsMode.Remember, Get<RecentsMode?>(CfgEnums.NWBC_PROPERTY_RECENTS_SAVING_MODE));
            // With true as the second argument the read gives null, where the plain read gives
            // Remember.
            Assert.Null(Cfg.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_RECENTS_SAVING_MODE, true));
            Assert.Equal(CertificateErrorMode.UserDecision,
                Cfg.GetChromiumSettingsValue<CertificateErrorMode>(CfgEnums.NWBC_PROPERTY_CHROMIUM_CERTIFICATE_ERROR_HANDLING));
            Assert.Equal(true, Cfg.GetWebbrowserFeatureValue<bool?>(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_URL_MITIGATION));
        }

        // Job 3: set (saving or not), set from another process (event at once), overrides and Easy Access presets.
        [Fact]
        public void ChangesAreSetSavedAndOverridden()
        {
            LoadAdminAndUser();
            // CfgSingleProperty.Set writes to the file at once, while SetSinglePropertyValue with
            // false only changes memory, so WarnScript never appears in the file.
            CfgSingleProperty.Set(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO, true);
            Assert.Contains("<ShowSystemInfo>true</ShowSystemInfo>", File.ReadAllText(CfgUtil.UserConfigFilePath));
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_WARN_BEFORE_SCRIPT_RUN, true, false);
            Assert.Equal(true, Get<bool?>(CfgEnums.NWBC_PROPERTY_WARN_BEFORE_SCRIPT_RUN));
            Assert.DoesNotContain("WarnScript", File.ReadAllText(CfgUtil.UserConfigFilePath));

            var changed = new List<CfgProperty>();
            Cfg.PropertyChanged += changed.Add;
            // Values from another process arrive as text and are parsed into the property's type;
            // PropertyChanged fires without waiting for a save.
            Cfg.SetSinglePropValueFromOtherProcess(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE, "Largest");
            Cfg.SetSinglePropValueFromOtherProcess(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE, "87.5");
            Assert.Equal(NwbcCanvasFontSize.Largest, Get<NwbcCanvasFontSize?>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE));
            Assert.Equal(87.5, Get<double?>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE));
            Assert.Contains(changed, p => p.PropertyId == CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE);

            // A global temporary attribute changes what GetSingleProperty returns, while the
            // user's stored value stays true.
            Cfg.SetTemporarelyPropertyAttributeGlobal(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO, CfgUtil.CustomAttributeID.Value, "false");
            Assert.Equal(false, Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO).Value);
            Cfg.RemoveTemporarelyPropertyAttributeGlobal(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO, CfgUtil.CustomAttributeID.Value);
            Assert.Equal(true, Cfg.SingleOptionsByUser.GetPropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO));

            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU, true, false);
            // The read-only preset forces the menu option back to false although it was set true,
            // and keeps it visible.
            Cfg.SetSapEasyAccessToReadOnly();
            var menu = Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU);
            Assert.True(menu.IsReadOnly && menu.IsVisible && Equals(menu.Value, false));
            Cfg.SetSapEasyAccessToNonVisible();
            Assert.False(Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHOW_TECHNICAL_NAMES).IsVisible);
            // Admin options store the Final flag under the id with an ~IsFinal suffix.
            Assert.Equal(true, Cfg.SingleOptionsByAdmin["NWBC_PROPERTY_SHELL_GLOBAL_THEME~IsFinal"]);
        }

        // Job 4: a settings-screen description of an option.
        [Fact]
        public void PropertiesDescribeThemselves()
        {
            LoadAdminAndUser();
            var font = Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE);
            Assert.Equal(NwbcCanvasFontSize.Larger, font.Value);
            Assert.Equal(NwbcCanvasFontSize.Larger, font.ValueId);
            // The selectable values are the enum's names.
            Assert.Equal(Enum.GetNames(typeof(NwbcCanvasFontSize)), font.SelectableValues);
            Assert.Equal("Smallest", font.GetSelectableValueId("Smallest"));
            Assert.True(font.IsPersistent && !font.IsReadOnly && !font.IsMandatory);
            var userPath = Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH);
            // The user landscape path counts as a registry property; the canvas font size does
            // not.
            Assert.True(Cfg.SingleOptionsByUser.IsRegistryProperty(userPath) && !Cfg.SingleOptionsByUser.IsRegistryProperty(font));

            var theme = Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME);
            // Admin Final makes the theme read-only; it is also hidden and mandatory, and free
            // text without predefined values.
            Assert.True(theme.IsReadOnly && !theme.IsVisible && theme.IsMandatory && !theme.HasPredefinedValues);
            Assert.Equal(25, theme.ExpectedCharacterCount);
            Assert.Equal(1024, theme.MaxLength);

            var zoom = Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE);
            Assert.True(zoom.HasLowerBound && zoom.LowerBound == 50 && zoom.UpperBound == 400);
            Assert.NotEqual("", zoom.DisplayName ?? "");
            Assert.DoesNotContain("TXT_", zoom.DisplayName + zoom.DisplayDescription);

            var download = Cfg.GetSingleChromiumProperty(CfgEnums.NWBC_PROPERTY_CHROMIUM_DOWNLOADPATH);
            Assert.Equal("/user/dl", download.Value);
            Assert.False(Cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_ENABLE_SHORT_HASH).IsPersistent);

            // The message names the user file path even when the file is accessible.
            Assert.True(Cfg.IsConfigFileAccessible(out var message));
            Assert.Contains(CfgUtil.UserConfigFilePath, message);
            // The cached answer is cleared, then a directory put at the file's path makes the file
            // inaccessible.
            Set("_isConfigFileAccessible", null);
            File.Delete(CfgUtil.UserConfigFilePath);
            Directory.CreateDirectory(CfgUtil.UserConfigFilePath);
            Assert.False(Cfg.IsConfigFileAccessible(out message));
            Directory.Delete(CfgUtil.UserConfigFilePath);
        }

        // Job 4: every single option and Chromium setting a settings screen shows has a label and a description.
        [Fact]
        public void VisibleOptionsHaveLabelsAndDescriptions()
        {
            // Temporary attributes can change visibility, so they are cleared before counting.
            Cfg.TemporarelyPropertyAttributes?.Clear();
            Cfg.TemporarelyPropertyAttributesGlobal?.Clear();
            var visible = Cfg.SingleOptionsByUser.GetPropertyValues()
                .Concat(((CfgChromiumSettings)Field("_chromiumSettingsByUser").GetValue(null)).GetPropertyValues())
                .Where(p => p.IsVisible).ToList();
            // The expected number of visible options; adding or hiding an option changes it.
            Assert.Equal(107, visible.Count);
            // Any failure reports the property id.
            Assert.All(visible, p => Assert.False(string.IsNullOrEmpty(p.DisplayName) || string.IsNullOrEmpty(p.DisplayDescription)
                || (p.DisplayName + p.DisplayDescription).Contains("No Text ID for"), p.PropertyId.ToString()));
        }

        // Job 5: Save writes file and .bak; numbers (any culture), lists and enums read back; registry options; failures.
        [Fact]
        public void SavedOptionsReadBackInAnyCulture()
        {
            LoadAdminAndUser();
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE, 87.5, false);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTION_TYPES, new[] { LandscapeServiceType.SAPGUI, LandscapeServiceType.URL }, false);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_WINDOW_DECORATION, NwbcWindowDecoration.DropShadow, false);
            Cfg.Save();
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE, 112.5, false);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTION_TYPES, new[] { LandscapeServiceType.FIORI, LandscapeServiceType.NWBC }, false);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_DEFAULT_CONNECTION_BASE_URLS, new[] { "/x", "/y" }, false);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_CLIENT_LANGUAGE, NwbcClientLanguage.de, false);
            try
            {
                // Save(true) also writes the client language to the registry as DE, and keeps it
                // out of the file.
                Cfg.Save(true);
                Assert.Equal("DE", Registry.CurrentUser.OpenSubKey(LanguageKey).GetValue("Language"));
            }
            finally
            {
                Registry.CurrentUser.OpenSubKey(LanguageKey, true).DeleteValue("Language", false);
            }

            var saved = File.ReadAllText(CfgUtil.UserConfigFilePath);
            // The backup holds the same text as the file after the last save.
            Assert.Equal(saved, File.ReadAllText(CfgUtil.UserConfigFilePath + ".bak"));
            Assert.DoesNotContain("ClientLanguage", saved);
            // Clears caches as Reset does, so the load reads only what the file holds.
            Cfg.ClearCache(false);
            Set("OptionsUserAsXDocument", null);
            Set("_chromiumSettingsByUser", new CfgChromiumSettings(true));
            Load(NwbcOptionsFileType.NWBC_USER_FILE, CfgUtil.UserConfigFilePath);
            // 112.5 written and read back under de-DE shows numbers are stored independently of
            // culture.
            Assert.Equal(112.5, Get<double?>(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE));
            Assert.Equal(NwbcWindowDecoration.DropShadow, Get<NwbcWindowDecoration?>(CfgEnums.NWBC_PROPERTY_SHELL_WINDOW_DECORATION));
            Assert.Equal("/user/dl", Cfg.GetChromiumSettingsValue<string>(CfgEnums.NWBC_PROPERTY_CHROMIUM_DOWNLOADPATH));
            // Lists are not user options; the saved text reads back when the file serves as an admin file.
            Load(NwbcOptionsFileType.NWBC_ADMIN_FILE, CfgUtil.UserConfigFilePath);
            Assert.Equal(new[] { LandscapeServiceType.FIORI, LandscapeServiceType.NWBC },
                Get<LandscapeServiceType[]>(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTION_TYPES));
            Assert.Equal(new[] { "/x", "/y" }, Get<string[]>(CfgEnums.NWBC_PROPERTY_DEFAULT_CONNECTION_BASE_URLS));

            File.Delete(CfgUtil.UserConfigFilePath);
            // A directory at the file's path makes Save fail with InvalidFileAccessException.
            Directory.CreateDirectory(CfgUtil.UserConfigFilePath);
            try
            {
                Assert.Throws<InvalidFileAccessException>(() => Cfg.Save());
            }
            finally
            {
                Directory.Delete(CfgUtil.UserConfigFilePath);
            }
        }

        // Job 6: change events fire before the save; a rename of the active connection moves that option.
        [Fact]
        public void ChangeEventsFireBeforeSave()
        {
            LoadAdminAndUser();
            var log = new List<string>();
            Cfg.PropertyChanged += p => log.Add("changed " + p.PropertyId + "=" + p.Value);
            Cfg.ServiceAdded += s => log.Add("added " + s.Name);
            Cfg.ServiceRenamed += (s, o, n) => log.Add("renamed " + o + ">" + n);
            Cfg.ServiceDeleted += o => log.Add("deleted " + ((LandscapeService)o).Name);

            // Property change, service add and rename are only queued; the empty log shows no
            // handler has run yet.
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_ACTIVE_CONNECTION_GUID, "Old", false);
            Cfg.AddServiceAddedEvent(new LandscapeServiceNwbc { Name = "New1" });
            var gone = new LandscapeServiceNwbc { Name = "Gone" };
            // Renaming through a CfgProperty on Name queues a rename; the delete event fires at
            // once and already shows the new name Gone2.
            new CfgProperty("Name", gone).Value = "Gone2";
            Assert.Empty(log);
            Cfg.FireServiceDeletedEvent(gone);
            Assert.Equal(new[] { "deleted Gone2" }, log);

            // Renaming the active connection moves the option, which saves and so fires what is queued.
            new CfgProperty("Name", new LandscapeServiceNwbc { Name = "Old" }).Value = "Fresh";
            // The active connection option follows the renamed connection, from Old to Fresh.
            Assert.Equal("Fresh", Get<string>(CfgEnums.NWBC_PROPERTY_ACTIVE_CONNECTION_GUID));
            // Moving the option saved, which fired the queued change to Old, then the change to
            // Fresh, then the queued add.
            Assert.Equal(new[] { "deleted Gone2", "changed NWBC_PROPERTY_ACTIVE_CONNECTION_GUID=Old",
                "changed NWBC_PROPERTY_ACTIVE_CONNECTION_GUID=Fresh", "added New1" }, log);
            log.Clear();
            Cfg.Save();
            // The rename and the connection name change, queued after that save, fire on this one.
            Assert.Equal(new[] { "renamed Old>Fresh", "changed NWBC_PROPERTY_RT_CONN_NAME=Fresh" }, log);
            log.Clear();
            Cfg.Save();
            // Nothing is left queued, so a second save fires nothing.
            Assert.Empty(log);
        }

        // Job 7: boxes go through the caller's IMessageBox; Cancel and closing boxes end the process (seen in a child).
        [Theory]
        [InlineData("okcancel", "OK", true)]
        [InlineData("okcancel", "Cancel", false)]
        [InlineData("close", "OK", false)]
        [InlineData("show", "OK", true)]
        public void ErrorBoxesEndTheClientOnCancelOrClose(string mode, string answer, bool survives)
        {
            // Each case runs in a child process, because a box that ends the client would
            // otherwise end the test run.
            var output = RunChild(mode, answer);
            // The child's box printed title T and message M.
            Assert.Contains("box:T:M", output);
            // alive is printed only if the call returned: Cancel on the OK/Cancel box, and the
            // close variant, end the process first.
            Assert.Equal(survives, output.Contains("alive"));
        }

        private static string RunChild(string mode, string answer)
        {
            // Child program: its Box prints title and message and answers with the second
            // argument; Main uses the first argument to choose between the private OK/Cancel box
            // and ShowMessageBoxAndCloseClient.
            const string source = @"using System; using System.Reflection; using com.sap.nw.nwbc.config;
class Box : IMessageBox {
  public string Show(string t, string m, MessageIcon i, bool p, string d, params string[] b) { Console.WriteLine(""box:"" + t + "":"" + m); Console.Out.Flush(); return Environment.GetCommandLineArgs()[2]; }
  public string Show(string t, string m, MessageIcon i, bool p, string d, string c, bool pp, bool ce = false, TimeSpan w = default(TimeSpan), params string[] b) { return null; }
}
static class P { static void Main(string[] a) {
  var c = NwbcConfiguration.Instance;
  typeof(NwbcConfiguration).GetField(""_dialogInterface"", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, new Box());
  if (a[0] == ""okcancel"") typeof(NwbcConfiguration).GetMethod(""ShowMessageBoxOkCancel"", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { ""T"", ""M"" });
  else c.ShowMessageBoxAndCloseClient(""M"", ""T"", a[0] == ""close"");
  Console.WriteLine(""alive"");
} }";
            // Built next to the configuration assembly so the child finds that assembly in its own
            // directory; the unique name keeps the cases apart.
            var dir = Path.GetDirectoryName(typeof(NwbcConfiguration).Assembly.Location);
            var exe = Path.Combine(dir, "box-child-" + Guid.NewGuid().ToString("N") + ".exe");
            try
            {
                // Compiled as an executable that references System.dll and the configuration
                // assembly.
                var options = new CompilerParameters(new[] { "System.dll", typeof(NwbcConfiguration).Assembly.Location }, exe) { GenerateExecutable = true };
                var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(options, source);
                Assert.False(result.Errors.HasErrors, string.Join("\n", result.Errors.Cast<CompilerError>()));
                // Started through the mono runtime with mode and answer as arguments, and standard
                // output redirected.
                var start = new ProcessStartInfo("mono", exe + " " + mode + " " + answer)
                {
                    UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir
                };
                using (var child = Process.Start(start))
                {
                    // Reads all output before waiting, so a full pipe can't stall the child.
                    var output = child.StandardOutput.ReadToEnd();
                    child.WaitForExit();
                    return output;
                }
            }
            finally
            {
                // The compiled executable is deleted even when the build or the run failed.
                File.Delete(exe);
            }
        }

        /// <summary>
        /// Records every message and returns the fixed Answer; the overload with a choice forwards
        /// to the plain one.
        /// </summary>
        private sealed class Box : IMessageBox
        {
            public readonly List<string> Messages = new List<string>();
            public string Answer = "OK";

            public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, params string[] buttons)
            {
                Messages.Add(message);
                return Answer;
            }

            public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, string choiceId,
                bool permanentlyPersistChoice, bool canChoiseExpire = false, TimeSpan willExpireIn = default(TimeSpan), params string[] buttons)
            {
                return Show(title, message, icon, preventShutDownOnClosing, optionalDefaultButton, buttons);
            }
        }
    }
}
