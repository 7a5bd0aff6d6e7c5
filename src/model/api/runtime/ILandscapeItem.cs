namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Common members of every item of the connection landscape (connections, nodes, servers).
    /// </summary>
    public interface ILandscapeItem
    {
        /// <summary>Unique id of the item.</summary>
        string GUID { get; set; }

        /// <summary>Display name.</summary>
        string Name { get; set; }

        /// <summary>Description text.</summary>
        string Description { get; set; }

        /// <summary>Free comment.</summary>
        string Comment { get; set; }

        /// <summary>True when the item must not be changed by the user.</summary>
        bool IsReadOnly { get; set; }

        /// <summary>True when the item is dropped on the next load.</summary>
        bool IsTemporary { get; set; }
    }
}
