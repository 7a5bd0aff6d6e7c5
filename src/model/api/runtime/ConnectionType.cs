namespace com.sap.nw.nwbc.model.api.runtime
{
    /// <summary>
    /// Kind of back-end connection.
    /// </summary>
    public enum ConnectionType
    {
        PortalSuite,
        R3,
        SAPGUI,
        FIORI
    }
}
