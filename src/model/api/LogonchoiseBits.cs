namespace com.sap.nw.nwbc.model.api
{
    /// <summary>
    /// Logon choices of a GUI connection.
    /// </summary>
    public class LogonchoiseBits
    {
        /// <summary>
        /// Creates the choices with secure network communication on or off.
        /// </summary>
        public LogonchoiseBits(bool isSncActivated)
        {
            IsSncActivated = isSncActivated;
        }

        /// <summary>True when secure network communication is used.</summary>
        public bool IsSncActivated { get; set; }
    }
}
