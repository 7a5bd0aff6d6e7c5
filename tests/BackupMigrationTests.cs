using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.sap.nw.nwbc.config.ServiceLandscape;
using com.sap.nw.nwbc.util;
using Microsoft.Win32;
using Xunit;

namespace com.sap.nw.nwbc.config.tests
{
    /// <summary>Landscape backup and GUID repair; the GUI program's migration and validation tools (stand-ins).</summary>
    public class BackupMigrationTests : IDisposable
    {
        private const string SharedKey = @"Software\SAP\SAP Shared";
        /// <summary>
        /// Read once when the class loads, so each Dispose restores the PATH from before any test
        /// ran.
        /// </summary>
        private static readonly string Path0 = Environment.GetEnvironmentVariable("PATH");
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own GUI folder and its own
        /// copies of the tools.
        /// </summary>
        private readonly string _gui = TestEnv.NewDir("gui");
        private static string Common => CfgUtil.GetSapCommonPath();

        public BackupMigrationTests()
        {
            TestEnv.Init();
            // The GUI program folder holds the stand-ins; the wrapper is started by bare name, so it goes on PATH.
            foreach (var exe in new[] { "LandscapeMigration32Wrapper.exe", "LandscapeValidation.exe" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), Path.Combine(_gui, exe));
            }
            using (var key = Registry.CurrentUser.CreateSubKey(SharedKey))
            {
                key.SetValue("SAPsysdir", _gui);
            }
            // Prepended, so these copies win over any other tool of the same name on PATH.
            Environment.SetEnvironmentVariable("PATH", _gui + Path.PathSeparator + Path0);
            // As in a new process, where the folder is read when the tools are first used.
            SetTool("SapGuiDirPath", _gui);
            SetTool("_checkAlreadyDone", false);
        }

        public void Dispose()
        {
            // The key may be missing, and DeleteValue with false does not throw for a missing
            // value.
            Registry.CurrentUser.OpenSubKey(SharedKey, true)?.DeleteValue("SAPsysdir", false);
            CfgUtil.DeleteRegistryPathOfMigrationState();
            Environment.SetEnvironmentVariable("PATH", Path0);
            NwbcConfiguration.Instance.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH, null, false);
            File.Delete(Path.Combine(Common, "saplogon.ini"));
            File.Delete(Path.Combine(Common, "SAPUILandscape.xml"));
        }

        [Fact]
        public async Task LoadLeavesBackupThatGivesRecreatedServiceItsGuidBack()
        {
            var user = TestEnv.NewDir("user");
            var file = Path.Combine(user, "SAPUILandscape.xml");
            File.WriteAllText(file, Landscape("11111111-1111-1111-1111-111111111111"));
            // Loading the first landscape leaves the backup that the later steps restore from.
            await LoadLocal(user);
            // A migration re-creates the service with a new GUID.
            File.WriteAllText(file, Landscape("22222222-2222-2222-2222-222222222222"));
            // The next start: nothing loaded yet when the backup is read.
            LandscapeLocal.Instance.LandscapeFilePath = null;
            ((HashSet<string>)typeof(LandscapeAccessor).GetField("_loadedLandscapeHashes", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            // The backup is read after the path and the loaded hashes were cleared, so it cannot
            // come from the file as loaded in this process.
            var backup = await LandscapeBackup.GetInstance();
            await LoadLocal(user);

            backup.ValidateGuids();

            var doc = XDocument.Load(file);
            // The service GUID and the item's serviceid must both be back at 1111, because the
            // item refers to the service by that GUID.
            Assert.Equal(new[] { "11111111-1111-1111-1111-111111111111" }, doc.Descendants("Service").Select(s => (string)s.Attribute("uuid")));
            Assert.Equal("11111111-1111-1111-1111-111111111111", (string)doc.Descendants("Item").Single().Attribute("serviceid"));
        }

        [Fact]
        public async Task StartMigratesUsersLogonDataOnceAndNotWithState2()
        {
            // A default setup: the user's saplogon.ini in SAP/Common, no user landscape path set.
            Directory.CreateDirectory(Common);
            File.WriteAllText(Path.Combine(Common, "saplogon.ini"), "[Description]\nItem1=ERP\nItem2=CRM\n[Server]\nItem1=host1\nItem2=host2\n");
            var migrated = Path.Combine(Common, "SAPUILandscape.xml");
            File.Delete(migrated);
            await LoadLocal("");
            Assert.Equal(new[] { "ERP", "CRM" }, LandscapeLocal.Instance.Services.Select(s => s.Name));

            File.Delete(migrated);
            // The check already ran during the load, so without resetting _checkAlreadyDone it
            // returns false and migrates nothing.
            Assert.False(SAPGUILandscapeTools.ExecuteLandscapeMigrationCheck());
            SetTool("_checkAlreadyDone", false);
            CfgUtil.SetRegistryValue(@"Software\SAP\NWBC\LandscapeMigration", "State", "2", RegistryValueKind.String);
            // With State 2 in the registry the check returns false and writes no file, even with
            // the flag reset.
            Assert.False(SAPGUILandscapeTools.ExecuteLandscapeMigrationCheck());
            Assert.False(File.Exists(migrated));

            CfgUtil.DeleteRegistryPathOfMigrationState();
            SetTool("_checkAlreadyDone", false);
            Assert.True(SAPGUILandscapeTools.ExecuteLandscapeMigrationCheck());
            Assert.True(File.Exists(migrated));
        }

        [Fact]
        public void ValidationPassesOnMigratedLandscapeAndFailsWithoutTheTool()
        {
            Directory.CreateDirectory(Common);
            File.WriteAllText(Path.Combine(Common, "SAPUILandscape.xml"), "<Landscape><Services><Service uuid='a' name='ERP'/></Services></Landscape>");
            Assert.True(SAPGUILandscapeTools.ExecuteLandscapeValidation(out var message, true));
            Assert.Equal("", message);

            File.Delete(Path.Combine(_gui, "LandscapeValidation.exe"));
            Assert.False(SAPGUILandscapeTools.ExecuteLandscapeValidation(out message));
            Assert.NotEqual("", message);
        }

        /// <summary>
        /// The property must be set before ResetInstance, which reloads the local landscape from
        /// it.
        /// </summary>
        private static async Task LoadLocal(string folder)
        {
            NwbcConfiguration.Instance.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH, folder, false);
            await LandscapeLocal.Instance.ResetInstance();
        }

        /// <summary>
        /// The same GUID goes into the Service and the Item's serviceid, so a GUID change touches
        /// both places.
        /// </summary>
        private static string Landscape(string serviceGuid)
        {
            return "<Landscape><Workspaces><Workspace uuid='aaaaaaaa-0000-0000-0000-000000000001' name='Local'>"
                + "<Item uuid='bbbbbbbb-0000-0000-0000-000000000001' serviceid='" + serviceGuid + "'/></Workspace></Workspaces>"
                + "<Services><Service type='SAPGUI' uuid='" + serviceGuid + "' name='ERP' server='host1'/></Services></Landscape>";
        }

        private static void SetTool(string field, object value)
        {
            typeof(SAPGUILandscapeTools).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }
    }
}
