/*
 * Holds one service entry whose connection type is FIORI, with attributes on each property giving
 * its configuration ID, expected width, and mandatory or default status. SystemID and the
 * descriptor's SID prefer the name of the message server that LandscapeGlobal finds by MsgServerID
 * over the stored system ID. The explicit IConnectionRecordDescriptor members expose the same data
 * under the descriptor's names, some mapped to differently named properties.
 */
using com.sap.nw.nwbc.plugin_api;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class LandscapeServiceFiori : LandscapeService, IConnectionRecordDescriptor
	{
		private string _systemId;

		[IsMandatory]
		[IsServiceName]
		[ExpectedCharacterCount(50)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_NAME)]
		public override string Name { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_DESCRIPTION)]
		public override string Description { get; set; }

		[IsMandatory]
		[DefaultValue(NwbcConnectionTypeID.FIORI)]
		[ExpectedCharacterCount(50)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_FIORI_CONN_TYPE)]
		public NwbcConnectionTypeID Type { get; set; }

		[IsMandatory]
		[ExpectedCharacterCount(40)]
		[MaxLength(1024)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_FIORI_URL)]
		public string Url { get; set; }

		[ExpectedCharacterCount(3)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_CLIENT)]
		public string Client { get; set; }

		[ExpectedCharacterCount(3)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_LANGUAGE)]
		public string Language { get; set; }

		[ExpectedCharacterCount(50)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_COMMENT)]
		[IsLandscapeProperty]
		public override string Comment { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_SAPLOGON_DESCR)]
		[ExpectedCharacterCount(256)]
		[IsNonPersistent]
		public string SaplogonDescr { get; set; }

		[IsNonVisible]
		[ExpectedCharacterCount(20)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_USER)]
		public string User { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_USE_SECURE_LOGIN_CLIENT)]
		[DefaultValue(false)]
		public bool? UseSecureLoginClient { get; set; }

		public bool CreatedByAdmin { get; private set; }

		public string Id { get; private set; }

		public string SID { get; private set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_APP_SERVER)]
		[IsLandscapeProperty]
		public string AppServer { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_SYSTEM_ID)]
		[IsLandscapeProperty]
		public string SystemID
		{
			// When MsgServerID is set and found, the server's name wins and the stored value is
			// hidden but kept. For example, SystemID set to "ABC" with a server named "XYZ" reads
			// as "XYZ". A null or unknown MsgServerID returns the stored value.
			get
			{
				if (MsgServerID != null)
				{
					MessageServer messageServerByUuid = LandscapeGlobal.Instance.GetMessageServerByUuid(MsgServerID);
					if (messageServerByUuid != null)
					{
						return messageServerByUuid.Name;
					}
				}
				return _systemId;
			}
			set
			{
				_systemId = value;
			}
		}

		[IsLandscapeProperty]
		[PropertyID(CfgEnums.NWBC_PROPERTY_USES_WEBDISPATCHER)]
		public virtual bool UsesWebDispatcher { get; set; }

		/// <summary>
		/// Recomputed on every read, so it follows the message server lookup in SystemID.
		/// </summary>
		public string SingleSystemStatusUrl => CfgUtil.GetSystemStatusUrl(SystemID);

		[IsLandscapeProperty]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_MESSAGE_SERVER)]
		public string MsgServer { get; set; }

		[IsLandscapeProperty]
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_MS_ID)]
		public string MsgServerID { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_FIORI_SAP_GUI_TYPE)]
		[IsMandatory]
		[DefaultValue(FlpSapGuiTypeID.Fallback)]
		[ExpectedCharacterCount(50)]
		public FlpSapGuiTypeID SapGuiType { get; set; }

		string IConnectionRecordDescriptor.Name => Name;

		string IConnectionRecordDescriptor.Server => AppServer;

		string IConnectionRecordDescriptor.Url => Url;

		NwbcConnectionTypeID IConnectionRecordDescriptor.ConnectionType => Type;

		string IConnectionRecordDescriptor.Client => Client;

		string IConnectionRecordDescriptor.Language => Language;

		string IConnectionRecordDescriptor.User => User;

		string IConnectionRecordDescriptor.Description => Description;

		/// <summary>
		/// Through the descriptor, CreatedByAdmin returns Final and Id returns GUID, not the public
		/// CreatedByAdmin and Id properties.
		/// </summary>
		bool IConnectionRecordDescriptor.CreatedByAdmin => Final;

		bool IConnectionRecordDescriptor.IsReadOnly => IsReadOnly;

		string IConnectionRecordDescriptor.Id => GUID;

		string IConnectionRecordDescriptor.Comment => Comment;

		/// <summary>
		/// Repeats the lookup that SystemID already performs, so it always equals SystemID.
		/// </summary>
		string IConnectionRecordDescriptor.SID
		{
			get
			{
				if (MsgServerID != null)
				{
					MessageServer messageServerByUuid = LandscapeGlobal.Instance.GetMessageServerByUuid(MsgServerID);
					if (messageServerByUuid != null)
					{
						return messageServerByUuid.Name;
					}
				}
				return SystemID;
			}
		}

		public LandscapeServiceType LandscapeServiceType => LandscapeServiceType.FIORI;

		public override string ToString()
		{
			return $"Name: {Name}, Description: {Description}, Url: {Url}";
		}

		public LandscapeServiceFiori()
		{
			Type = NwbcConnectionTypeID.FIORI;
		}

		/// <summary>
		/// Both constructors set the type explicitly. This one first reloads the local landscape
		/// document when asked, then stores the possibly null item GUID.
		/// </summary>
		public LandscapeServiceFiori(bool invalidateLandscapeFile, string itemGuid = null)
		{
			Type = NwbcConnectionTypeID.FIORI;
			if (invalidateLandscapeFile)
			{
				LandscapeLocal.Instance.LoadLandscapeAsXDocument();
			}
			ItemGuid = itemGuid;
		}
	}
}
