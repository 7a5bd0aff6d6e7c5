using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.runtime.simulator;
using Xunit;

namespace com.sap.nw.nwbc.config.tests
{
    /// <summary>
    /// Covers plugin loading, the enum and text conversions, and loading the local landscape from a
    /// simulated file. Several of these tests change process-wide singletons and static flags, so
    /// each test puts them back in a finally block.
    /// </summary>
    public class PluginEnumSimulatorTests
    {
        public PluginEnumSimulatorTests()
        {
            // xUnit creates a new instance of the class for every test method, so this setup runs
            // before each test.
            TestEnv.Init();
        }

        [Fact]
        public void LoadPlugins_CreatesThePageFromTheDllBesideTheLibrary_AndGivesNullWhenItIsMissing()
        {
            // Under the test host there is no entry assembly, so the library's own folder is used.
            var dll = Path.Combine(Path.GetDirectoryName(typeof(CfgPluginHelper).Assembly.Location), "NwbcPluginApi.dll");
            // First, before the file is loaded: the runtime keeps a loaded file by its path.
            File.Move(dll, dll + ".away");
            // The finally block restores the library file even when the assert fails, because the
            // reload below and any later test need it.
            try
            {
                // With the library file gone, loading gives null and does not throw.
                Assert.Null(CfgPluginHelper.LoadPlugins());
            }
            finally
            {
                File.Move(dll + ".away", dll);
            }

            var type = Assembly.LoadFile(dll).GetType(CfgPluginHelper._pageClassname);
            var first = CfgPluginHelper.LoadPlugins();
            // The page type is loaded from the same path, so it can be compared against what
            // LoadPlugins produced.
            var page = CfgPluginHelper.GetInstance(type, null, false);

            // Assert.Single also checks that exactly one plugin was found. GetInstance gives back
            // the page that the latest LoadPlugins created.
            Assert.Same(page, Assert.Single(first).Page);
            Assert.IsAssignableFrom<ConfigurationObject>(page);
            Assert.NotNull(CfgPluginHelper.LoadPlugins());
            // After another LoadPlugins call, GetInstance gives a different object, so a page from
            // an earlier load is replaced.
            Assert.NotSame(page, CfgPluginHelper.GetInstance(type, null, false)); // each load makes a new one
        }

        [Fact]
        public void EnumConversions_MapTextsAndFallBack()
        {
            // Numeric text and an int both map to members. Non-numeric text falls back to Empty,
            // and so does the double 2.0, even though the text "2" matches.
            Assert.Equal(SearchCanvasAppType.SapguiTransaction, default(SearchCanvasAppType).Parse("2"));
            Assert.Equal(SearchCanvasAppType.BrowserBSP, default(SearchCanvasAppType).Parse(4));
            Assert.Equal(SearchCanvasAppType.Empty, default(SearchCanvasAppType).Parse("no number"));
            Assert.Equal(SearchCanvasAppType.Empty, default(SearchCanvasAppType).Parse(2.0));

            Assert.Equal(LandscapeServiceType.PORTAL, "PORTAL".ToServiceType());
            // The text "fiori" maps to the SAPGUI type. The unknown id 99 falls back to NWBC.
            Assert.Equal(LandscapeServiceType.SAPGUI, "fiori".ToServiceType());
            Assert.Equal(LandscapeServiceType.NWBC, ((NwbcConnectionTypeID)99).ToServiceType());
            // NWBC maps back to R3, so this mapping does not round-trip. FIORI, on the next line,
            // does.
            Assert.Equal(NwbcConnectionTypeID.R3, LandscapeServiceType.NWBC.ToCfgConnectionType());
            Assert.Equal(NwbcConnectionTypeID.FIORI, NwbcConnectionTypeID.FIORI.ToConnectionType().ToConnectionTypeID());
            Assert.Equal(SapLogonTreeTypeID.SHORTCUT, "sapshortcut".ToSapLogonTreeType());
            // Null text gives UNKOWN and does not throw.
            Assert.Equal(SapLogonTreeTypeID.UNKOWN, ((string)null).ToSapLogonTreeType());

            // The codes "zf" and "sh" map to .NET culture names. Upper-case "DE" is not matched
            // and gives auto.
            Assert.Equal("zh-Hant", "zf".ToNwbcClientLanguage().NwbcClientLanguageToDotNetLanguage());
            Assert.Equal("sr", "sh".ToNwbcClientLanguage().NwbcClientLanguageToDotNetLanguage());
            Assert.Equal(NwbcClientLanguage.auto, "DE".ToNwbcClientLanguage());
        }

        [Fact]
        public async Task Simulation_LoadsTheSimulatedLocalLandscape_AndRecordsDialogs()
        {
            // A new directory gives this test its own file path, which the dialog text is checked
            // for.
            var file = Path.Combine(TestEnv.NewDir("sim"), "SimulatedLandscape.xml");
            // The second service names its own uuid as its msid. This is the case the load reports
            // in a dialog.
            File.WriteAllText(file,
                "<Landscape><Services>" +
                "<Service type=\"NWBC\" uuid=\"u-1\" name=\"Simulated\" url=\"https://host.invalid/\"/>" +
                "<Service type=\"NWBC\" uuid=\"u-2\" name=\"SelfRef\" msid=\"u-2\"/>" +
                "</Services></Landscape>");
            // Setting this private field to MessageBoxSimulator makes dialog texts get recorded,
            // so no dialog is shown.
            var dialogField = typeof(NwbcConfiguration).GetField("_dialogInterface", BindingFlags.NonPublic | BindingFlags.Instance);
            // Drops a document loaded before (here or by another test), so the load reads its file.
            Action forgetDocument = () => typeof(LandscapeAccessor)
                .GetMethod("ResetLandscapeAsXDocument", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(LandscapeLocal.Instance, null);
            forgetDocument();
            // The simulator flag and the landscape path must be set before Initialize, so the load
            // reads this file.
            TestContentSimulator.UseSimulator = true;
            LandscapeFileSimulator.Instance.SetPathToSimulationContent(LandscapeSimulationType.Landscape, file);
            dialogField.SetValue(NwbcConfiguration.Instance, new MessageBoxSimulator());
            try
            {
                await LandscapeLocal.Initialize(NwbcConfiguration.Instance, false);

                Assert.Equal(file, LandscapeLocal.Instance.LandscapeFilePath);
                // The services keep their order from the file, and the self-referencing service is
                // still loaded.
                Assert.Equal(new[] { "Simulated", "SelfRef" }, LandscapeLocal.Instance.Services.Select(s => s.Name));
                // The service that names itself as its message server is reported in a dialog.
                Assert.Contains(TestContentSimulator.Instance.DialogTexts.Keys, text => text.Contains(file) && text.Contains("u-2"));
            }
            finally
            {
                dialogField.SetValue(NwbcConfiguration.Instance, null);
                LandscapeFileSimulator.Instance.Reset();
                TestContentSimulator.UseSimulator = false;
                forgetDocument();
                // LandscapeLocal.Instance is shared across tests, so its services are cleared to
                // stop them leaking into other tests.
                LandscapeLocal.Instance.Services.Clear();
            }
        }
    }
}
