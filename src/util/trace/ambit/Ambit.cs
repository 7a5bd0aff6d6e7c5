namespace com.sap.nw.nwbc.util.trace.ambit
{
    /// <summary>
    /// Base of all trace categories; the class name of a subclass is written as the ambit name.
    /// </summary>
    public abstract class Ambit
    {
    }
}
