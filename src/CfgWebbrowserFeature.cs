/*
 * Holds web browser feature switches and limits as a configuration object, with one nullable
 * property per setting. Each property is tagged with a property ID and a default value, and is
 * marked non-visible and non-persistent. Null on a property means no value was set, which keeps it
 * apart from an explicit true, false or number. ShallowCopy gives a second object carrying the
 * same values.
 */
namespace com.sap.nw.nwbc.config
{
    using plugin_api;

    public class CfgWebbrowserFeature : ConfigurationObject
    {

        /// <summary>
        /// Backing field for EnableScriptUrlMitigation; it starts as null, so the property reads
        /// null until assigned even though its DefaultValue attribute says true.
        /// </summary>
        private bool? _enableScriptUrlMitigation;

        public CfgWebbrowserFeature(bool createGuid) : base(createGuid) { }

        [DefaultValue(true)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_URL_MITIGATION)]
        public bool? EnableScriptUrlMitigation
        {
            get { return _enableScriptUrlMitigation; }
            set { _enableScriptUrlMitigation = value; }
        }

        [DefaultValue(NwbcBrowserEmulationModeID.Auto)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_EMULATION_MODE)]
        public NwbcBrowserEmulationModeID? BrowserEmulationMode { get; set; }

        [DefaultValue(true)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_GPU_RENDERING)]
        public bool? EnableGpuRendering { get; set; }

        [DefaultValue(true)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_WEB_CONTROL_VISUALS)]
        public bool? EnableWebControlVisuals { get; set; }

        [DefaultValue(false)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_LEGACY_INPUT_MODEL)]
        public bool? EnableLegacyInputModel { get; set; }

        [DefaultValue(true)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_96DPI_PIXEL)]
        public bool? EnableHighDPIRendering { get; set; }

        [DefaultValue(false)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_USE_ORIGINAL_USERAGENT_FOR_STANDARD_MODES)]
        public bool? UseOriginalUserAgentForStandardmodes { get; set; }

        [DefaultValue(false)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_IGNORE_CERTIFICATE_ERRORS_IN_TRUSTED_ZONE)]
        public bool? IgnoreCertificateErrorsInTrustedZone { get; set; }

        [DefaultValue(false)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_DUMP_ON_ABORTED_FONT_DOWNLOAD)]
        public bool? DumpOnAbortedFontDownload { get; set; }

        [DefaultValue(false)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_PRECONNECT_CROSS_SITES)]
        public bool? PreconnectCrossSites { get; set; }

        /// <summary>
        /// Nothing here checks the range, so zero or negative timeouts are stored as given.
        /// </summary>
        [DefaultValue(10)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_UI_BLOCKED_TIMEOUT)]
        public int? UiBlockedTimeout { get; set; }

        /// <summary>
        /// The pool size is stored as given, with no clamping; null leaves it unset rather than
        /// zero.
        /// </summary>
        [DefaultValue(5)]
        [IsNonVisible, IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_WEBBROWSER_FEATURE_REUSABLE_BROWSER_POOL_SIZE)]
        public int? ReusableBrowserPoolSize { get; set; }

        /// <summary>
        /// MemberwiseClone copies each field; the nullable value settings become independent in the
        /// copy, while any reference fields inherited from the base class are shared by both
        /// objects.
        /// </summary>
        public CfgWebbrowserFeature ShallowCopy()
        {
            return (CfgWebbrowserFeature)MemberwiseClone();
        }

    }
}
