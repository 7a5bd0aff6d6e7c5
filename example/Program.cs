using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using com.sap.nw.nwbc.config.ServiceLandscape;

namespace com.sap.nw.nwbc.config.example
{
    /// <summary>
    /// What the client does with the library: start it with its own message box, read and change
    /// options, show one option as a settings page would, list and extend the landscape, save.
    /// Usage: mono NwbcConfigExample.exe FOLDER
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: NwbcConfigExample.exe FOLDER");
                return 2;
            }
            // Under Mono the per-user application data folders follow these variables, so the options,
            // landscape, settings and trace files are read from and written to the given folder.
            var folder = Path.GetFullPath(args[0]);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "data"));
            Run().GetAwaiter().GetResult();
            return 0;
        }

        private static async Task Run()
        {
            var cfg = NwbcConfiguration.Instance;
            try
            {
                await NwbcConfiguration.Initialize(new ConsoleMessageBox());
            }
            catch (TypeLoadException e)
            {
                // Mono has no WPF, and the built-in shortcuts hold its KeyGesture.
                Console.WriteLine("Initialize stopped (" + e.Message + "); going on without shortcuts and options files");
                await Landscape.Instance.ResetInstance();
            }

            Console.WriteLine("Theme: " + cfg.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME));
            Console.WriteLine("Trace level: " + cfg.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_RT_GLOBAL_TRACE_LEVEL));
            Console.WriteLine("Font size: " + cfg.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE));
            cfg.SetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE, 125.0);
            Console.WriteLine("Font size changed to: " + cfg.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE));

            var property = cfg.GetSingleProperty(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE);
            Console.WriteLine($"Settings page: {property.DisplayName} = {property.Value} [{string.Join(" | ", property.SelectableValues)}]");
            Console.WriteLine($"Settings page: {property.DisplayDescription}");

            var landscape = Landscape.Instance;
            // GetServices returns the services of exactly the type asked for.
            PrintServices(landscape.GetServices<LandscapeServiceNwbc>());
            PrintServices(landscape.GetServices<LandscapeServiceFiori>());
            PrintServices(landscape.GetServices<LandscapeServiceSapGui>());
            foreach (var workspace in landscape.GetWorkspaces())
            {
                Console.WriteLine($"Workspace: {workspace.Name}: {string.Join(", ", workspace.Items.Select(item => item.Name))}");
            }

            var added = new LandscapeServiceNwbc { Name = "Example " + DateTime.Now.ToString("HH:mm:ss"), Url = "https://127.0.0.1:44300/sap/bc/ui2/flp", ToBeSaved = true };
            landscape.AddService(added);
            await landscape.GetOrCreateDefaultWorkspace().AddChildItem(added);
            cfg.Save(true);

            var optionsFile = CfgUtil.UserConfigFilePath;
            Console.WriteLine("Options file: " + optionsFile);
            Console.WriteLine("  read back: " + XDocument.Load(optionsFile).Descendants("Fontsize").Single());
            var landscapeFile = LandscapeLocal.Instance.LandscapeFilePath;
            Console.WriteLine("Landscape file: " + landscapeFile);
            var saved = XDocument.Load(landscapeFile).Descendants("Service").Single(s => (string)s.Attribute("uuid") == added.GUID);
            Console.WriteLine("  read back: " + saved);
        }

        private static void PrintServices<T>(List<T> services) where T : LandscapeService
        {
            foreach (var service in services)
            {
                Console.WriteLine($"Service: {service.Name} ({typeof(T).Name}, {service.GUID})");
            }
        }

        /// <summary>The client's message box, here on the console: prints the message and takes the default button.</summary>
        private class ConsoleMessageBox : IMessageBox
        {
            public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, params string[] buttons)
            {
                var answer = optionalDefaultButton ?? buttons.FirstOrDefault();
                Console.WriteLine($"[{icon}] {title}: {message} ({string.Join("/", buttons)}) -> {answer}");
                return answer;
            }

            public string Show(string title, string message, MessageIcon icon, bool preventShutDownOnClosing, string optionalDefaultButton, string choiceId, bool permanentlyPersistChoice, bool canChoiseExpire = false, TimeSpan willExpireIn = default(TimeSpan), params string[] buttons)
                => Show(title, message, icon, preventShutDownOnClosing, optionalDefaultButton, buttons);
        }
    }
}
