/*
 * Models a tree of workspace nodes, each holding child nodes and WorkspaceItems that refer to
 * landscape services through ServiceId. The internal collections hold every entry, while the
 * public Items and Nodes views leave out hidden ones and return fresh lists. Lookups walk the tree
 * depth-first by service id, item GUID, name or node GUID. Adding a service registers it with a
 * landscape accessor before the linking item is appended. Moving or removing entries also deletes
 * them from the landscape XML through CfgUtil or LandscapeLocal. Clone copies a whole subtree with
 * new node GUIDs.
 */
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.model.landscape.tree;
using com.sap.nw.nwbc.util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{

    /// <summary>
    /// represents a "folder" or group of services and/or child nodes
    /// </summary>
    /// 
    /// 
    public class WorkspaceNode : ILandscapeItem, ICloneable
    {
        private bool _expanded;
        private bool _isInvalid; //would happen if favorite scripts become invalid (with a later version)


        private bool _toBeSaved;

        private string _language;
        private string _timestamp;
        internal bool _hidden;

        /// <summary>
        /// Holds all child nodes, hidden ones included; Nodes exposes only the visible ones.
        /// </summary>
        private ObservableCollection<WorkspaceNode> _nodesInternal;

        /// <summary>
        /// Holds all items, hidden ones included; Items filters on Hidden, and ItemsToBeSaved
        /// filters on ToBeSaved.
        /// </summary>
        private ObservableCollection<WorkspaceItem> _items; //Connections have only Items, no "ChildNodes"

        /*
         * Constructor
         */
        internal WorkspaceNode(bool createGuid)
        {
            // When false, GUID stays null until a caller assigns one.
            if (createGuid)
            {
                GUID = Guid.NewGuid().ToString();
            }
            _items = new ObservableCollection<WorkspaceItem>();
            _nodesInternal = new ObservableCollection<WorkspaceNode>();
            // New nodes start out marked for saving.
            ToBeSaved = true;
        }

        public bool Expanded { get => _expanded; set => _expanded = value; }
        public bool IsInvalid { get => _isInvalid; set => _isInvalid = value; }
        public bool ToBeSaved { get => _toBeSaved; set => _toBeSaved = value; }
        public string Language { get => _language; set => _language = value; }
        public string Timestamp { get => _timestamp; set => _timestamp = value; }
        public string Master { get; set; }

        /// <summary>
        /// A Workspace, but not a plain node, is hidden when the show-connections-as-read-only
        /// setting is true, Haschildren is false and it has no visible items and no child nodes.
        /// Otherwise the stored _hidden decides. For example, with the setting true, a workspace
        /// whose only item is hidden counts as empty and is hidden even when _hidden is false.
        /// </summary>
        public bool Hidden
        {
            get
            {
                var mynwbc = NwbcConfiguration.Instance;
                var result = mynwbc.GetSinglePropertyValue(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTIONS_AS_READ_ONLY, false);
                if (result != null && (bool)result && !Haschildren && !Items.Any() && !NodesInternal.Any() && this as Workspace != null)
                {
                    return true;
                }
                return _hidden;
            }
            set => _hidden = value;
        }

        internal ObservableCollection<WorkspaceNode> NodesInternal { get => _nodesInternal; set => _nodesInternal = value; }

        /// <summary>
        /// Returns a snapshot list, so later changes to NodesInternal are not reflected in a list
        /// already obtained.
        /// </summary>
        public IEnumerable<WorkspaceNode> Nodes => _nodesInternal.Where(workspaceNode => !workspaceNode.Hidden).ToList();


        /// <summary>
        /// Always appends a new node, even when a child with that name exists;
        /// GetOrCreateChildNodeByName reuses one instead.
        /// </summary>
        public WorkspaceNode AddChildNode(string Name)
        {
            WorkspaceNode node = new WorkspaceNode(true) { Name = Name };
            NodesInternal.Add(node);
            return node;
        }


        internal ObservableCollection<WorkspaceItem> ItemsInternal => _items;
        
        public IEnumerable<WorkspaceItem> Items => _items.Where(workspaceItem => !workspaceItem.Hidden).ToList();
        /// <summary>
        /// Filters only by ToBeSaved, so hidden items are included.
        /// </summary>
        public List<WorkspaceItem> ItemsToBeSaved => _items.Where(workspaceItem => workspaceItem.ToBeSaved).ToList();

        public string GUID { get; set; }

        public string Comment { get; set; }

        private bool _isReadOnly;
        
        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => _isReadOnly = value;
        }

        /// <summary>
        /// Marks the service as temporary which means that this service is always removed when the landscape is loaded.
        /// IsTemporary is never persisted.
        /// </summary>
        public bool IsTemporary { get; set; } = false;
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Searches depth-first by ServiceId. This node's items come first, then for each child its
        /// direct items followed by its subtree, and the first match wins. parentNode receives the
        /// node that directly holds the match, or null when nothing matches.
        /// </summary>
        public WorkspaceItem GetItemByServiceId(string serviceGuid, out WorkspaceNode parentNode)
        {
            // Iterates the unfiltered collection, so hidden items are matched too.
            foreach (WorkspaceItem workspaceItem in _items)
            {
                if (workspaceItem != null && workspaceItem.ServiceId != null && workspaceItem.ServiceId.Equals(serviceGuid))
                {
                    parentNode = this;
                    return workspaceItem;
                }
            }

            foreach (WorkspaceNode workspaceNode in NodesInternal)
            {
                foreach (WorkspaceItem workspaceItem in workspaceNode._items)
                {
                    if (workspaceItem != null && workspaceItem.ServiceId != null && workspaceItem.ServiceId.Equals(serviceGuid))
                    {
                        parentNode = workspaceNode;
                        return workspaceItem;
                    }
                }
                // Each recursive call overwrites parentNode, which is why the final assignment
                // resets it to null when nothing matches.
                WorkspaceItem item = workspaceNode.GetItemByServiceId(serviceGuid, out parentNode);
                if (item != null)
                {
                    return item;
                }
            }
            parentNode = null;
            return null;
        }

        /// <summary>
        /// This does NOT return WorkspaceItems of child nodes.
        /// </summary>
        /// <param name="itemGuid"></param>
        /// <param name="parentNode"></param>
        /// <returns></returns>
        public WorkspaceItem GetItemById(string itemGuid, out WorkspaceNode parentNode)
        {
            // This node's own items are scanned unfiltered, and the first GUID match wins.
            foreach (WorkspaceItem workspaceItem in _items)
            {
                if (workspaceItem != null && workspaceItem.GUID != null && workspaceItem.GUID.Equals(itemGuid))
                {
                    parentNode = this;
                    return workspaceItem;
                }
            }

            foreach (WorkspaceNode workspaceNode in NodesInternal)
            {
                // A child's direct items are scanned through the filtered Items here. A hidden
                // item in a child is still found by the recursive call below, because that call
                // scans the child's unfiltered _items, so matches from nested nodes are returned
                // as well.
                foreach (WorkspaceItem workspaceItem in workspaceNode.Items)
                {
                    if (workspaceItem != null && workspaceItem.GUID != null && workspaceItem.GUID.Equals(itemGuid))
                    {
                        parentNode = workspaceNode;
                        return workspaceItem;
                    }
                }
                WorkspaceItem item = workspaceNode.GetItemById(itemGuid, out parentNode);
                if (item != null)
                {
                    return item;
                }
            }
            parentNode = null;
            return null;
        }

        /// <summary>
        /// The search by name is case-insensitive and covers the whole subtree, so a deeper node
        /// with the same name is returned instead of a new direct child being created.
        /// </summary>
        public WorkspaceNode GetOrCreateChildNodeByName(string Name)
        {
            WorkspaceNode childNode = GetChildNodeByName(Name);
            if (childNode == null)
            {
                childNode = new WorkspaceNode(true) { Name = Name };
                NodesInternal.Add(childNode);
            }

            return childNode;
        }

        public WorkspaceNode GetChildNodeByName(string Name)
        {
            foreach (WorkspaceNode node in NodesInternal)
            {
                // Compares lower-invariant forms, so "Sales" matches "SALES". Both the argument
                // and every visited node's Name must be non-null.
                if (node.Name.ToLowerInvariant().Equals(Name.ToLowerInvariant()))
                {
                    return node;
                }

                // Descends before checking later siblings, so a match deep inside an earlier child
                // wins over a later direct child with that name.
                if (node.NodesInternal != null && node.NodesInternal.Count > 0 && node.GetChildNodeByName(Name) != null)
                {
                    return node.GetChildNodeByName(Name);
                }
            }

            return null;

        }


        public WorkspaceNode GetChildNodeByID(string uuid)
        {
            foreach (WorkspaceNode node in NodesInternal)
            {
                // Compares GUIDs exactly and case-sensitively. A child is searched deeper when
                // Haschildren is set or CfgUtil.IsAny reports entries in its NodesInternal.
                if (node.GUID.Equals(uuid))
                {
                    return node;
                }
                //if needed find nodes deeper in the tree hierarchy
                if (node.Haschildren || CfgUtil.IsAny(node.NodesInternal))
                {
                    {
                        WorkspaceNode foundNode = node.GetChildNodeByID(uuid);
                        if (foundNode != null)
                        {
                            return foundNode;
                        }
                    }
                }
            }
            return null;
        }

        /*
         * convenience method sets the service uuid for a workspace item
         * adds a WorkspaceItem entry to this node
         * 
         */
        public async Task AddChildItem(LandscapeService landscapeService, bool addEvent = true)
        {
            // Registers the service with the local landscape when no accessor is given.
            LandscapeLocal localLandscape = LandscapeLocal.Instance;
            await AddChildItem(landscapeService, localLandscape, addEvent);
        }

        public async Task AddChildItem(LandscapeService landscapeService, LandscapeAccessor landscape, bool addEvent = true)
        {
            // A null service adds nothing and raises no event.
            if (landscapeService == null)
            {
                return;
            }

            string createdGuid = null;
            // Only SAP GUI and shortcut services get an explicit item GUID: ItemGuid when set,
            // otherwise the uuid found for this service under this node in the stored landscape
            // XML.
            if (landscapeService is LandscapeServiceSapGui || landscapeService is LandscapeServiceShortcut)
            {
                createdGuid = landscapeService.ItemGuid ?? await GetCreatedItemGuid(landscapeService);
            }
            // The service is registered with the landscape before the item referring to it is
            // appended.
            landscape.AddService(landscapeService);

            // An empty or null lookup result falls back to the overload without a GUID, which
            // takes the service's ToBeSaved.
            ItemsInternal.Add(!string.IsNullOrEmpty(createdGuid) ? landscapeService.CreateWorkspaceItem(createdGuid) : landscapeService.CreateWorkspaceItem());
            if (addEvent)
            {
                NwbcConfiguration.Instance.AddServiceAddedEvent(landscapeService);
            }
        }

        /// <summary>
        /// Searches the landscape XML for the uuid of the Item that links this service into this
        /// node; at the top level it loads the document and starts from every Workspace element. An
        /// element whose uuid equals this node's GUID is scanned for Item children whose serviceid
        /// matches the service GUID. Any other element is searched recursively through its Node
        /// children, and the first non-empty result from such a subtree is returned at once.
        /// </summary>
        private async Task<string> GetCreatedItemGuid(LandscapeService landscapeService, IEnumerable<XElement> workspaces = null)
        {
            if (workspaces == null)
            {
                await LandscapeLocal.Instance.LoadLandscapeAsXDocument();
                XDocument landscape = LandscapeLocal.Instance.LandscapeAsXDocument;
                workspaces = landscape.XPathSelectElements("/Landscape/Workspaces/Workspace");
            }
            string searchedGuid = null;
            foreach (XElement xElement in workspaces)
            {
                string uuid = GetValueOfXElement(xElement, "uuid");
                if (uuid != null && uuid.Equals(GUID))
                {
                    IEnumerable<XElement> xElements = xElement.Elements("Item");
                    foreach (XElement element in xElements)
                    {
                        string serviceId = GetValueOfXElement(element, "serviceid");
                        if (serviceId != null && serviceId.Equals(landscapeService.GUID))
                        {
                            // The loop does not stop at a match, so when several Items share the
                            // serviceid, the uuid of the last one is kept.
                            searchedGuid = GetValueOfXElement(element, "uuid");
                        }
                    }
                }
                else
                {
                    IEnumerable<XElement> nodes = xElement.Elements("Node");
                    string uid = await GetCreatedItemGuid(landscapeService, nodes);
                    if (!string.IsNullOrEmpty(uid))
                    {
                        return uid;
                    }

                }
            }
            // Null when no matching node element or Item was found.
            return searchedGuid;


        }

        private static string GetValueOfXElement(XElement xElement, string attributeName)
        {
            // A missing attribute yields null, which the callers check before comparing.
            string value = xElement.Attribute(attributeName) == null ? null : xElement.Attribute(attributeName).Value;
            return value;
        }

        public WorkspaceItem GetChildItemByName(string Name)
        {
            // Matches the exact, case-sensitive name among visible direct items only, returning
            // null when there is none.
            return Items.FirstOrDefault(item => item.Name != null && item.Name.Equals(Name));
        }


        //should only work with child nodes on the same level (WorkspaceItem only exist on the same level directly, child nodes have to be present in NodesInternal one level up as well)
        public void MoveItem(WorkspaceItem itemToBeMoved, WorkspaceNode newParentNode)
        {
            // Only items held directly by this node are moved; any other item leaves both nodes
            // unchanged. The item's XML entry is deleted, and then the same item object is
            // appended to the target's collection.
            if (_items.Contains(itemToBeMoved))
            {
                ItemsInternal.Remove(itemToBeMoved);
                //for now we delete the item with its service - when we have add/remove/update operations in the backend this won't be necessary though
                CfgUtil.DeleteWorkspaceItemFromXDocument(itemToBeMoved);
            }
            else
            {
                return;
            }

            newParentNode.ItemsInternal.Add(itemToBeMoved);
        }

        //should only work with child nodes on the same level
        public void MoveNode(WorkspaceNode nodeToBeMoved, WorkspaceNode newParentNode)
        {
            // A node not held directly here is ignored. Otherwise its XML entry is deleted and the
            // same node object is appended to the target.
            if (NodesInternal.Contains(nodeToBeMoved))
            {
                NodesInternal.Remove(nodeToBeMoved);
                //for now we delete all items of the node within the landscape (the item itself is kept in the landscape) - when we have add/remove/update operations in the backend this won't be necessary though
                CfgUtil.DeleteWorkspaceNodeFromXDocument(nodeToBeMoved);

            }
            else
            {
                return;
            }

            newParentNode.NodesInternal.Add(nodeToBeMoved);
        }

        /// <summary>
        /// Copies a WorkspaceItem to another node and creates a new landscape service with a new GUID in the landscape
        /// </summary>
        /// <param name="itemToCopy">The to be copied WorkspaceItem</param>
        /// <param name="newParentNode">The new parent node in which we want to copy the landscape service</param>
        /// <returns>copied WorkspaceItem</returns>
        public WorkspaceItem CopyItem(WorkspaceItem itemToCopy, WorkspaceNode newParentNode, bool addEvent = true)
        {
            // A null item returns null and leaves the target untouched.
            if (itemToCopy == null)
            {
                return null;
            }
            // The added-service event is raised for the service that the cloned item resolves to
            // through CorrespondingService.
            WorkspaceItem clonedItem = itemToCopy.Clone();
            newParentNode.ItemsInternal.Add(clonedItem);
            if (addEvent)
            {
                NwbcConfiguration.Instance.AddServiceAddedEvent(clonedItem.CorrespondingService());
            }
            return clonedItem;
        }

        public WorkspaceNode CopyNode(WorkspaceNode nodeToCopy, WorkspaceNode newParentNode)
        {
            if (nodeToCopy == null)
            {
                return null;
            }
            // Copies the whole subtree with new node GUIDs; unlike CopyItem, no added-service
            // event is raised.
            WorkspaceNode clonedNode = nodeToCopy.Clone();
            newParentNode.NodesInternal.Add(clonedNode);
            return clonedNode;
        }
        /// <summary>
        /// Set by callers, not derived from NodesInternal; Hidden and GetChildNodeByID read it.
        /// </summary>
        public bool Haschildren { get; set; }

        public void RemoveChildNode(WorkspaceNode workspaceNode)
        {
            // Only a direct child is removed. Its own items are deleted from the local landscape
            // by GUID, then its XML entry is deleted, and then it is removed from memory.
            if (NodesInternal.Contains(workspaceNode))
            {
                List<string> uuidItems = workspaceNode.ItemsInternal.Select(workspaceItem => workspaceItem.GUID).ToList();

                foreach (string uuidItem in uuidItems)
                {
                    LandscapeLocal.Instance.DeleteWorkspaceItem(uuidItem);
                }
                CfgUtil.DeleteWorkspaceNodeFromXDocument(workspaceNode);
                NodesInternal.Remove(workspaceNode);
            }
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        private WorkspaceNode Clone()
        {
            // MemberwiseClone would share the item and node collections with the original, so both
            // are replaced below.
            WorkspaceNode clone = (WorkspaceNode)this.MemberwiseClone();
            // Gives the copy a fresh GUID and makes it editable; other values such as ToBeSaved,
            // _hidden and Name carry over.
            clone.GUID = Guid.NewGuid().ToString();
            clone.IsReadOnly = false;

            clone._items = new ObservableCollection<WorkspaceItem>();
            // Only visible items are copied because Items filters out hidden ones, whereas every
            // child node is copied, hidden ones included.
            foreach (WorkspaceItem item in this.Items)
            {

                WorkspaceItem itemClone = item.Clone();
                clone.ItemsInternal.Add(itemClone);

            }
            clone._nodesInternal = new ObservableCollection<WorkspaceNode>();
            foreach (WorkspaceNode node in this.NodesInternal)
            {
                WorkspaceNode nodeClone = node.Clone();
                clone.NodesInternal.Add(nodeClone);
            }

            return clone;
        }
        public override string ToString()
        {
            // ItemsInternal is formatted with the collection's default ToString, which gives its
            // type name rather than its contents.
            return $"Name: {Name}, Items: {ItemsInternal}";
        }
        protected void SetAllItemsToReadOnly()
        {
            // Recurses through the whole subtree, but the node this is called on keeps its own
            // IsReadOnly.
            foreach (WorkspaceItem item in ItemsInternal)
            {
                item.IsReadOnly = true;
            }

            foreach (WorkspaceNode node in NodesInternal)
            {
                node.IsReadOnly = true;
                node.SetAllItemsToReadOnly();
            }
        }

        protected void SetAllItemsToNotToBeSaved()
        {
            // Recurses the same way, leaving the calling node's own ToBeSaved unchanged.
            foreach (WorkspaceItem item in ItemsInternal)
            {
                item.ToBeSaved = false;
            }

            foreach (WorkspaceNode node in NodesInternal)
            {
                node.ToBeSaved = false;
                node.SetAllItemsToNotToBeSaved();
            }
        }
    }
}
