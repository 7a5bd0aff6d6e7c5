/*
 * Top-level workspace node that holds a name and named string constants. Remove asks
 * LandscapeLocal to drop the workspace by its GUID. The public wrappers expose the base class's
 * recursive read-only and not-to-be-saved marking.
 */
using com.sap.nw.nwbc.model.landscape.tree;
using System;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class Workspace : WorkspaceNode
    {
        public const string Connections = "Connections";
        public const string Favorites = "Favorites";
        public const string Shortcuts = "Shortcuts";
        public const string Variable = "Variable";
        public const string SidePanels = "SidePanels";
        public const string SearchProviders = "SearchProviders";


        internal Workspace(bool createGuid) : base(createGuid)
        {
        }


        internal Workspace(string name) : base(true)
        {
            GUID = Guid.NewGuid().ToString();
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public bool Remove()
        {
            return LandscapeLocal.Instance.RemoveWorkspace(GUID);
        }

        public new void SetAllItemsToReadOnly()
        {
            base.SetAllItemsToReadOnly();
        }
        public new void SetAllItemsToNotToBeSaved()
        {
            // The base method only clears items and child nodes, so the workspace's own ToBeSaved
            // is cleared here first.
            this.ToBeSaved = false;
            base.SetAllItemsToNotToBeSaved();
        }
    }
}
