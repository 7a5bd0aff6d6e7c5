/*
 * Holds one message server entry (host, port, router id and ldap id) plus the common landscape
 * item members. It is created with a new GUID by the ini migration in LandscapeGlobal and stored
 * by GUID in the landscapes' message server collections.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.api.runtime.simulator;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    [Serializable]
    [XmlType(TypeName = "Workspace")]
    public class MessageServer :ILandscapeItem
    {
        private string _host;
        private string _port;
        private string _routerid;
        private string _ldapid;

        /// <summary>
        /// When createGuid is false, GUID stays null until it is assigned.
        /// </summary>
        public MessageServer(bool createGuid)
        {
            if (createGuid)
            {
                GUID = System.Guid.NewGuid().ToString();
            }
        }

        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        public string Port
        {
            get { return _port; }
            set { _port = value; }
        }

        public string Routerid
        {
            get { return _routerid; }
            set { _routerid = value; }
        }

        public string Ldapid
        {
            get { return _ldapid; }
            set { _ldapid = value; }
        }
        // from interface ILandscapeItem
        public string GUID { get; set; }
        public string Comment { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsTemporary { get; set; }
        /// <summary>
        /// Always reports true, and assignments are ignored; IsReadOnly is the member that can be
        /// set.
        /// </summary>
        public bool ReadOnly { get { return true; } set { } }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
