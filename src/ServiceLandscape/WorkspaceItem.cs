using System;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.model.api.desktop;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    /// <summary>
    /// A WorkspaceItem is the thing that is shown in the navigation tree. It relates to a certain connection info
    /// that is stored inside the services. To find the corresponding service WorkspaceItem offeres to methods:
    /// CorrespomdingService() to find the service inside the loaded landscape of this NWBC(Landscape.instance)
    /// CorrespondingService(LandscapeAccessor landscapeInstance) to find the services via a given landscape
    /// </summary>
    public class WorkspaceItem : ICloneable
    {
        private string _guid;
        private string _timestamp;
        internal bool _hidden = false;
        private string _serviceId;
        private string _memo;
        private bool _isReadOnly;
        private string _name;
        private bool _toBeSaved ;

        public string GUID
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public string Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }
        /// <summary>
        /// Our testing team asks for the option to make special workspace items like the technical websites
        /// hidden for the end user.
        /// </summary>
        public bool Hidden
        {
            get
            {
                var service = CorrespondingService();
                
                // Any service that is not NWBC, SAP GUI or Fiori is hidden, and so is a missing
                // (null) service; _hidden can only add hiding, never remove it.
                bool hidden = !(service is LandscapeServiceNwbc) && !(service is LandscapeServiceSapGui) && !(service is LandscapeServiceFiori) || _hidden;

                return hidden;
            }
            set { _hidden = value; }
        }

        public WorkspaceItem(bool createGuid)
        {
            if (createGuid)
            {
                GUID = System.Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// toBeSaved is true for items added at run time from XML, so they are stored on the next
        /// save.
        /// </summary>
        public WorkspaceItem(bool createGuid, bool toBeSaved)
        {
            if (createGuid)
            {
                GUID = System.Guid.NewGuid().ToString();
            }
            ToBeSaved = toBeSaved;
        }

        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
                LandscapeService service = CorrespondingService();
                if (service != null)
                {                    
                    service.IsReadOnly = value;                    
                }
            }
        }
        
        public string ServiceId
        {
            get
            {
                return _serviceId;
            }
            internal set
            {
                _serviceId = value;
            }
       }

        /// <summary>
        /// Find the corresponding service for this WorkspaceItem
        /// </summary>
        /// <param name="landscapeInstance">landscape where the service has to be searched</param>
        /// <returns>LandscapeService corresponding to this workspace item</returns>
        public LandscapeService CorrespondingService(LandscapeAccessor landscapeInstance)
        {
            return landscapeInstance.GetServiceById(ServiceId);
        }
        /// <summary>
        /// Searches Landscape.Instance, not the landscape this item was loaded from.
        /// </summary>
        public LandscapeService CorrespondingService()
        {
            return Landscape.Instance.GetServiceById(ServiceId);
        }

        /// <summary>
        /// Returns the name of the corresponding service if the service still exists in the Landscape.
        /// Otherwise the value of the of member _name will be returened.
        /// </summary>
        public string Name
        {
            // A stored _name is only a fallback for when the service has gone; an existing
            // service's name always wins.
            get {
                LandscapeService service = CorrespondingService();
                if (service == null && !string.IsNullOrEmpty(_name))
                {
                    return _name;
                }
                else {
                    return service == null ? null : service.Name;
                }
            }
            internal set { _name = value; }
        }

        /// <summary>
        /// Returns the memo set in xml. And the description textbox is linked to this property.
        /// </summary>
        public string Memo
        {
            get
            {
                return _memo;
            }
            set
            {
                _memo = value;                
            }
        }

        public bool ToBeSaved
        {
            get { return _toBeSaved; }
            set { _toBeSaved = value; }
        }

        /// <summary>
        /// Looked up through ServiceId, so when several items share a service, the parent of the
        /// first match is returned.
        /// </summary>
        public WorkspaceNode ParentNode
        {
            get
            {
                WorkspaceNode parent;
                Landscape.Instance.GetWorkspaceItemByServiceId(ServiceId, out parent);
                return parent;
            }
        }

        internal string SapLogonTreeLink { get; set; }
        internal SapLogonTreeTypeID SapLogonTreeType { get; set; }
        
        #region ICloneable Member

        /// <summary>
        /// deep copy of the workspace item object.
        /// </summary>
        /// <returns>the copied object</returns>
        object ICloneable.Clone()
        {
            return Clone();
        }
        /// <summary>
        /// A shallow copy gets a new GUID and its own cloned service that is writable and marked
        /// for saving. Returns null, and adds nothing, when the service is missing.
        /// </summary>
        internal WorkspaceItem Clone()
        {
            WorkspaceItem result = (WorkspaceItem)this.MemberwiseClone();
            result.GUID = System.Guid.NewGuid().ToString();
            LandscapeService ls = CorrespondingService()?.Clone();
            if (ls == null)
            {
                return null; // this result will be ignored in method CfgUtil.DuplicateWorkspaceItem.
            }
            result.ServiceId = ls.GUID;
            result.IsReadOnly = false;
            ls.IsReadOnly = false;
            ls.ToBeSaved = true;

            // The cloned service must be registered in Landscape.Instance, or CorrespondingService
            // on the clone finds nothing.
            Landscape.Instance.AddService(ls);

            return result;
        }

        #endregion

        public override string ToString()
        {
            return $"Name: {Name}, Service: {CorrespondingService()}, Parent Node: {ParentNode}";
        }
    }
}
