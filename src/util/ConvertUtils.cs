using System;
using System.IO;
using System.Text.RegularExpressions;

namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// Conversions between configured path text, local paths and URIs.
    /// </summary>
    public static class ConvertUtils
    {
        // An explicit URI scheme such as "ftp://"; a one-letter "scheme" is a drive letter.
        private static readonly Regex OtherScheme = new Regex("^[A-Za-z][A-Za-z0-9+.\\-]+://", RegexOptions.CultureInvariant);

        /// <summary>
        /// Expands environment variables, trims blanks and surrounding quotes, and turns a
        /// file: URI into a local path. Null stays null.
        /// </summary>
        public static string ConvertStringToPath(string value)
        {
            if (value == null)
            {
                return null;
            }
            var path = Environment.ExpandEnvironmentVariables(value).Trim().Trim('"').Trim();
            Uri uri;
            if (path.StartsWith(Uri.UriSchemeFile + ":", StringComparison.OrdinalIgnoreCase) &&
                Uri.TryCreate(path, UriKind.Absolute, out uri) && uri.IsFile)
            {
                path = uri.LocalPath;
            }
            return path;
        }

        /// <summary>
        /// An absolute URI for an http(s) URL, a file: URI or a rooted or relative path (made
        /// absolute, with "." and ".." resolved). Null when the text is empty or invalid.
        /// </summary>
        public static Uri CreateUriAndDotEscape(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }
            try
            {
                var text = Environment.ExpandEnvironmentVariables(value).Trim().Trim('"').Trim();
                if (text.Length == 0)
                {
                    return null;
                }
                Uri uri;
                if (text.StartsWith(Uri.UriSchemeHttp + ":", StringComparison.OrdinalIgnoreCase) ||
                    text.StartsWith(Uri.UriSchemeHttps + ":", StringComparison.OrdinalIgnoreCase))
                {
                    return Uri.TryCreate(text, UriKind.Absolute, out uri) &&
                           (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) &&
                           !string.IsNullOrEmpty(uri.Host)
                        ? uri
                        : null;
                }
                if (text.StartsWith(Uri.UriSchemeFile + ":", StringComparison.OrdinalIgnoreCase))
                {
                    return Uri.TryCreate(text, UriKind.Absolute, out uri) && uri.IsFile ? uri : null;
                }
                if (OtherScheme.IsMatch(text))
                {
                    return null;
                }
                var fullPath = Path.GetFullPath(text);
                return Uri.TryCreate(fullPath, UriKind.Absolute, out uri) && uri.IsFile ? uri : null;
            }
            catch (Exception)
            {
                // Invalid characters, unsupported formats or too long paths.
                return null;
            }
        }
    }
}
