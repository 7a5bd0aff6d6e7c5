using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// HTTP and file access for remote options and landscape files. Requests go through the
    /// framework's <see cref="HttpClient"/>; no method here throws for a failed request.
    /// </summary>
    public static class WebUtil
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);
        private static readonly object ClientLock = new object();
        private static HttpClient _client;
        private static bool _useWinInet;
        private static bool _useWinHttpForProxyDetection;

        /// <summary>
        /// Set from the admin options. Recorded for callers; requests always use the framework
        /// client.
        /// </summary>
        public static bool UseWinInet
        {
            get { return _useWinInet; }
            set { _useWinInet = value; }
        }

        /// <summary>
        /// When true, the proxy is taken from the system's proxy detection (including automatic
        /// configuration); otherwise from the application's default proxy.
        /// </summary>
        public static bool UseWinHttpForProxyDetection
        {
            get { return _useWinHttpForProxyDetection; }
            set
            {
                lock (ClientLock)
                {
                    if (_useWinHttpForProxyDetection != value)
                    {
                        _useWinHttpForProxyDetection = value;
                        // The next request builds a client with the new proxy source.
                        _client = null;
                    }
                }
            }
        }

        private static HttpClient Client
        {
            get
            {
                lock (ClientLock)
                {
                    if (_client == null)
                    {
                        var handler = new HttpClientHandler
                        {
                            AllowAutoRedirect = true,
                            UseDefaultCredentials = true,
                            AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                            UseProxy = true,
                            Proxy = _useWinHttpForProxyDetection ? WebRequest.GetSystemWebProxy() : WebRequest.DefaultWebProxy
                        };
                        _client = new HttpClient(handler) { Timeout = RequestTimeout };
                    }
                    return _client;
                }
            }
        }

        /// <summary>True for an absolute http or https URL.</summary>
        public static bool IsUrlDestination(string destination)
        {
            if (string.IsNullOrWhiteSpace(destination))
            {
                return false;
            }
            Uri uri;
            return Uri.TryCreate(destination.Trim(), UriKind.Absolute, out uri) &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>True for a destination written as a file: URI (not a plain path).</summary>
        public static bool IsUriFileDestination(string destination)
        {
            if (string.IsNullOrWhiteSpace(destination))
            {
                return false;
            }
            var text = destination.Trim();
            Uri uri;
            return text.StartsWith(Uri.UriSchemeFile + ":", StringComparison.OrdinalIgnoreCase) &&
                   Uri.TryCreate(text, UriKind.Absolute, out uri) && uri.IsFile;
        }

        /// <summary>True when a local path or file: URI names an existing file.</summary>
        public static bool FileExists(string pathOrFileUri)
        {
            try
            {
                var path = ToLocalPath(pathOrFileUri);
                return path != null && File.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a GET request and reads the body as text. Never throws: a failure gives
        /// IsSuccessful=false with the reason in AbortReason.
        /// </summary>
        public static async Task<HttpResult> SendHttpRequestAsync(string url)
        {
            var result = new HttpResult();
            try
            {
                if (!IsUrlDestination(url))
                {
                    result.AbortReason = "Not an http(s) destination: " + url;
                    return result;
                }
                using (var response = await Client.GetAsync(url.Trim(), HttpCompletionOption.ResponseContentRead).ConfigureAwait(false))
                {
                    result.LastModified = FormatLastModified(response);
                    if (response.IsSuccessStatusCode)
                    {
                        result.ContentString = response.Content != null
                            ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                            : string.Empty;
                        result.IsSuccessful = true;
                    }
                    else
                    {
                        result.AbortReason = DescribeStatus(response);
                    }
                }
            }
            catch (Exception e)
            {
                result.IsSuccessful = false;
                result.ContentString = null;
                result.AbortReason = DescribeException(e);
                Log.Warn("HTTP request to ", url, " failed: ", result.AbortReason);
            }
            return result;
        }

        /// <summary>
        /// Reads a local path or file: URI into a string (encoding from the byte order mark,
        /// UTF-8 otherwise). False and null content on any failure.
        /// </summary>
        public static bool DoFileWebRequest(string pathOrFileUri, out string content)
        {
            content = null;
            try
            {
                var path = ToLocalPath(pathOrFileUri);
                if (path == null)
                {
                    return false;
                }
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream, Encoding.UTF8, true))
                {
                    content = reader.ReadToEnd();
                }
                return true;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Reading file destination failed: ", pathOrFileUri);
                content = null;
                return false;
            }
        }

        /// <summary>
        /// Checks an http(s) destination with a HEAD request (GET when HEAD is refused).
        /// Item1 = reachable with a success status; Item2 = status or reason. Non-http
        /// destinations give false without a request.
        /// </summary>
        public static async Task<Tuple<bool, string>> HttpDestinationExists(string destination)
        {
            if (!IsUrlDestination(destination))
            {
                return Tuple.Create(false, "Not an http(s) destination: " + destination);
            }
            try
            {
                using (var response = await SendHeadOrGetAsync(destination.Trim()).ConfigureAwait(false))
                {
                    return Tuple.Create(response.IsSuccessStatusCode, DescribeStatus(response));
                }
            }
            catch (Exception e)
            {
                var reason = DescribeException(e);
                Log.Warn("HTTP destination check of ", destination, " failed: ", reason);
                return Tuple.Create(false, reason);
            }
        }

        /// <summary>
        /// Content cached for the trimmed path in the configuration cache, whatever its stamp;
        /// a string or a stream, null when there is none.
        /// </summary>
        public static object GetLandscapeFromCache(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return null;
            }
            try
            {
                var cacheManager = CacheManagerFactory.GetCacheManager(CacheManagerType.CfgCacheManager);
                var entry = cacheManager.GetCacheEntry(path.Trim());
                return cacheManager.IsCacheFileExistsForEntry(entry) ? cacheManager.GetContent(entry) : null;
            }
            catch (Exception e)
            {
                Log.LogException(e, "Reading cached content failed for: ", path);
                return null;
            }
        }

        /// <summary>
        /// The Last-Modified header of a URL (HEAD request, "R" format) or the last write time
        /// (UTC, "R") of a file path or file: URI; null when unknown or unreachable.
        /// </summary>
        public static async Task<string> GetLastModifiedAsync(string urlOrFile)
        {
            if (string.IsNullOrWhiteSpace(urlOrFile))
            {
                return null;
            }
            try
            {
                if (IsUrlDestination(urlOrFile))
                {
                    using (var response = await SendHeadOrGetAsync(urlOrFile.Trim()).ConfigureAwait(false))
                    {
                        return response.IsSuccessStatusCode ? FormatLastModified(response) : null;
                    }
                }
                var path = ToLocalPath(urlOrFile);
                if (path != null && File.Exists(path))
                {
                    return DateTime.SpecifyKind(File.GetLastWriteTimeUtc(path), DateTimeKind.Utc)
                        .ToString("R", CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e)
            {
                Log.Warn("Last modification time of ", urlOrFile, " unknown: ", DescribeException(e));
            }
            return null;
        }

        /// <summary>A local path for a plain path or a file: URI; null for other URIs or empty text.</summary>
        internal static string ToLocalPath(string pathOrFileUri)
        {
            if (string.IsNullOrWhiteSpace(pathOrFileUri) || IsUrlDestination(pathOrFileUri))
            {
                return null;
            }
            var path = ConvertUtils.ConvertStringToPath(pathOrFileUri);
            return string.IsNullOrEmpty(path) ? null : path;
        }

        private static async Task<HttpResponseMessage> SendHeadOrGetAsync(string url)
        {
            HttpResponseMessage response;
            using (var head = new HttpRequestMessage(HttpMethod.Head, url))
            {
                response = await Client.SendAsync(head, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            }
            if (response.StatusCode == HttpStatusCode.MethodNotAllowed || response.StatusCode == HttpStatusCode.NotImplemented)
            {
                response.Dispose();
                response = await Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            }
            return response;
        }

        private static string FormatLastModified(HttpResponseMessage response)
        {
            var lastModified = response.Content?.Headers.LastModified;
            return lastModified.HasValue ? lastModified.Value.ToString("R", CultureInfo.InvariantCulture) : null;
        }

        private static string DescribeStatus(HttpResponseMessage response)
        {
            return ((int)response.StatusCode).ToString(CultureInfo.InvariantCulture) + " " + response.ReasonPhrase;
        }

        private static string DescribeException(Exception e)
        {
            if (e is TaskCanceledException)
            {
                return "The request timed out.";
            }
            var messages = Enumerable.Empty<string>();
            for (var current = e; current != null; current = current.InnerException)
            {
                messages = messages.Concat(new[] { current.Message });
            }
            return string.Join(" ", messages.Where(m => !string.IsNullOrEmpty(m)).Distinct());
        }
    }
}
