// Stand-in for LandscapeMigration32Wrapper.exe, the 32-bit helper of the separately installed GUI
// program that migrates the user's old logon data into a landscape file.
// Argument: the GUI program folder (accepted, not used). When the user's SAP/Common folder under the
// application data folder holds the old saplogon.ini and no SAPUILandscape.xml yet, it writes
// SAPUILandscape.xml there with one service per system of the ini.
// Exit code: the number of systems migrated (> 0 = migrated), 0 = nothing migrated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

internal static class Program
{
    private static int Main(string[] args)
    {
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP", "Common");
        var ini = Path.Combine(folder, "saplogon.ini");
        var landscape = Path.Combine(folder, "SAPUILandscape.xml");
        Console.WriteLine("Landscape migration in " + folder);
        if (!File.Exists(ini) || File.Exists(landscape))
        {
            Console.WriteLine(File.Exists(landscape) ? "Already migrated" : "No saplogon.ini to migrate");
            return 0;
        }

        // [Description] and [Server] sections hold ItemN=value lines.
        var sections = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> section = null;
        foreach (var line in File.ReadAllLines(ini).Select(l => l.Trim()))
        {
            if (line.StartsWith("[") && line.EndsWith("]"))
            {
                sections[line.Trim('[', ']')] = section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            }
            else if (section != null && line.Contains("="))
            {
                section[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
            }
        }
        sections.TryGetValue("Description", out var names);
        sections.TryGetValue("Server", out var servers);
        var services = new XElement("Services");
        var items = new XElement("Workspace", new XAttribute("uuid", Guid.NewGuid()), new XAttribute("name", "Local"));
        foreach (var name in names ?? new Dictionary<string, string>())
        {
            var uuid = Guid.NewGuid().ToString();
            string server = null;
            servers?.TryGetValue(name.Key, out server);
            services.Add(new XElement("Service", new XAttribute("type", "SAPGUI"), new XAttribute("uuid", uuid),
                new XAttribute("name", name.Value), new XAttribute("server", server ?? "")));
            items.Add(new XElement("Item", new XAttribute("uuid", Guid.NewGuid()), new XAttribute("serviceid", uuid)));
            Console.WriteLine("Migrated " + name.Value);
        }
        new XDocument(new XElement("Landscape", new XElement("Workspaces", items), services)).Save(landscape);
        return services.Elements().Count();
    }
}
