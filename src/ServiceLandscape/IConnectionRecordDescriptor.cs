/*
 * Read-only view of one connection record: name, server and URL, connection and landscape service
 * types, logon client, language and user, admin and read-only flags, identifiers and a status URL.
 */
using com.sap.nw.nwbc.config;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public interface IConnectionRecordDescriptor
    {
        string Name { get; }

        string Server { get; }

        string Url { get; }

        NwbcConnectionTypeID ConnectionType { get; } 

        LandscapeServiceType LandscapeServiceType { get; }

        string Client { get; }

        string Language { get; }

        string User { get; }

        string Description { get; }

        bool CreatedByAdmin { get; }

        bool IsReadOnly { get; }

        string Id { get; }

        string Comment { get; }

        string SID { get; }

        string SingleSystemStatusUrl { get; }
    }
}
