using System;

namespace com.sap.nw.nwbc.util
{
    /// <summary>
    /// Outcome of an HTTP request sent by <see cref="WebUtil"/>. A failed request carries the
    /// reason in <see cref="AbortReason"/>.
    /// </summary>
    public sealed class HttpResult : IDisposable
    {
        /// <summary>True when the server answered with a success status and the body was read.</summary>
        public bool IsSuccessful { get; internal set; }

        /// <summary>The response body as text; null when the request failed.</summary>
        public string ContentString { get; internal set; }

        /// <summary>Why the request failed (status line or error text); null on success.</summary>
        public string AbortReason { get; internal set; }

        /// <summary>The Last-Modified header in "R" format, or null when the server sent none.</summary>
        public string LastModified { get; internal set; }

        /// <summary>Drops the held body text.</summary>
        public void Dispose()
        {
            ContentString = null;
        }
    }
}
