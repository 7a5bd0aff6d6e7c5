namespace com.sap.nw.nwbc.model.api
{
    /// <summary>
    /// System parameters that can be read from a <see cref="Connection"/>.
    /// </summary>
    public enum SystemInfoParamT
    {
        /// <summary>Base URL of the server.</summary>
        UrlOfServer
    }
}
