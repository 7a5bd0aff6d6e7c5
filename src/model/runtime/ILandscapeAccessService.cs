namespace com.sap.nw.nwbc.model.runtime
{
    /// <summary>
    /// Access to the connection landscape for the runtime model.
    /// </summary>
    public interface ILandscapeAccessService
    {
        /// <summary>True after the landscape was reset.</summary>
        bool ResetWasDone { get; set; }

        /// <summary>True when the connection with this id comes from the administrator's landscape.</summary>
        bool IsCreatedByAdmin(string uuid);
    }
}
