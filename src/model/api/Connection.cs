using System;

namespace com.sap.nw.nwbc.model.api
{
    /// <summary>
    /// Runtime view of a connection to a back-end server.
    /// </summary>
    public class Connection
    {
        private readonly string _serverUrl;

        /// <summary>
        /// Creates a connection to the server at <paramref name="serverUrl"/>.
        /// </summary>
        public Connection(string serverUrl)
        {
            _serverUrl = serverUrl;
        }

        /// <summary>
        /// Returns the value of a system parameter, or null when it is not known.
        /// </summary>
        public string GetSysParamValue(SystemInfoParamT param)
        {
            switch (param)
            {
                case SystemInfoParamT.UrlOfServer:
                    return _serverUrl;
                default:
                    return null;
            }
        }
    }
}
