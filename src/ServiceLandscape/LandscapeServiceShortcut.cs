/*
 * Defines connection entries for the service landscape: SAP GUI connections, shortcuts built on
 * them, and search providers. LandscapeServiceSapGui holds SAP GUI connection settings, each
 * tagged with a property id, and exposes them to IConnectionRecordDescriptor consumers. Its
 * description and system id come from a message server in the global landscape whenever
 * MsgServerID finds one. LandscapeServiceShortcut inherits all those settings but supplies its own
 * type, service kind and descriptor answers. Search providers are a separate kind with a name,
 * mnemonic, URL and two non-persistent settings.
 */
using System;
using com.sap.nw.nwbc.util.trace;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class LandscapeServiceShortcut : LandscapeServiceSapGui, IConnectionRecordDescriptor
    {
        /// <summary>
        /// A call with no arguments binds to this constructor rather than to the one with an
        /// optional parameter. Before this body runs, the base constructor has already set the base
        /// Type to SAPGUI and created LogonChoise.
        /// </summary>
        public LandscapeServiceShortcut()
        {
            this.Type = NwbcConnectionTypeID.SAPGUI_SHORTCUT;
        }

        /// <summary>
        /// Implicitly chains to the parameterless base constructor, not the base one taking an
        /// ItemGuid, so ItemGuid is assigned here instead.
        /// </summary>
        public LandscapeServiceShortcut(string itemGuid = null)
        {
            this.Type = NwbcConnectionTypeID.SAPGUI_SHORTCUT;
            this.ItemGuid = itemGuid;
        }

        /// <summary>
        /// Hides the base Type with separate storage. Read through a LandscapeServiceSapGui
        /// reference, a shortcut still reports SAPGUI, while this property and the descriptor's
        /// ConnectionType report SAPGUI_SHORTCUT.
        /// </summary>
        [IsMandatory]
        [DefaultValue(NwbcConnectionTypeID.SAPGUI_SHORTCUT)]
        [ExpectedCharacterCount(50)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SC_CONN_TYPE)]
        public new NwbcConnectionTypeID Type { get; set; }

        #region IConnectionRecordDescriptor implementation

        /// <summary>
        /// Because this class lists the interface again, these explicit members replace the base
        /// ones whenever a shortcut is used as an IConnectionRecordDescriptor.
        /// </summary>
        string IConnectionRecordDescriptor.Name => Name;

        /// <summary>
        /// Unlike the base class, which answers AppServer for both, a shortcut reports an empty Url
        /// and a null Server.
        /// </summary>
        string IConnectionRecordDescriptor.Url => string.Empty;

        string IConnectionRecordDescriptor.Server => null;

        NwbcConnectionTypeID IConnectionRecordDescriptor.ConnectionType => Type;

        string IConnectionRecordDescriptor.Client => Client;

        string IConnectionRecordDescriptor.Language => Language;

        string IConnectionRecordDescriptor.User => User;

        string IConnectionRecordDescriptor.Description => Description;

        bool IConnectionRecordDescriptor.CreatedByAdmin => this.Final;

        bool IConnectionRecordDescriptor.IsReadOnly => this.IsReadOnly;

        string IConnectionRecordDescriptor.Id => GUID;

        string IConnectionRecordDescriptor.Comment => Comment;

        /// <summary>
        /// SystemID already prefers the message server name, so this yields the same value as the
        /// base SID.
        /// </summary>
        string IConnectionRecordDescriptor.SID => this.SystemID;

        #endregion IConnectionRecordDescriptor implementation

        public override LandscapeServiceType LandscapeServiceType
        {
            get
            {
                return LandscapeServiceType.SAPGUI_SHORTCUT;
            }
        }

        public new string SingleSystemStatusUrl => CfgUtil.GetSystemStatusUrl(this.SystemID);
    }

    /// <summary>
    /// Stores most settings as plain auto-properties; only Description, SystemID, SncChoice, Url
    /// and ShortcutTo add logic.
    /// </summary>
    public class LandscapeServiceSapGui : LandscapeService, IConnectionRecordDescriptor
    {
        private string _description;
        private string _url;
        private string _systemId;
        /// <summary>
        /// Mirrored into LogonChoise.IsSncActivated by the SncChoice setter.
        /// </summary>
        private int _sncChoice;

        public LandscapeServiceSapGui()
        {
            this.Type = NwbcConnectionTypeID.SAPGUI;
            this.LogonChoise = new model.api.LogonchoiseBits(false);
        }

        /// <summary>
        /// Used when an ItemGuid is supplied; apart from that it does the same setup as the
        /// parameterless constructor.
        /// </summary>
        public LandscapeServiceSapGui(string itemGuid = null)
        {
            this.Type = NwbcConnectionTypeID.SAPGUI;
            this.ItemGuid = itemGuid;
            this.LogonChoise = new model.api.LogonchoiseBits(false);
        }

        [IsMandatory]
        [IsServiceName]
        [ExpectedCharacterCount(50)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_CONN_NAME)]
        public override String Name { get; set; }

        /// <summary>
        /// While MsgServerID points to a message server known to the global landscape, that
        /// server's description is returned and the stored value stays hidden. The setter always
        /// stores, so the stored text reappears once the id is cleared or no longer resolves.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_DESCRIPTION)]
        public override String Description
        {
            get
            {
                if (this.MsgServerID != null)
                {
                    var ms = LandscapeGlobal.Instance.GetMessageServerByUuid(this.MsgServerID);
                    if (ms != null)
                    {
                        return ms.Description;
                    }
                }
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        [IsMandatory]
        [DefaultValue(NwbcConnectionTypeID.SAPGUI)]
        [ExpectedCharacterCount(50)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_CONN_TYPE)]
        public NwbcConnectionTypeID Type { get; set; }

        [ExpectedCharacterCount(3)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_CONN_CLIENT)]
        public String Client { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_USER)]
        public String User { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_APP_SERVER)]
        public String AppServer { get; set; }

        [IsMandatory]
        [DefaultValue("")]
        [ExpectedCharacterCount(50)]
        [MaxLength(1024)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_CONN_URL)]
        public String Url
        {
            get => null;
            set
            {
                _url = value;
                // URL is not provided to the applications but only the concrete parameters
            }
        }


        public override string ToString()
        {
            return String.Format("Name: {0}, Description: {1}, App Server: {2}", Name, Description, AppServer);
        }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_LANGUAGE)]
        public String Language { get; set; }

        /// <summary>
        /// Follows the same rule as Description but uses the message server's Name. When
        /// MsgServerID names a known server, that name is returned instead of the stored id.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SYSTEM_ID)]
        public String SystemID
        {
            get
            {
                if (this.MsgServerID != null)
                {
                    var ms = LandscapeGlobal.Instance.GetMessageServerByUuid(this.MsgServerID);
                    if (ms != null)
                    {
                        return ms.Name;
                    }
                }
                return _systemId;
            }
            set
            {
                _systemId = value;
            }
        }

        /// <summary>
        /// Built from the resolved SystemID, so it follows the message server name when one
        /// applies.
        /// </summary>
        public string SingleSystemStatusUrl => CfgUtil.GetSystemStatusUrl(this.SystemID);

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_MSG_SERVER)]
        public String MsgServer { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_MS_ID)]
        public String MsgServerID { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SNC_NAME)]
        public String SncName { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_DC_CPG)]
        public String DcPg { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SAP_CPG)]
        public String SapCpg { get; set; }

        /// <summary>
        /// Setting 0 or a negative value turns IsSncActivated off, and any positive value turns it
        /// on; for example, 9 gives true. LogonChoise must not be null when this is set, and
        /// assigning a new LogonChoise later does not carry the flag over.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SNC_CHOISE)]
        public int SncChoice
        {
            get => _sncChoice;
            set
            {
                _sncChoice = value;
                LogonChoise.IsSncActivated = value > 0;
            }
        }

        public model.api.LogonchoiseBits LogonChoise { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_COMMENT)]
        public override String Comment { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SHORTCUTSTRING)]
        public String ShortcutString { get; set; }

        /// <summary>
        /// Derived from LinkTo and looked up in the local landscape only. A null or empty LinkTo
        /// gives null, and assignments are ignored.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SHORTCUTTO)]
        public LandscapeService ShortcutTo
        {
            get
            {
                if (string.IsNullOrEmpty(LinkTo)) return null;
                return LandscapeLocal.Instance.GetServiceById(LinkTo);
            }
            private set
            {
            }
        }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_SHORTCUTBY)]
        public LandscapeService ShortcutBy { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_ENCODING_ID)]
        public String EncodingID { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_UTF8OFF)]
        public bool Utf8Off { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_ORIGIN)]
        public String Origin { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_CODEPAGEINDEX)]
        public String CodepageIndex { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_DATABASE)]
        public String Database { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_COMMAND_TYPE)]
        public String CommandType { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_TRACE_LEVEL)]
        public String TraceLevel { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_WINDOW_SIZE)]
        public bool WindowSize { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_WORK_DIRECTORY)]
        public String WorkDirectory { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_COMMAND)]
        public String Command { get; set; }

        [PropertyID(CfgEnums.NWBC_PROPERTY_SG_OK_COMMAND)]
        public String OkCommand { get; set; }

        /// <summary>
        /// Id of the shortcut target, read by ShortcutTo.
        /// </summary>
        internal string LinkTo { get; set; }

        public bool SncNoSso { get; set; }

        public string RouterID { get; set; }

        /// <summary>
        /// Overridden by LandscapeServiceShortcut, which is how the two kinds are told apart.
        /// </summary>
        public virtual LandscapeServiceType LandscapeServiceType
        {
            get
            {
                return LandscapeServiceType.SAPGUI;
            }
        }

        #region IConnectionRecordDescriptor implementation

        string IConnectionRecordDescriptor.Name => Name;

        /// <summary>
        /// Url and Server both answer AppServer, since the Url property itself always returns null.
        /// </summary>
        string IConnectionRecordDescriptor.Url => AppServer;

        string IConnectionRecordDescriptor.Server => AppServer;

        NwbcConnectionTypeID IConnectionRecordDescriptor.ConnectionType => Type;

        string IConnectionRecordDescriptor.Client => Client;

        string IConnectionRecordDescriptor.Language => Language;

        string IConnectionRecordDescriptor.User => User;

        string IConnectionRecordDescriptor.Description => Description;

        /// <summary>
        /// Entries marked Final are reported as created by the admin.
        /// </summary>
        bool IConnectionRecordDescriptor.CreatedByAdmin => this.Final;

        bool IConnectionRecordDescriptor.IsReadOnly => this.IsReadOnly;

        string IConnectionRecordDescriptor.Id => GUID;

        string IConnectionRecordDescriptor.Comment => Comment;

        /// <summary>
        /// Checks the message server first and otherwise falls back to SystemID, whose getter
        /// repeats the same check before returning the stored id, so both paths give the same
        /// result.
        /// </summary>
        string IConnectionRecordDescriptor.SID
        {
            get
            {
                if (this.MsgServerID != null)
                {
                    var ms = LandscapeGlobal.Instance.GetMessageServerByUuid(this.MsgServerID);
                    if (ms != null)
                    {
                        return ms.Name;
                    }
                }
                return this.SystemID;
            }
        }

        #endregion IConnectionRecordDescriptor implementation
    }

    /// <summary>
    /// Independent of the SAP GUI classes.
    /// </summary>
    public class LandscapeServiceSearchProvider : LandscapeService
    {
        [IsMandatory]
        [IsServiceName]
        [ExpectedCharacterCount(40)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_SP_NAME)]
        public override string Name { get; set; }

        [ExpectedCharacterCount(40)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_SP_MNEMONIC)]
        public string Mnemonic { get; set; }

        [IsMandatory]
        [ExpectedCharacterCount(40)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_SP_URL)]
        public string Url { get; set; }

        [IsNonVisible]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SEARCH_CANVASAPPTYPE)]
        public SearchCanvasAppType Type { get; set; }

        /// <summary>
        /// Nullable, so it can be left unset. Its declared default is true, and neither it nor
        /// SortPriority is persisted.
        /// </summary>
        [DefaultValue(true)]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_SP_ISENABLED)]
        public bool? IsEnabled { get; set; }

        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_SP_SORTPRIORITY)]
        public int SortPriority { get; set; }

        public bool IsInvisible => false;

        public override string ToString()
        {
            // Description here comes from the base class, since this class does not redefine it.
            return String.Format("Name: {0}, Description: {1}, Url: {2}", Name, Description, Url);
        }
    }
}
