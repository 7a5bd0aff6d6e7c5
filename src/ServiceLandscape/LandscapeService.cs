/*
 * Holds one configured landscape service on top of ConfigurationObject, giving it a GUID when
 * constructed and exposing its properties by id. A service reads as read-only when either Final or
 * its own flag is set. Clone yields an editable copy with a fresh GUID. CreateWorkspaceItem links
 * the service into a workspace tree by putting its GUID into a new WorkspaceItem's ServiceId,
 * optionally with a given item GUID.
 */
using com.sap.nw.nwbc.model;
using com.sap.nw.nwbc.model.api.runtime;
using System;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class LandscapeService : ConfigurationObject, ILandscapeItem, ICloneable
    {

        private bool _isReadOnly; //false by default
        public LandscapeService()
        {
            // Only a GUID still null after base construction is replaced with a new one.
            if (GUID == null)
            {
                GUID = Guid.NewGuid().ToString();
            }

        }
        public LandscapeService(string itemGuid)
        {
            if (GUID == null)
            {
                GUID = Guid.NewGuid().ToString();
            }
            // ItemGuid is separate from GUID: AddChildItem passes it on as the GUID of the
            // WorkspaceItem that links this service into a node.
            ItemGuid = itemGuid;
        }

        public Array GetProperties()
        {
            return GetPropertyValues().ToArray();
        }

        public CfgProperty GetPropertyById(CfgEnums propertyID)
        {
            return GetObjectMemberValueAsProperty(propertyID);
        }

        public string ItemGuid { get; protected set; }

        /**
         * 
         * Interface for ILandscapeItem
         * 
         */
        #region Interface for ILandscapeItem

        /**
         * return the name
         */
        public virtual string Name { get; set; }

        /**
         * return the description text
         */
        public virtual string Description { get; set; }

        /**
         * return the comment
         */
        public virtual string Comment { get; set; }

        #endregion

        public virtual bool IsReadOnly
        {
            get
            {
                // Final takes precedence, so a final service reads as read-only even when
                // _isReadOnly is false.
                if(Final)
                {
                    return Final;
                }
                return _isReadOnly;
            }
            set
            {
                _isReadOnly = value;
            }
        }
        /// <summary>
        /// Marks the service as temporary which means that this service is always removed when the landscape is loaded.
        /// IsTemporary is never persisted.
        /// </summary>
        public bool IsTemporary { get; set; } = false;

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        public LandscapeService Clone()
        {

            // MemberwiseClone copies fields shallowly, so reference-typed members are shared with
            // the original.
            LandscapeService clone = (LandscapeService)this.MemberwiseClone();
            // Clearing Final as well as the flag is needed, since IsReadOnly would otherwise still
            // report true for a copy of a final service.
            clone.GUID = Guid.NewGuid().ToString();
            clone.Final = false;
            clone.IsReadOnly = false;
            return clone;
        }

        public WorkspaceItem CreateWorkspaceItem()
        {
            // The item's second constructor argument follows this service's ToBeSaved, and
            // ServiceId ties the item back to this service.
            return new WorkspaceItem(true, ToBeSaved)
            {
                ServiceId = this.GUID
            };
        }
        /// <summary>
        /// Used when an item GUID is already known: the item takes that GUID and is constructed
        /// with false and true.
        /// </summary>
        public WorkspaceItem CreateWorkspaceItem(string guid)
        {
            return new WorkspaceItem(false, true)
            {
                ServiceId = this.GUID,
                GUID = guid
            };
        }


    }
}
