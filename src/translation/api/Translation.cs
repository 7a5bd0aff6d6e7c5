using System;
using System.Globalization;
using System.Linq;
using System.Resources;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.translation.api
{
    /// <summary>
    /// Returns the text of an <see cref="NwbcTextID"/> from the embedded Texts resource.
    /// </summary>
    public static class Translation
    {
        private const string ResourceBaseName = "com.sap.nw.nwbc.config.translation.api.Texts";

        internal static readonly Lazy<ResourceManager> Resources =
            new Lazy<ResourceManager>(CreateResourceManager, true);

        /// <summary>
        /// Returns the text of <paramref name="id"/>, with {0}, {1}, ... filled from
        /// <paramref name="args"/>. A null id gives "", an id without text gives its name.
        /// </summary>
        public static string Get(NwbcTextID id, params object[] args)
        {
            if (id == null)
            {
                return string.Empty;
            }

            string text = null;
            try
            {
                text = Resources.Value.GetString(id.Name, CultureInfo.CurrentUICulture);
            }
            catch (Exception e)
            {
                Log.LogException(e, "Text resource could not be read for", id.Name);
            }

            if (text == null)
            {
                Log.Warn("No text found for text id", id.Name);
                text = id.Name;
            }

            if (args == null || args.Length == 0)
            {
                return text;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException e)
            {
                Log.LogException(e, "Text of", id.Name, "does not fit its", args.Length, "arguments");
                return text + " " + string.Join(" ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
            }
        }

        private static ResourceManager CreateResourceManager()
        {
            var assembly = typeof(Translation).Assembly;
            var baseName = ResourceBaseName;
            // Fall back to any embedded Texts resource of this folder if the root namespace differs.
            if (!assembly.GetManifestResourceNames().Contains(baseName + ".resources"))
            {
                var found = assembly.GetManifestResourceNames()
                    .FirstOrDefault(n => n.EndsWith("translation.api.Texts.resources", StringComparison.OrdinalIgnoreCase));
                if (found != null)
                {
                    baseName = found.Substring(0, found.Length - ".resources".Length);
                }
            }

            return new ResourceManager(baseName, assembly);
        }
    }
}
