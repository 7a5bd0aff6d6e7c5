namespace com.sap.nw.nwbc.util.trace.ambit
{
    /// <summary>
    /// Holds the predefined trace categories.
    /// </summary>
    public static class Ambits
    {
        /// <summary>
        /// Trace category of the configuration layer.
        /// </summary>
        public class Configuration : Ambit
        {
        }
    }
}
