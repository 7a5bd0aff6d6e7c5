/*
 * Loads the SAP message-server entries of the Windows TCP/IP services file into a static
 * dictionary keyed by service name and by each alias, and answers lookups from it. The dictionary
 * is filled when the type is first used and again by ResetInstance. GetServiceBySystemId also
 * reloads it whenever it holds no entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.XPath;

using com.sap.nw.nwbc.util.trace;
using static com.sap.nw.nwbc.util.trace.ambit.Ambits;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class TcpIpServices
    {
        /// <summary>
        /// When windir is unset, the concatenation treats it as empty, leaving a path that starts
        /// at \System32.
        /// </summary>
        private static string servicesFilename = Environment.GetEnvironmentVariable("windir") + @"\System32\drivers\etc\services";

        public static string ServicesFilePath
        {
            get { return TcpIpServices.servicesFilename; }
        }

        static TcpIpServices()
        {
            Initialize();
        }

        private static TcpIpServices _instance = new TcpIpServices();
        public static TcpIpServices Instance
        {
            get { return _instance; }
        }

        // implement a simple dependency injection for tests
        public string ServicesFilename
        {
            get { return TcpIpServices.servicesFilename; }
            // Changes the static path shared by all callers. The dictionary is refilled only on
            // ResetInstance or on a lookup that finds it empty.
            internal set { TcpIpServices.servicesFilename = value; }
        }

        internal void ResetInstance()
        {
            Initialize();
        }

        private static Dictionary<String, TcpIpService> _tcpIpServices;

        private static void Initialize()
        {
            _tcpIpServices = ReadTcpIpServices();
        }

        private static Dictionary<String, TcpIpService> ReadTcpIpServices()
        {
            using (Footprint<Configuration> fp = new Footprint<Configuration>("ReadTcpIpServices"))
            {
                Dictionary<String, TcpIpService> tcpIpServices = new Dictionary<String, TcpIpService>();
                string line;
                StreamReader file = new StreamReader(servicesFilename);
                try
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        // Keeps any line that contains sapms anywhere and skips all others.
                        if (line.Contains("sapms"))
                        {
                            TcpIpService tcpIpService = new TcpIpService(line);
                            // The first entry for a key wins: a later line or alias with the same
                            // name is ignored.
                            if (!tcpIpServices.ContainsKey(tcpIpService.Service))
                            {
                                tcpIpServices.Add(tcpIpService.Service, tcpIpService);
                            }
                            if (tcpIpService.Aliases != null && tcpIpService.Aliases.IsAny())
                            {
                                foreach (KeyValuePair<String, TcpIpService> d in tcpIpService.Aliases)
                                {
                                    if (!tcpIpServices.ContainsKey(d.Key))
                                    {
                                        tcpIpServices.Add(d.Key, d.Value);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure while reading is logged, and the entries gathered before it are
                    // still returned.
                    Log.LogException(e, "ReadTcpIpServices: Reading of TcpIp service failed");
                }
                file.Close();

        
                return tcpIpServices;
            }
        }

        public TcpIpService GetServiceBySystemId(string systemID)
        {
            if (!_tcpIpServices.IsAny())
            {
                _tcpIpServices = ReadTcpIpServices();
            }
            // Matches the key exactly and case-sensitively. systemID must not be null, because
            // Dictionary.ContainsKey throws on a null key.
            if (_tcpIpServices.ContainsKey(systemID)) return _tcpIpServices[systemID];
            return null;
        }

    }
}
