/*
 * Describes one connection entry in the service landscape. Its properties carry attributes with
 * property IDs and metadata such as defaults, expected lengths and persistence or visibility
 * flags. The same data is exposed read-only through explicit IConnectionRecordDescriptor members.
 * SystemID and SID resolve the system name through the message server that
 * LandscapeGlobal.Instance finds for MsgServerID, and fall back to the stored value when there is
 * no ID or no match.
 */
using com.sap.nw.nwbc.plugin_api;
using NwbcModel;
using System;
using System.Security;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class LandscapeServiceNwbc : LandscapeService, IConnectionRecordDescriptor
	{
		/// <summary>
		/// Backing value for SystemID; it is returned only when no message server is found for
		/// MsgServerID.
		/// </summary>
		private string _systemId;

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_NAME)]
		[ExpectedCharacterCount(50)]
		[IsMandatory]
		[IsServiceName]
		override public string Name { get; set; }

		public override string ToString()
		{
			// string.Format writes null properties as empty text, so an entry with no Url gives
			// "Url: " at the end.
			return string.Format("Name: {0}, Description: {1}, Url: {2}", this.Name, this.Description, this.Url);
		}

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_DESCRIPTION)]
		override public string Description { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_URL)]
		[ExpectedCharacterCount(50)]
		[DefaultValue("")]
		[IsMandatory]
		[MaxLength(1024)]
		public string Url { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_TYPE)]
		[DefaultValue(NwbcConnectionTypeID.R3)]
		[ExpectedCharacterCount(50)]
		[IsMandatory]
		public NwbcConnectionTypeID Type { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_CLIENT)]
		[ExpectedCharacterCount(3)]
		public string Client { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_LANGUAGE)]
		[ExpectedCharacterCount(3)]
		public string Language { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_SAPLOGON_DESCR)]
		[ExpectedCharacterCount(256)]
		[IsNonPersistent]
		public string SaplogonDescr { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_APP_SERVER)]
		[IsLandscapeProperty]
		public string AppServer { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_COMMENT)]
		[ExpectedCharacterCount(50)]
		[IsLandscapeProperty]
		public override string Comment { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_USER)]
		[ExpectedCharacterCount(20)]
		[IsNonPersistent]
		[IsNonVisible]
		public string User { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_PROXY_USER)]
		[ExpectedCharacterCount(20)]
		[IsNonVisible]
		public string ProxyUser { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_PROXY_PASSWORD)]
		[ExpectedCharacterCount(20)]
		[IsNonVisible]
		public SecureString ProxyPassword { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_USE_SECURE_LOGIN_CLIENT)]
		[DefaultValue(false)]
		public Boolean? UseSecureLoginClient { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_PORTAL_FILTER_ID)]
		[ExpectedCharacterCount(30)]
		public string PortalFilterId { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_PORTAL_USE_DISPLAY_RULES)]
		[DefaultValue(true)]
		public Boolean UseDisplayRules { get; set; }

		/**
		 * id of the SystemID in the Landscape Configuration
		 */ 
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_CONN_SYSTEM_ID)]
		[IsLandscapeProperty]
		public string SystemID
		{
			get
			{
				// The message server name takes precedence over the stored value. If SystemID was
				// set to "X" and MsgServerID finds a server named "Y", the getter returns "Y". If
				// the lookup returns null, "X" is returned.
				if(MsgServerID != null)
				{
					MessageServer messageServer = LandscapeGlobal.Instance.GetMessageServerByUuid(MsgServerID);
					if(messageServer != null)
					{
						return messageServer.Name;
					}
				}
				return _systemId;
			}
			// The setter only stores the fallback, so a value set here stays hidden while a
			// matching message server exists.
			set { _systemId = value; }
		}

		/**
		 * id of the Message Servers in the Landscape Configuration
		 */
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_MESSAGE_SERVER)]
		[IsLandscapeProperty]
		public string MsgServer { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_SSO_PARAMETER)]
		[IsLandscapeProperty]
		public string SsoParameter { get; set; }

		/**
		 * id of the Message Server UUID in the Landscape Configuration
		 */
		[PropertyID(CfgEnums.NWBC_PROPERTY_RT_MS_ID)]
		[IsLandscapeProperty]
		public string MsgServerID { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_USES_WEBDISPATCHER)]
		[IsLandscapeProperty]
		public virtual Boolean UsesWebDispatcher { get; set; }

		public String SingleSystemStatusUrl
		{
			// Built from SystemID, so the status URL follows the same message server resolution.
			get { return CfgUtil.GetSystemStatusUrl(SystemID); }
		}

		/// <summary>
		/// These explicit members map descriptor fields onto this entry's properties; Server reads
		/// AppServer rather than any message server value.
		/// </summary>
		string IConnectionRecordDescriptor.Name { get { return Name; } }
		string IConnectionRecordDescriptor.Server { get { return AppServer; } }
		string IConnectionRecordDescriptor.Url { get { return Url; } }
		NwbcConnectionTypeID IConnectionRecordDescriptor.ConnectionType { get { return Type; } }
		string IConnectionRecordDescriptor.Client { get { return Client; } }
		string IConnectionRecordDescriptor.Language { get { return Language; } }
		string IConnectionRecordDescriptor.User { get { return User; } }
		string IConnectionRecordDescriptor.Description { get { return Description; } }
		/// <summary>
		/// CreatedByAdmin is taken from the inherited Final flag.
		/// </summary>
		bool IConnectionRecordDescriptor.CreatedByAdmin { get { return Final; } }
		bool IConnectionRecordDescriptor.IsReadOnly { get { return IsReadOnly; } }
		string IConnectionRecordDescriptor.Id { get { return GUID; } }
		string IConnectionRecordDescriptor.Comment { get { return Comment; } }
		string IConnectionRecordDescriptor.SID
		{
			get
			{
				// Repeats the lookup done by SystemID and then falls back to SystemID itself, so
				// SID always returns the same value as SystemID.
				if(MsgServerID != null)
				{
					MessageServer messageServer = LandscapeGlobal.Instance.GetMessageServerByUuid(MsgServerID);
					if(messageServer != null)
					{
						return messageServer.Name;
					}
				}
				return SystemID;
			}
		}

		/// <summary>
		/// Fixed for every instance, so callers can tell this entry type apart from other landscape
		/// services.
		/// </summary>
		public LandscapeServiceType LandscapeServiceType => LandscapeServiceType.NWBC;

		public LandscapeServiceNwbc()
		{
		}
	}
}
