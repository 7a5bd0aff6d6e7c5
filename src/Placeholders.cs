// Empty anchors: these namespaces are only named by using lines in src/, which need them to exist.

namespace com.sap.nw.nwbc.util.exception
{
    /// <summary>
    /// Static and member-free, so nothing can create or call it; internal keeps it out of the
    /// assembly's public types.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.config.ServiceLandscape.ServicesParser
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.landscape
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.language
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.model.api.desktop
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.service
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.model
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace com.sap.nw.nwbc.model.landscape.tree
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace NwbcModel
{
    /// <summary>
    /// Every namespace here declares the same class name, so a file that imports two of these
    /// namespaces and names NamespacePlaceholder unqualified gets an ambiguous reference.
    /// </summary>
    internal static class NamespacePlaceholder
    {
    }
}
