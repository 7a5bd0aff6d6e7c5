// Stand-in for LandscapeValidation.exe of the separately installed GUI program, which checks
// that the user's landscape was migrated. It checks SAPUILandscape.xml in the user's SAP/Common
// folder under the application data folder: the file must load and each Service must have a name
// and a unique uuid.
// Arguments "hidereport hideprogress" suppress the report. Exit code 0 = migrated and valid,
// -1 = not migrated or invalid.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

internal static class Program
{
    private static int Main(string[] args)
    {
        var report = !args.Contains("hidereport", StringComparer.OrdinalIgnoreCase);
        var landscape = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SAP", "Common", "SAPUILandscape.xml");
        string error = null;
        try
        {
            var services = XDocument.Load(landscape).Descendants("Service").ToList();
            if (services.Any(s => string.IsNullOrEmpty((string)s.Attribute("name"))))
            {
                error = "A service has no name";
            }
            else if (services.Select(s => (string)s.Attribute("uuid")).Distinct().Count() != services.Count
                || services.Any(s => s.Attribute("uuid") == null))
            {
                error = "Service uuids are missing or not unique";
            }
            else if (report)
            {
                Console.WriteLine(services.Count + " services valid in " + landscape);
            }
        }
        catch (Exception e)
        {
            error = "Landscape not migrated: " + e.Message;
        }
        if (error != null)
        {
            Console.WriteLine(error);
            return -1;
        }
        Console.WriteLine("Landscape validation passed");
        return 0;
    }
}
