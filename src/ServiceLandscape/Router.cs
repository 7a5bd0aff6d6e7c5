/*
 * Holds one router entry: its router string plus the common landscape item members.
 * LandscapeGlobal looks routers up by Name.
 */
using System.Linq;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class Router : ILandscapeItem
    {
        private string _router;
        public string RouterString
        {
            get { return _router; }
            set { _router = value; }
        }

        // from interface ILandscapeItem
        public string GUID { get; set; }
        public string Comment { get; set; }
        public bool IsReadOnly { get; set; }
        public bool IsTemporary { get; set; }
        /// <summary>
        /// Always true, and the setter discards its value.
        /// </summary>
        public bool ReadOnly { get { return true; } set { } }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
