using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config.ServiceLandscape {
    /// <summary>
    /// Generic approach to simulate multiple landscape files.
    /// <para>
    /// - RoutersIni
    /// </para>
    /// <para>
    /// - Landscape
    /// </para>
    /// <para>
    /// - LandscapeGlobal
    /// </para>
    /// <para>
    /// - MessageServerIni
    /// </para>
    /// <para>
    /// - ShortCutIni
    /// </para>
    /// </summary>
    public class LandscapeFileSimulator {
        #region singleton & override constructor to initialize memebers
        # region static const string for static REST routes
        /// <summary>
        /// GET route: "~api/GetNwbcOptionsXmlDocument"
        /// </summary>
        private const string sGetSystemInfo = "~api/GetNwbcOptionsXmlDocument";
        /// <summary>
        /// GET route: "~api/GetNavigationTree"
        /// </summary>
        private const string sGetNavigationTree = "~api/GetNavigationTree";
        /// <summary>
        /// POST route: "~api/GetNavigationTrees"
        /// </summary>
        private const string sGetNavigationTrees = "~api/GetNavigationTrees";
        /// <summary>
        /// POST route: "~api/EPCM_DO_NAVIGATE"
        /// </summary>
        private const string sEpcmDoNavigate = "~api/EPCM_DO_NAVIGATE";
        /// <summary>
        /// POST route: "~api/EPCM_DO_OBJECT_BASED_NAVIGATE"
        /// </summary>
        private const string sEpcmDoObjectBasedNavigate = "~api/EPCM_DO_OBJECT_BASED_NAVIGATE";
        /// <summary>
        /// POST route "~api/get_gui_tags4screen"
        /// </summary>
        private const string sGetGuiTag4Screen = "~api/get_gui_tags4screen";
        /// <summary>
        /// POST route "~api/RESOLVE_NAVIGATION"
        /// </summary>
        private const string sResolveNavigation = "~api/RESOLVE_NAVIGATION";
        /// <summary>
        /// POST route "~/ext/TicketIssuer"
        /// </summary>
        private const string sTicketIssuer = "TicketIssuer";
        # endregion

        /// <summary>
        /// Singleton instance
        /// </summary>
        private static LandscapeFileSimulator _instance;

        /// <summary>
        /// Current instance of the class.
        /// </summary>
        /// <returns>The singleton instance.</returns>
        public static LandscapeFileSimulator Instance {
            // Created on first access; every caller shares this one instance, so its dictionaries
            // and Reset act on all users at once.
            get { return _instance ?? (_instance = new LandscapeFileSimulator()); }
        }

        /// <summary>
        /// Dictionary containing the key value pairs resp. the xml file as string.
        /// </summary>
        private Dictionary<LandscapeSimulationType, string> _xmlFilesAsString = new Dictionary<LandscapeSimulationType, string>();
    
        /// <summary>
        /// Dictionary containing the key value pair containing the path to xml file.
        /// </summary>
        private Dictionary<LandscapeSimulationType, string> _pathsToXmlFiles = new Dictionary<LandscapeSimulationType, string>();

        /// <summary>
        /// Dictionary containing the key value pair containing the path to save xml files.
        /// </summary>
        private Dictionary<LandscapeSimulationType, string> _pathsToSaveXmlFiles = new Dictionary<LandscapeSimulationType, string>();
        
        /// <summary>
        /// Initializes a new instance of the <see cref="LandscapeFileSimulator" /> class.
        /// </summary>
        private LandscapeFileSimulator() {
            // The simulator starts switched off, with no types marked as simulated, until a caller
            // sets these.
            UseSimulator = false;
            SimulationType = new Dictionary<LandscapeSimulationType, bool>();
        }

        /// <summary>
        /// Indicates if the class should be used
        /// </summary>
        public bool UseSimulator { get; set; }

        /// <summary>
        /// Indicates which file types are simulated
        /// </summary>
        public Dictionary<LandscapeSimulationType, bool> SimulationType { get; private set; }
        #endregion

        #region public method

        /// <summary>
        /// Loads the simulated content as xml document.
        /// </summary>
        /// <param name="type">The type of the file which should be simulated.</param>
        /// <param name="filePath">optional argument. should be given if you don't load landscape files.</param>
        /// <returns>The content of the file as xml document.</returns>
        public XDocument GetSimulationContent(LandscapeSimulationType type, string filePath) {
            // The three option types have their own loaders. Unlike the generic loader, they do
            // not check that the file exists first, so a missing file throws and is logged before
            // null comes back.
            if (type.Equals(LandscapeSimulationType.NwbcOptions))
                return GetNwbcOptionsXmlDocument(filePath);
            if (type.Equals(LandscapeSimulationType.NwbcOptionsAdmin))
                return GetNwbcOptionsAdminXmlDocument(filePath);
            if (type.Equals(LandscapeSimulationType.RemoteOptions))
                return GetNwbcOptionsRemoteXmlDocument(filePath);

            // Every other type goes here, including None and All, and the same lookup order
            // applies.
            return GetContentAsXDocument(type, filePath);
        }

        /// <summary>
        /// Gets the path to the XML file
        /// </summary>
        /// <param name="type"><see cref="LandscapeSimulationType"/></param>
        /// <returns>The path to the XML file if exist, otherwise null</returns>
        public string GetSimulationContentAsPath(LandscapeSimulationType type) {
            // Only a registered path is returned. The filePath fallback used by the loaders is
            // never considered here.
            return _pathsToXmlFiles.ContainsKey(type) ? _pathsToXmlFiles[type] : null;
        }

        /// <summary>
        /// Gets the path for saving the XML file
        /// </summary>
        /// <param name="type"><see cref="LandscapeSimulationType"/></param>
        /// <returns>The save path if exist, otherwise null</returns>
        public string GetSimulationPathForSave(LandscapeSimulationType type) {
            // Save paths are kept apart from load paths, so a type can read from one file and save
            // to another.
            return _pathsToSaveXmlFiles.ContainsKey(type) ? _pathsToSaveXmlFiles[type] : null;
        }

        #endregion Public method
        #region private methods

        /// <summary>
        /// Creates or loads a nwbc option xml document and returns it.
        /// Warning: This file does not contain information if it is loaded online or offline. This
        /// information is available only in the backend and will be generated as well as returned by
        /// our AbapBinding.GetOptionsAsXmlDocument() method.
        /// For more information you could have a look at the method Convert_Nwbccfg_To_OldSchema().
        /// </summary>
        /// <param name="filePath">optional argument. should be given if you don't load landscape files..</param>
        /// <returns>A nwbc option xml doocument</returns>
        private XDocument GetNwbcOptionsXmlDocument(string filePath) {
            // Lookup order is the in-memory string first, then the registered path, then the
            // filePath argument.
            using (new Footprint()) {
                XDocument xmlDocument = new XDocument();
                try {
                    if (_xmlFilesAsString.ContainsKey(LandscapeSimulationType.NwbcOptions)) {
                        // Malformed XML throws here and is caught below, so the caller gets null
                        // instead of an exception.
                        xmlDocument = XDocument.Parse(_xmlFilesAsString[LandscapeSimulationType.NwbcOptions]);
                        return xmlDocument;
                    }

                    // check if xml file is on hard disk
                    string path = _pathsToXmlFiles.ContainsKey(LandscapeSimulationType.NwbcOptions) ? _pathsToXmlFiles[LandscapeSimulationType.NwbcOptions] : filePath;
                    // With no registered path and a null filePath this throws. That failure is
                    // logged and null is returned.
                    xmlDocument = XDocument.Load(path);
                    return xmlDocument;
                }
                catch (Exception e) {
                    Log.LogException(e, "Backend Simulator: Try to load GetNwbcOptionsXmlDocument");
                }
                // Null is returned for every failure, so callers cannot tell a missing file from
                // invalid XML.
                return null;
            }
        }
    
        /// <summary>
        /// Loads the content of the file as xml document.
        /// </summary>
        /// <param name="type">The type of the file which should be simulated.</param>
        /// <param name="filePath">optional argument. should be given if you don't load landscape files..</param>
        /// <returns>The content of the file as xml document.</returns>
        private XDocument GetContentAsXDocument(LandscapeSimulationType type, string filePath) {
            using (new Footprint()) {
                XDocument xmlDocument = new XDocument();
                try {
                    // An in-memory string wins even when a path is also registered for the same
                    // type.
                    if (_xmlFilesAsString.ContainsKey(type)) {
                        xmlDocument = XDocument.Parse(_xmlFilesAsString[type]);
                        return xmlDocument;
                    }

                    // check if xml file is on hard disk
                    string path = _pathsToXmlFiles.ContainsKey(type) ? _pathsToXmlFiles[type] : filePath;
                    // File.Exists is false for a null or empty path, so a missing or unset file
                    // gives null without a log entry.
                    if (!File.Exists(path)) return null;
                    xmlDocument = XDocument.Load(path);
                    return xmlDocument;
                } catch (Exception ex) {
                    Log.LogException(ex, "Backend Simulator: loading of SapLogonTreeAsXmlDocument failed");
                }
                return null;
            }
        }

        /// <summary>
        /// Loads the content of the file as xml document.
        /// </summary>
        /// <param name="type">The type of the file which should be simulated.</param>
        /// <param name="filePath">optional argument. should be given if you don't load landscape files..</param>
        /// <returns>The content of the file as xml document.</returns>
        internal XmlDocument GetContentAsXmlDocument(LandscapeSimulationType type, string filePath) {
            // Same lookup order as GetContentAsXDocument, for callers that need the XmlDocument
            // DOM API.
            using (new Footprint()) {
                XmlDocument xmlDocument = new XmlDocument();
                try {
                    if (_xmlFilesAsString.ContainsKey(type)) {
                        // The string is wrapped in a stream because XmlDocument.Load takes a
                        // stream or a path.
                        xmlDocument.Load(CfgUtil.GenerateStreamFromString(_xmlFilesAsString[type]));
                        return xmlDocument;
                    }

                    // check if xml file is on hard disk
                    string path = _pathsToXmlFiles.ContainsKey(type) ? _pathsToXmlFiles[type] : filePath;
                    // A missing file returns null here, just as in the XDocument variant.
                    if (!File.Exists(path)) return null;
                    xmlDocument.Load(path);
                    return xmlDocument;
                }
                catch (Exception ex) {
                    Log.LogException(ex, "Backend Simulator: loading of SapLogonTreeAsXmlDocument failed");
                }
                return null;
            }
        }

        /// <summary>
        /// Creates or loads a nwbc option xml document for the admin cockpit and returns it.
        /// </summary>
        /// <param name="filePath">optional argument. should be given if you don't load landscape files.</param>
        /// <returns>An nwbc option xml doocument</returns>
        private XDocument GetNwbcOptionsAdminXmlDocument(string filePath) {
            // Same lookup order and failure handling as GetNwbcOptionsXmlDocument, but keyed on
            // NwbcOptionsAdmin.
            using (new Footprint()) {
                XDocument xmlDocument = new XDocument();
                try {
                    if (_xmlFilesAsString.ContainsKey(LandscapeSimulationType.NwbcOptionsAdmin)) {
                        xmlDocument = XDocument.Parse(_xmlFilesAsString[LandscapeSimulationType.NwbcOptionsAdmin]);
                        return xmlDocument;
                    }

                    // check if xml file is on hard disk
                    string path = _pathsToXmlFiles.ContainsKey(LandscapeSimulationType.NwbcOptionsAdmin) ? _pathsToXmlFiles[LandscapeSimulationType.NwbcOptionsAdmin] : filePath;
                    xmlDocument = XDocument.Load(path);
                    return xmlDocument;
                }
                catch (Exception e) {
                    Log.LogException(e, "Backend Simulator: Try to load GetNwbcOptionsXmlDocument");
                }
                return null;
            }
        }

        /// <summary>
        /// Creates or loads a nwbc service xml document and returns it.
        /// </summary>
        /// <param name="filePath">optional argument. should be given if you don't load landscape files.</param>
        /// <returns>A xml service document</returns>
        private XDocument GetNwbcOptionsRemoteXmlDocument(string filePath) {
            // Same lookup order and failure handling as GetNwbcOptionsXmlDocument, but keyed on
            // RemoteOptions.
            using (new Footprint()) {
                XDocument xmlDocument = new XDocument();
                try {
                    if (_xmlFilesAsString.ContainsKey(LandscapeSimulationType.RemoteOptions)) {
                        xmlDocument = XDocument.Parse(_xmlFilesAsString[LandscapeSimulationType.RemoteOptions]);
                        return xmlDocument;
                    }

                    // check if xml file is on hard disk
                    string path = _pathsToXmlFiles.ContainsKey(LandscapeSimulationType.RemoteOptions) ? _pathsToXmlFiles[LandscapeSimulationType.RemoteOptions] : filePath;
                    xmlDocument = XDocument.Load(path);
                    return xmlDocument;
                }
                catch (Exception e) {
                    Log.LogException(e, "Backend Simulator: Try to load GetNwbcOptionsXmlDocument");
                }
                return null;
            }
        }
 
        #endregion
        #region public method (like setter)

        /// <summary>
        /// Sets the xml file as string.
        /// </summary>
        /// <param name="simulationType"><see cref="LandscapeSimulationType"/></param>
        /// <param name="responseAsString">The content of the response as string</param>
        public void SetSimulationContentAsString(LandscapeSimulationType simulationType, string responseAsString) {
                // Replaces any earlier string for the type. A stored null still counts as present,
                // so later parsing fails and yields null.
                _xmlFilesAsString[simulationType] = responseAsString;
        }

        /// <summary>
        /// Sets the path to the xml file.
        /// </summary>
        /// <param name="simulationType">The simulation type</param>
        /// <param name="responsePath">The path of the xml file</param>
        public void SetPathToSimulationContent(LandscapeSimulationType simulationType, string responsePath) {
             // The path is stored unchecked. Whether the file exists is only checked when it is
             // loaded.
             _pathsToXmlFiles[simulationType] = responsePath;
        }

        /// <summary>
        /// Sets the path for saving in simulation mode
        /// </summary>
        /// <param name="simulationType">The simulation type</param>
        /// <param name="path">The save path</param>
        public void SetPathForSimulatedSave(LandscapeSimulationType simulationType, string path) {
            // Read back by GetSimulationPathForSave. None of the loaders use this path.
            _pathsToSaveXmlFiles[simulationType] = path;
        }

        /// <summary>
        /// Returns the landscape xml definition in a stream
        /// </summary>
        /// <param name="type">The type</param>
        public Stream GetLandscapeXmlStream(LandscapeSimulationType type) {
            // Only in-memory strings are used here. A registered file path is ignored.
            var simulatedXmlFile = _xmlFilesAsString.ContainsKey(type) ? _xmlFilesAsString[type] : null;
            // Null is returned both when no string is stored and when the stored one fails IsSet.
            return simulatedXmlFile.IsSet() ? CfgUtil.GenerateStreamFromString(simulatedXmlFile) : null;
        }

        /// <summary>
        /// Removes the simulation content
        /// </summary>
        public void RemoveSimulationContentAsString(LandscapeSimulationType simulationType) {
            // Does nothing when no string is stored. Registered paths stay, so later loads fall
            // back to the file path.
            if (_xmlFilesAsString.ContainsKey(simulationType)) {
                _xmlFilesAsString.Remove(simulationType);
            }
        }

        #endregion methods

        /// <summary>
        /// Cleans up the simulator.
        /// </summary>
        public void Reset() {
            // UseSimulator is not touched, so the simulator can stay switched on with nothing
            // configured.
            _pathsToXmlFiles.Clear();
            _pathsToSaveXmlFiles.Clear();
            _xmlFilesAsString.Clear();
            SimulationType.Clear();
        }
    }
}
