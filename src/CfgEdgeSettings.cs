namespace com.sap.nw.nwbc.config
{
	using System.Collections.Generic;
	using com.sap.nw.nwbc.plugin_api;

	/// <summary>
	/// Class for all configuration properties that belong to
	/// NwbcEdge.
	/// </summary>
	public class CfgEdgeSettings : ConfigurationObject
	{
		/// <summary>
		/// To configure whether an GUIDconfiguration must be created
		/// at construction time
		/// </summary>
		/// <param name="createGuid">whether to create a GUID</param>
		public CfgEdgeSettings(bool createGuid) : base(createGuid) {}

		/// <summary>
		/// The download path name, the filename which should be saved locally
		/// </summary>
		[DefaultValue("")]
		[PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_DOWNLOADPATH)]
		[CanBeChangedByUser]
		[CanBeSynchronized]
		public string DownloadPath { get; set; }

		/// <summary>
		/// To configure whether the location of where the file should be saved
		/// should be asked every time a file should be saved
		/// </summary>
		[DefaultValue(false)]
		[PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ASK_FOR_FILELOCATION_BEFORE_DOWNLOAD)]
		[CanBeChangedByUser]
        [CanBeSynchronized]
		public bool? AskForFileLocationBeforeDownload { get; set; }

        /// <summary>
        /// To configure whether the Browsers "autosave password" feature
        /// should be activated
        /// </summary>
        [DefaultValue(false)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ENABLE_PASSWORD_AUTOSAVE)]
        [CanBeChangedByUser]
        [CanBeSynchronized]
        public bool? EnablePasswordAutosave { get; set; }

        /// <summary>
        /// To configure whether the Browsers "autofill" feature
        /// should be activated
        /// </summary>
        [DefaultValue(true)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ENABLE_AUTOFILL)]
        [CanBeChangedByUser]
        [CanBeSynchronized]
        public bool? EnableAutofill { get; set; }

        /// <summary>
        /// Folder of the Edge browser executable
        /// </summary>
        [DefaultValue(null)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_BROWSER_EXECUTABLE_FOLDER)]
        public string EdgeBrowserExecutableFolder { get; set; }

        /// <summary>
        /// List of sites that are allowed to show Windows notifications
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_NOTIFICATIONS_WHITELIST)]
        public string[] EnableNotificationsForSites { get; set; }

        /// <summary>
        /// Command line arguments to pass to the Edge browser executable, eg. to enable 
        /// Edge specific command line arguments
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_COMMAND_LINE_ARGS)]
        public string CommandLineArgs { get; set; }

        /// <summary>
        /// To configure whether files may be
        /// executed directly after download
        /// </summary>
        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ENABLE_FILE_EXECUTION_AFTER_DOWNLOAD)]
        public bool? EnableFileExecutionAfterDownload { get; set; }

        /// <summary>
        /// List of extensions for which
        /// it is allowed to directly start the file after downloaded
        /// </summary>
        [DefaultValue(new string[] { ".sap" })]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_FILE_EXECUTION_WHITELIST)]
        public string[] EnableFileExecutionForExtensions { get; set; }

        /// <summary>
        /// To configure whether we should ignore
        /// occuring certificate errors
        /// Note: This setting is not visibly supported since
        /// it should be used in rare cases only (e.g. because
        /// of  missing root certificate on client machine, but
        /// server certificate available) 
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_IGNORE_CERTIFICATE_ERRORS)]
        public bool? IgnoreCertificateErrors { get; set; }

        /// <summary>
        /// To configure whether we should show
        /// the mini menu which will be opened if a text
        /// selection occurs
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_SHOW_MINI_MENU_ON_TEXT_SELECTION)]
        public bool? ShowMiniMenuOnTextSelection { get; set; }

        /// <summary>
        /// To configure whether we should prevent
        /// dragging text by users
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_PREVENT_TEXT_DROP)]
        public bool? PreventTextDrop { get; set; }

        /// <summary>
        /// To configure whether we should use WinInet for logon
        /// via HTTP.POST. Usually Edgium supports redirect via
        /// HTTP.POST, but in some cases (e.g. with Edge / IE mode)
        /// this can be forced.
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_USE_WININET_FOR_LOGON)]
        public bool? UseWinInetForLogon { get; set; }

        /// <summary>
        /// To confirm whether we should ask users
        /// "save or open" or whether they directly download
        /// into the configured save location.
        /// </summary>
        [DefaultValue(false)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ASK_WHAT_TO_DO_BEFORE_DOWNLOAD)]
        [CanBeChangedByUser]
        [CanBeSynchronized]
        public bool? AskWhatToDoBeforeDownload { get; set; }

        /// <summary>
        /// To configure whether PDFs should not be displayed
        /// in the Kernel GUI directly but externally using the
        /// default Windows opener
        /// </summary>
        [DefaultValue(false)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ALWAYS_OPEN_PDFS_EXTERNALLY)]
        public bool? AlwaysOpenPdfsExternally { get; set; }

        /// <summary>
        /// To configure whether we should hide NWBC in the
        /// user agent during logon
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_HIDE_NWBC_IN_USERAGENT_FOR_LOGON)]
        public bool? HideNwbcInUseragentForLogon { get; set; }

        /// <summary>
        /// To configure whether cookies
        /// should be removed on exit
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_CLEAR_COOKIES_ON_EXIT)]
        public bool? ClearCookiesOnExit { get; set; }

        /// <summary>
        /// To configure whether we should disable
        /// Zoom-Controls on our browser instance to
        /// exactly match the display which is rendered
        /// within the Kernel GUI
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_DISABLE_ZOOM_CONTROL)]
        public bool? DisableZoomControl { get; set; }

        /// <summary>
        /// To configure whether we should 
        /// restore the fontsize if user accidently
        /// scales up/down
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_RESTORE_FONTSIZE)]
        public bool? RestoreFontsize { get; set; }

        /// <summary>
        /// To configure the level of tracking prevention
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_TRACKING_PREVENTION_LEVEL)]
        public string TrackingPreventionLevel { get; set; }

        /// <summary>
        /// To configure the Edge language
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_LANGUAGE)]
        public string Language { get; set; }

        /// <summary>
        /// To configure whether Edge Profiles should be used
        /// </summary>
        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ENABLE_PROFILES)]
        public bool? EnableProfiles { get; set; }

        /// <summary>
        /// To configure whether queued commands should be delayed by X milliseconds
        /// </summary>
        [DefaultValue(0)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_DELAY_QUEUED_COMMAND_PROCESSING)]
        public int? DelayQueuedCommandProcessing { get; set; }

        /// <summary>
        /// To configure whether browser extensions should be used
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ENABLE_BROWSER_EXTENSIONS)]
        public bool? EnableBrowserExtensions { get; set; }

        /// <summary>
        /// To configure whether browser extensions can be administered
        /// </summary>
        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ALLOW_BROWSER_EXTENSION_ADMINISTRATION)]
        public bool? AllowBrowserExtensionAdministration { get; set; }

        /// <summary>
        /// List of approved hashes of browser extensions
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_APPROVED_BROWSER_EXTENSION_HASHES)]
        public string[] ApprovedBrowserExtensionHashes { get; set; }

        /// <summary>
        /// To configure whether al link to URLs should show a url tooltip on bottom left corner of the browser
        /// </summary>
        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_ENABLE_STATUS_TOOLTIP)]
        public bool? EnableStatusTooltip { get; set; }

        /// <summary>
        /// Creates a shallow copy of this object
        /// </summary>
        /// <returns>the shallow copy</returns>
        public new CfgEdgeSettings ShallowCopy()
        {
            // MemberwiseClone copies field values only, so the array properties such as
            // EnableFileExecutionForExtensions, EnableNotificationsForSites and
            // ApprovedBrowserExtensionHashes end up as the same array instances in the copy and
            // the original. Changing an element through one object is seen by the other; assigning
            // a new array to a property is not. The new modifier hides the base ShallowCopy, so a
            // caller holding a ConfigurationObject reference gets the base method, not this typed
            // one.
            return (CfgEdgeSettings)MemberwiseClone();
        }
    }
}
