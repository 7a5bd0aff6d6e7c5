/*
 * Runs the Landscape singleton against copies of the test-data landscapes, written into a fresh
 * directory for each test. The constructor points the user and admin landscape paths at those
 * copies. Each test then calls Reload to rebuild the merged landscape, queries or edits it, and
 * often saves and reloads to see what reached the file. Landscape, LandscapeLocal,
 * LandscapeGlobal, NwbcConfiguration and the cache manager are process-wide. So every test depends
 * on the constructor running first, and on Dispose clearing the paths, read-only switches,
 * temporary attributes and dialog interface it set.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.model.api.runtime.simulator;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.config;
using Microsoft.Win32;
using Xunit;

namespace com.sap.nw.nwbc.config.tests
{
    /// <summary>
    /// Landscapes from tests/data: local.xml (every service type, nested nodes, an include, a service of
    /// an unknown type), include.xml and global.xml (message servers, dispatchers, templates, routers).
    /// </summary>
    public class LandscapeTests : IDisposable
    {
        /// <summary>
        /// Shared singleton that every test changes; state left here carries into later tests
        /// unless Dispose restores it.
        /// </summary>
        private static readonly NwbcConfiguration Cfg = NwbcConfiguration.Instance;
        /// <summary>
        /// Private field reached by reflection; the object stored in it is what receives message
        /// boxes.
        /// </summary>
        private static readonly FieldInfo DialogField =
            typeof(NwbcConfiguration).GetField("_dialogInterface", BindingFlags.NonPublic | BindingFlags.Instance);
        /// <summary>
        /// Per-test directory from TestEnv.NewDir, so no test sees another's landscape files.
        /// </summary>
        private readonly string _dir;
        private readonly string _local;
        private readonly string _global;

        public LandscapeTests()
        {
            // Must run before anything touches the configuration.
            TestEnv.Init();
            // User options are parsed only once per process: an empty NwbcOptions document gives
            // the user option set its defaults, so later SetSinglePropertyValue calls have a place
            // to store values.
            if (Cfg.SingleOptionsByUser == null)
            {
                Cfg.ParseOptionsFile(new XDocument(new XElement("NwbcOptions")), NwbcOptionsFileType.NWBC_USER_FILE).GetAwaiter().GetResult();
            }
            // Loading errors go to MessageBoxSimulator instead of a real dialog, so a failing load
            // can't block the run.
            DialogField.SetValue(Cfg, new MessageBoxSimulator());
            _dir = TestEnv.NewDir("landscape");
            _local = Path.Combine(_dir, "local.xml");
            _global = Path.Combine(_dir, "global.xml");
            var include = Path.Combine(_dir, "include.xml");
            File.WriteAllText(include, Data("include.xml"));
            // local.xml names its include by the bare file name; replacing it with the absolute
            // path lets the loader find the copy in _dir whatever the working directory.
            File.WriteAllText(_local, Data("local.xml").Replace("include.xml", include));
            File.WriteAllText(_global, Data("global.xml"));
            // Only sets the paths; nothing is loaded until a test calls Reload.
            Paths(_local, _global);
        }

        public void Dispose()
        {
            // Null paths leave no landscape configured until the next test's constructor sets its
            // own.
            Paths(null, null);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SEARCH_PROVIDERS_AS_READ_ONLY, false, false);
            Cfg.TemporarelyPropertyAttributes?.Clear();
            CfgUtil.ShowConnectionsAsReadOnly = false;
            DialogField.SetValue(Cfg, null);
        }

        /// <summary>
        /// Test data sits in a data folder next to the test assembly, so it is found relative to
        /// BaseDirectory rather than the working directory.
        /// </summary>
        private static string Data(string name) =>
            File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name));

        private static void Paths(string local, string global)
        {
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH, local, false);
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH, global, false);
        }

        /// <summary>
        /// Rebuilds the singleton from whatever paths are set at that moment; awaited so the
        /// asserts see the finished merge.
        /// </summary>
        private static Task Reload() => Landscape.Instance.ResetInstance();

        private static Landscape L => Landscape.Instance;

        /// <summary>
        /// Counts services with this GUID; after a save and reload, 2 instead of 1 would show an
        /// included or admin service merged twice.
        /// </summary>
        private static int Count(string id) => L.Services.Count(s => s.GUID == id);

        [Fact]
        public async Task Load_CreatesMissingLocalFileWithoutErrorBox_MergesGlobalIncludesAndMarksReadOnly()
        {
            // Neither the directory nor the file exists yet; the load must create both, with a
            // default workspace named Local.
            var missing = Path.Combine(_dir, "new", "SAPUILandscape.xml");
            // No admin landscape configured: nothing to load and no error box.
            Paths(missing, "");
            await Reload();
            Assert.Empty(TestContentSimulator.Instance.DialogTexts);
            // Reading the file back proves it was written to disk, not only built in memory.
            Assert.Equal("Local", XDocument.Load(missing).Root.Element("Workspaces").Element("Workspace").Attribute("name").Value);

            // Both paths as file: URIs.
            Paths(new Uri(_local).AbsoluteUri, new Uri(_global).AbsoluteUri);
            // With this switch on, every search provider is read-only, local ones included, as the
            // All check below requires.
            Cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_SEARCH_PROVIDERS_AS_READ_ONLY, true, false);
            await Reload();
            Assert.Null(L.GetServiceById("x1"));
            // Local services such as n1 stay editable, while those from the admin file (gn1) and
            // from the include (inc1) are read-only, as is the Team workspace the include brings.
            Assert.False(L.GetServiceById("n1").IsReadOnly);
            Assert.True(L.GetServiceById("gn1").IsReadOnly);
            Assert.True(L.GetServiceById("inc1").IsReadOnly);
            Assert.True(L.GetServices<LandscapeServiceSearchProvider>().All(s => s.IsReadOnly));
            Assert.True(L.GetWorkspaceByName("Team").IsReadOnly);

            // The server file is registered as include 0; saved and reloaded it adds nothing twice.
            L.Save();
            // The admin file is written into the user's Includes list under index 0, and its
            // description attribute marks that entry.
            var include0 = XDocument.Load(_local).Descendants("Include").Single(i => (string)i.Attribute("index") == "0");
            Assert.Equal("SAP Reserved", (string)include0.Attribute("description"));
            // This load meets the admin file both through the admin path and through include 0;
            // counts of 1 show neither route adds its services a second time.
            await Reload();
            Assert.Equal(1, Count("gn1"));
            Assert.Equal(1, Count("inc1"));
            Assert.Single(L.GetWorkspaces(), w => w.Name == "Team");

            // What an include's own include brings is not written into the user's file either.
            var nested = Path.Combine(_dir, "nested.xml");
            // A renamed copy of include.xml: inc1, Team, wi and ii1 are replaced so the nested
            // include's service, workspace and items can't clash with the first include's.
            File.WriteAllText(nested, Data("include.xml").Replace("inc1", "nest1").Replace("\"Team\"", "\"Nested\"").Replace("\"wi\"", "\"wn\"").Replace("ii1", "ni1"));
            var include = Path.Combine(_dir, "include.xml");
            // include.xml now includes nested.xml by absolute path, inserted just before its
            // closing Landscape tag.
            File.WriteAllText(include, File.ReadAllText(include).Replace("</Landscape>", $"<Includes><Include url=\"{nested}\"/></Includes></Landscape>"));
            await Reload();
            L.Save();
            // Save writes only the user's own entries, so nothing brought in by the second-level
            // include reaches local.xml.
            Assert.DoesNotContain("Nested", File.ReadAllText(_local));
            await Reload();
            // After another reload, the nested service and workspace are still there exactly once.
            Assert.Equal(1, Count("nest1"));
            Assert.Single(L.GetWorkspaces(), w => w.Name == "Nested");
        }

        [Fact]
        public async Task Load_GlobalFromUrl_ReusesCacheInPeriod_WarnsAndUsesCacheWhenServerIsDown()
        {
            // GET requests the test server has answered; a cache hit leaves this count unchanged.
            var requests = 0;
            var port = 0;
            HttpListener listener = null;
            // Tries ports upward from 47310 until Start succeeds; a port in use throws
            // HttpListenerException and the loop moves to the next.
            for (var p = 47310; listener == null; p++)
            {
                try
                {
                    listener = new HttpListener();
                    listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                    listener.Start();
                    port = p;
                }
                catch (HttpListenerException)
                {
                    listener = null;
                }
            }
            // Serves global.xml to every request until the listener stops; the exception
            // GetContextAsync throws on Stop or Close ends the loop.
            var serve = Task.Run(async () =>
            {
                var body = System.Text.Encoding.UTF8.GetBytes(Data("global.xml"));
                while (listener.IsListening)
                {
                    try
                    {
                        var context = await listener.GetContextAsync();
                        if (context.Request.HttpMethod == "GET") requests++;
                        context.Response.ContentType = "text/xml";
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            });
            // A new GUID in the path gives a URL no earlier run can have cached, so the first load
            // has to go to the server.
            var url = "http://127.0.0.1:" + port + "/global-" + Guid.NewGuid().ToString("N") + ".xml";
            Paths(_local, url);
            // Written to the real current-user key before the first load; with this period the
            // second Reload below still finds the cache entry fresh.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\SAP\NWBC\Config"))
            {
                key.SetValue(nameof(ConfigEntry.LandscapeCacheExpiryPeriod), "1");
            }
            try
            {
                await Reload();
                // One GET: the admin landscape came from the server.
                Assert.Equal(1, requests);
                Assert.NotNull(L.GetServiceById("gg1"));

                await Reload();
                // Still one: the second load used the cached copy without a request.
                Assert.Equal(1, requests);
                Assert.NotNull(L.GetServiceById("gg1"));

                // A fresh entry whose cached file is gone sends the next load to the server.
                var cache = CacheManagerFactory.GetCacheManager(CacheManagerType.CfgCacheManager);
                // Removes the cached file but keeps its entry; the count rising to 2 shows a
                // missing file sends the load back to the server.
                File.Delete(Path.Combine(cache.CacheFolder, cache.GetCacheEntry(url).FileName));
                await Reload();
                Assert.Equal(2, requests);
                Assert.NotNull(L.GetServiceById("gg1"));

                // Server down and period 0, so the cache entry counts as expired and the load has
                // to try the server first.
                listener.Stop();
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\SAP\NWBC\Config"))
                {
                    key.SetValue(nameof(ConfigEntry.LandscapeCacheExpiryPeriod), "0");
                }
                await Reload();
                // gg1 still loads, from the cached copy, and a dialog text naming the URL shows
                // the user was warned.
                Assert.NotNull(L.GetServiceById("gg1"));
                Assert.Contains(TestContentSimulator.Instance.DialogTexts.Keys, text => text.Contains(url));
            }
            finally
            {
                // Close ends the serve loop and frees the port; the registry value is deleted even
                // when an assert failed, since it lives under the real current-user key.
                listener.Close();
                using (var key = Registry.CurrentUser.CreateSubKey(@"Software\SAP\NWBC\Config"))
                {
                    key.DeleteValue(nameof(ConfigEntry.LandscapeCacheExpiryPeriod), false);
                }
            }
        }

        [Fact]
        public async Task Query_MergedLandscape()
        {
            await Reload();
            // Order is local services first (n1, n2), then the include's (inc1), then the admin
            // file's (gn1); SAPGUI services follow the same pattern below.
            Assert.Equal(new[] { "n1", "n2", "inc1", "gn1" }, L.GetServices<LandscapeServiceNwbc>().Select(s => s.GUID));
            Assert.Equal(new[] { "g1", "g2", "gg1", "gg2" }, L.GetServices<LandscapeServiceSapGui>().Select(s => s.GUID));
            Assert.Equal(2, L.GetServices<LandscapeServiceFiori>().Count);
            Assert.Equal(2, L.GetServices<LandscapeServiceSidePanel>().Count);
            // A lookup by the lower-case name crm gui finds g2, whose workspace item i4 reads Crm
            // Gui.
            Assert.Equal("g2", ((LandscapeService)L.GetServiceByName("crm gui")).GUID);
            Assert.Equal("n1", L.GetServiceByMessageServerId("ms1").GUID);
            Assert.Equal("t1", L.GetServiceTemplateByName("Nwbc template").GUID);
            // A template added straight to ServiceTemplates can be found by uuid even though it
            // has no name.
            var unnamed = new LandscapeServiceNwbc { Name = null };
            L.ServiceTemplates.Add(unnamed);
            Assert.Same(unnamed, L.GetServiceTemplateByUuid(unnamed.GUID));

            Assert.Equal(new[] { "Local", "Team", "Company" }, L.GetWorkspaces().Select(w => w.Name));
            Assert.Equal("Sub", L.GetWorkspaceNodeById("nd2").Name);
            Assert.Equal("Crm Gui", L.GetWorkspaceItemById("i4").Name);
            Assert.Equal("nd2", L.GetWorkspaceItemByServiceId("g2").ParentNode.GUID);
            // The first call adds the workspace; the later lookup by name returns that same
            // instance.
            var created = L.GetOrCreateWorkspaceByName("Created");
            Assert.Same(created, L.GetWorkspaceByName("Created"));

            Assert.Equal("ms.erp.example", L.GetMessageServerByName("ERP").Host);
            Assert.Equal("wd2", L.GetWebDispatchersByName("CRM").Single().GUID);
            Assert.Equal("Erp dispatcher", L.GetWebDispatcherDescriptionByUrl("wd.erp"));
            // Routers and the default workspace are read from LandscapeGlobal, which holds the
            // admin file's data.
            Assert.Equal("/H/ro2.example/S/3299", LandscapeGlobal.Instance.GetRouterByName("Backup").RouterString);
            Assert.Equal("gw1", LandscapeGlobal.Instance.DefaultWorkspaceGuid);
            Assert.Equal("https://status.example/all", L.GetSystemStatusUrl());
            Assert.Equal(2, L.MessageServers.Count());
            // SAPGUI services are editable here because Dispose reset the read-only switch set in
            // another test.
            Assert.False(L.AreServicesReadOnly(LandscapeServiceType.SAPGUI));

            var nwbc = (IConnectionRecordDescriptor)L.GetServiceById("n1");
            Assert.Equal("ERP", nwbc.SID);
            Assert.Equal("https://status.example/one?sid=ERP", nwbc.SingleSystemStatusUrl);
            Assert.Equal(LandscapeServiceType.SAPGUI, ((IConnectionRecordDescriptor)L.GetServiceById("g1")).LandscapeServiceType);
            Assert.Equal("100", ((IConnectionRecordDescriptor)L.GetServiceById("s1")).Client);
            Assert.Equal("https://flp.example/ui", ((IConnectionRecordDescriptor)L.GetServiceById("f1")).Url);
            Assert.Equal(LandscapeServiceType.SAPGUI_SHORTCUT, ((LandscapeServiceSapGui)L.GetServiceById("s1")).LandscapeServiceType);
            // The == check passes for a new object carrying only GUID n1, so equality goes by
            // GUID.
            Assert.True(new LandscapeServiceNwbc { GUID = "n1" } == L.GetServiceById("n1"));
            var proxy = new LandscapeAccessProxyService();
            // gg1 comes from the admin file, g1 from the user's own file.
            Assert.True(proxy.IsCreatedByAdmin("gg1"));
            Assert.False(proxy.IsCreatedByAdmin("g1"));

            // After the admin file changes, a reset gives its new servers, parameters (the later of
            // a repeated one) and default workspace.
            File.WriteAllText(_global, Data("global.xml").Replace("ms.erp.example", "ms2.erp.example").Replace("status.example/all", "status.example/new")
                .Replace("<Configuration>", "<Configuration><Parameter key=\"SystemStatusURL\" value=\"https://status.example/old\"/>").Replace("default=\"gw1\"", "default=\"gw2\"")
                .Replace("<Messageserver uuid=\"ms2\" name=\"CRM\" description=\"Crm ms\" host=\"ms.crm.example\" port=\"3601\"/>", ""));
            // The admin file now has a new host for ERP, no CRM message server, an extra
            // SystemStatusURL parameter at the start of Configuration, and default workspace gw2.
            await Reload();
            Assert.Equal("ms2.erp.example", L.GetMessageServerByName("ERP").Host);
            Assert.Null(L.GetMessageServerByName("CRM"));
            Assert.Single(L.MessageServers);
            // The inserted parameter comes first in the file, so the later value,
            // status.example/new, is the one used.
            Assert.Equal("https://status.example/new", L.GetSystemStatusUrl());
            Assert.Equal("gw2", LandscapeGlobal.Instance.DefaultWorkspaceGuid);
        }

        [Fact]
        public async Task Edit_SaveAndReadBack()
        {
            await Reload();
            var local = L.GetWorkspaceByName("Local");
            var folder = L.GetWorkspaceNodeById("nd1");
            // The user name ends up in Settings under ConnectionUsers rather than in local.xml, as
            // the asserts after the save show.
            var added = new LandscapeServiceNwbc { Name = "Added", Url = "https://added.example", User = "ADDUSER", ToBeSaved = true };
            L.AddService(added);
            // Creates node Deep under nd1 and places the new service in it.
            await folder.AddChildNode("Deep").AddChildItem(added);
            var ws = L.AddWorkspace("Second");
            // The copy is added to Second ahead of n1, which is moved there next; the reloaded
            // item order checks exactly this.
            var copy = ws.CopyItem(L.GetWorkspaceItemById("i2"), ws);
            Assert.False(L.GetServiceById("g1").IsReadOnly);
            Assert.False(copy.CorrespondingService().IsReadOnly);
            // Cloning a Final service gives a copy that is not read-only.
            Assert.False(new LandscapeServiceSapGui { Final = true }.Clone().IsReadOnly);
            // Item i1 (service n1) moves from Local to Second, and node nd2 moves from nd1 to
            // Second.
            local.MoveItem(L.GetWorkspaceItemById("i1"), ws);
            folder.MoveNode(L.GetWorkspaceNodeById("nd2"), ws);
            L.DeleteWorkspaceItem(L.GetWorkspaceItemById("i3"), folder);
            L.RemoveService(L.GetServices<LandscapeServiceSearchProvider>().First());
            Assert.Null(L.GetServiceById("sp1"));
            // After this save the user name appears in Settings but nowhere in local.xml.
            Cfg.Save(true);
            Assert.Equal("ADDUSER", com.sap.nw.nwbc.settings.Settings.INSTANCE.Fetch(added.GUID, "", com.sap.nw.nwbc.settings.Settings.ConnectionUsers));
            Assert.DoesNotContain("ADDUSER", File.ReadAllText(_local));

            await Reload();
            Assert.Equal("ADDUSER", ((LandscapeServiceNwbc)L.GetServiceById(added.GUID)).User);
            Assert.Equal("Deep", L.GetWorkspaceItemByServiceId(added.GUID).ParentNode.Name);
            Assert.Equal(new[] { copy.ServiceId, "n1" }, L.GetWorkspaceByName("Second").ItemsInternal.Select(i => i.ServiceId));
            Assert.Equal("i2", L.GetWorkspaceItemByServiceId("g1").GUID);
            Assert.Null(L.GetWorkspaceItemById("i3"));
            Assert.Null(L.GetServiceById("sp1"));
            Assert.NotNull(L.GetWorkspaceByName("Second").NodesInternal.Single(n => n.GUID == "nd2"));

            // Clears the stored user names; the loaded service is left with a null User.
            L.DeleteConnectionUsers();
            Assert.Null(((LandscapeServiceNwbc)L.GetServiceById(added.GUID)).User);
        }

        [Fact]
        public async Task Reload_PicksUpChangesOfAnotherProgram()
        {
            await Reload();
            // Edits local.xml behind the landscape's back: renames f1, adds SAPGUI service g9 with
            // item i9 in the first workspace, and adds message server ms9.
            var doc = XDocument.Load(_local);
            var services = doc.Root.Element("Services");
            services.Elements("Service").Single(s => (string)s.Attribute("uuid") == "f1").SetAttributeValue("name", "Renamed");
            services.Add(new XElement("Service", new XAttribute("type", "SAPGUI"), new XAttribute("uuid", "g9"),
                new XAttribute("name", "New Gui"), new XAttribute("msid", "ms9")));
            doc.Root.Element("Workspaces").Element("Workspace").Add(new XElement("Item", new XAttribute("uuid", "i9"), new XAttribute("serviceid", "g9")));
            doc.Root.Add(new XElement("Messageservers", new XElement("Messageserver", new XAttribute("uuid", "ms9"),
                new XAttribute("name", "NEW"), new XAttribute("host", "ms.new.example"))));
            doc.Save(_local);

            // Re-reads f1 from the file into the loaded service; the new name arrives and the
            // service stays visible.
            var fiori = await LandscapeLocal.Instance.ModifyExistingServiceByIdFromXml("f1");
            Assert.Equal("Renamed", fiori.Name);
            Assert.False(fiori.IsInvisible);
            // Reads the new service g9 and its item i9 from the file, after which the item can be
            // looked up by id.
            var gui = (LandscapeServiceSapGui)await LandscapeLocal.Instance.GetNewServiceByIdFromXml("g9", "i9");
            Assert.Equal("g9", L.GetWorkspaceItemById("i9").ServiceId);
            // Adds the message servers the new service refers to, which makes ms9 known.
            LandscapeLocal.Instance.UpdateMessageServersByNewlyCreated(gui);
            Assert.Equal("ms.new.example", L.GetMessageServerByUuid("ms9").Host);

            File.WriteAllText(_local, File.ReadAllText(_local).Replace("Erp Nwbc", "Erp Changed"));
            // The last-write time is moved ahead so the file is newer than the loaded state;
            // ResetWasDone is cleared first, so its being true afterwards shows this call did the
            // reset.
            File.SetLastWriteTime(_local, DateTime.Now.AddMinutes(1));
            LandscapeLocal.Instance.ResetWasDone = false;
            await LandscapeLocal.Instance.ResetIfNeeded();
            Assert.True(new LandscapeAccessProxyService().ResetWasDone);
            Assert.Equal("Erp Changed", L.GetServiceById("n1").Name);
            // The full reset rebuilt everything: the admin web dispatchers are back, and inc1 is
            // still there exactly once.
            Assert.Equal(2, L.WebDispatchers.Count());
            Assert.Equal(1, Count("inc1"));
        }

        [Fact]
        public async Task LogonTreeAndIniFiles_OneFavouritePerLink_ShortcutValuesWhole()
        {
            await Reload();
            // A logon tree with connection ta named Erp Gui and link tb pointing to ta; ta is
            // matched to the existing service g1, and the link becomes exactly one favourite.
            LandscapeParser.ParseLogonTree(System.Xml.XmlReader.Create(new StringReader("<Tree><Nodes><Item uuid=\"ta\" type=\"connection\" name=\"Erp Gui\"/>"
                + "<Node uuid=\"tn\" name=\"Tree folder\"><Item uuid=\"tb\" type=\"link\" name=\"Tree link\" linkto=\"ta\"/></Node></Nodes></Tree>")));
            Assert.Equal("g1", L.GetWorkspaceItemById("ta").ServiceId);
            Assert.Single(LandscapeLocal.Instance.Services, s => s is LandscapeServiceFavorite && s.Name == "Tree link");

            // Written into the common path and deleted in the finally block, so later tests don't
            // read it.
            var ini = Path.Combine(CfgUtil.GetSapCommonPath(), "sapshortcut.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            File.WriteAllText(ini, "[Command]\nItem1=-sid=ERP -tit=Sales-Order -desc=\"My order\" -maxgui\n");
            try
            {
                // Values come back whole: the hyphen in Sales-Order stays and the quoted
                // description loses its quotes, while a flag with no value, maxgui, gives null.
                Assert.Equal(new[] { "ERP", "Sales-Order", "My order", null },
                    new[] { "sid", "tit", "desc", "maxgui" }.Select(p => LandscapeParser.GetShortCutValueFromIniFile("Item1", "Command", p)));
                // No sapmsg.ini, so no description section.
                Assert.Null(LandscapeParser.GetMessageServerDescriptionByServerName("ERP"));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void TcpIpServices_PortsBySystemIdAndAlias()
        {
            // The path is built from %windir% when the type is first used; on this system the
            // backslashes are part of one file name.
            var windir = Path.Combine(TestEnv.Root, "windows");
            // Creates a file whose name contains the backslashes, inside TestEnv.Root, so the
            // type's static setup finds something at the path it builds from windir.
            File.WriteAllText(windir + @"\System32\drivers\etc\services", "");
            // Only set when absent, so a real windir is left alone.
            if (Environment.GetEnvironmentVariable("windir") == null)
            {
                Environment.SetEnvironmentVariable("windir", windir);
            }
            var file = Path.Combine(_dir, "services");
            // Entries named sapms plus a system id map that id to a port: ERP 3600 with alias
            // ERPALIAS, CRM separated by a tab, and a second ERP at 3699 that loses to the first
            // line; http has no such prefix and gives no entry.
            File.WriteAllText(file, "http 80/tcp\nsapmsERP 3600/tcp sapmsERPALIAS # erp\nsapmsCRM\t3601/tcp\nsapmsERP 3699/tcp\n");
            var services = TcpIpServices.Instance;
            var previous = services.ServicesFilename;
            services.ServicesFilename = file;
            // Rereads the file named just before; the earlier name is put back in finally.
            services.ResetInstance();
            try
            {
                Assert.Equal("3600", services.GetServiceBySystemId("ERP").PortNumber);
                Assert.Equal("tcp", services.GetServiceBySystemId("ERP").Class);
                Assert.Equal("3601", services.GetServiceBySystemId("CRM").PortNumber);
                Assert.Equal("3600", services.GetServiceBySystemId("ERPALIAS").PortNumber);
                Assert.Null(services.GetServiceBySystemId("HTTP"));
            }
            finally
            {
                services.ServicesFilename = previous;
            }
        }

        [Fact]
        public async Task Save_KeepsGuiAndFioriFieldsAndOwnHiddenFlag()
        {
            // Only the local file: the admin service behind item i5 is not loaded at save time.
            File.WriteAllText(_local, File.ReadAllText(_local).Replace("<Item uuid=\"i2\"", "<Item uuid=\"i5\" serviceid=\"gn1\"/><Item uuid=\"i2\"")
                .Replace("</Services>", "<Service type=\"NWBC\" name=\"No Uuid\" url=\"https://nouuid.example\"/></Services>"));
            // The admin path names a file that doesn't exist, so only the local file loads and gn1
            // is absent.
            Paths(_local, Path.Combine(_dir, "missing.xml"));
            await Reload();
            Assert.Null(L.GetServiceById("gn1"));
            ((LandscapeServiceFiori)L.GetServiceById("f1")).User = "FIORIUSER";
            ((LandscapeServiceSapGui)L.GetServiceById("g1")).LinkTo = "g2";
            // Saved twice: the first save gives the service without a uuid its own uuid, so the
            // second save matches it instead of writing a copy.
            L.Save();
            L.Save();
            var saved = XDocument.Load(_local);
            // The service without uuid got one in the file, so the second save wrote no copy.
            Assert.NotNull((string)saved.Descendants("Service").Single(s => (string)s.Attribute("name") == "No Uuid").Attribute("uuid"));
            // i5 points to a service that isn't loaded, yet no hidden attribute is written for it.
            Assert.Null(saved.Descendants("Item").Single(i => (string)i.Attribute("uuid") == "i5").Attribute("hidden"));
            Assert.Equal("g2", (string)saved.Descendants("Service").Single(s => (string)s.Attribute("uuid") == "g1").Attribute("link"));

            // With the admin file back, gn1 loads and item i5 is visible.
            Paths(_local, _global);
            await Reload();
            Assert.Equal("FIORIUSER", ((LandscapeServiceFiori)L.GetServiceById("f1")).User);
            Assert.Equal("FUSER", ((LandscapeServiceFiori)L.GetServiceById("f2")).User);
            Assert.False(L.GetWorkspaceItemById("i5").Hidden);
            var crm = (LandscapeServiceSapGui)L.GetServiceById("g2");
            // The SAPGUI fields of g2 survive the saves unchanged, and ShortcutString stays null.
            Assert.Equal(new[] { "UTF-8", "ORIG", "-1", "1100", "DB1", null },
                new[] { crm.EncodingID, crm.Origin, crm.CodepageIndex, crm.SapCpg, crm.Database, crm.ShortcutString });
            Assert.True(crm.Utf8Off);
        }

        [Fact]
        public async Task Delete_ThroughGlobalAccessorEndsAndRemovesLocalService()
        {
            await Reload();
            // Runs on a pool thread with a 5 second limit, so a hang fails the test instead of
            // blocking the whole run.
            var done = Task.Run(() => LandscapeGlobal.Instance.DeleteWorkspaceItemByServiceId("n2"));
            Assert.True(done.Wait(5000));
            Assert.Null(L.GetServiceById("n2"));
        }
    }
}
