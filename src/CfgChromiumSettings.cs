/*
 * Holds the settings of an embedded browser as a configuration object. Each property is a nullable
 * value type or a reference type, and each is tagged with a declared default, a property ID from
 * CfgEnums and flags. Only DownloadPath and AskForFileLocationBeforeDownload carry
 * CanBeChangedByUser and CanBeSynchronized; every other property carries IsNonVisible and
 * IsNonPersistent instead. The class declares no code that reads these attributes. ShallowCopy
 * yields a second instance that shares its reference-typed values with the first.
 */
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util.cache;

using System;
using System.Collections.Specialized;

namespace com.sap.nw.nwbc.config
{
    public class CfgChromiumSettings : ConfigurationObject
    {
        /// <summary>
        /// Passes createGuid through to the base constructor unchanged and assigns no property
        /// itself.
        /// </summary>
        public CfgChromiumSettings(bool createGuid)
            : base(createGuid)
        {
        }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_PER_MONITOR_DPI)]
        public bool? EnablePerMonitorDpi { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_WINHTTP_PROXY_RESOLVER)]
        public bool? WinHttpProxyResolver { get; set; }

        /// <summary>
        /// A nullable enum can hold null as well as every member, so a null property and one set to
        /// UserDecision are two different states for any code that reads it.
        /// </summary>
        [DefaultValue(CertificateErrorMode.UserDecision)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_CERTIFICATE_ERROR_HANDLING)]
        public CertificateErrorMode? CertificateErrorHandling { get; set; }

        /// <summary>
        /// The declared default is an empty string rather than null, unlike the list-valued
        /// properties further down, which declare null.
        /// </summary>
        [DefaultValue("")]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_DOWNLOADPATH)]
        [CanBeChangedByUser]
        [CanBeSynchronized]
        public String DownloadPath { get; set; }

        [DefaultValue(false)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ASK_FOR_FILELOCATION_BEFORE_DOWNLOAD)]
        [CanBeChangedByUser]
        [CanBeSynchronized]
        public bool? AskForFileLocationBeforeDownload { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_USE_LOCAL_CACHE)]
        public bool? UseLocalCache { get; set; }

        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_DISABLE_GPU)]
        public bool? DisableGPU { get; set; }

        [DefaultValue("")]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_TLS_VERSION_MIN)]
        public string TLSVersionMin { get; set; }

        [DefaultValue("")]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_TLS_VERSION_MAX)]
        public string TLSVersionMax { get; set; }

        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_RENDERER_STARTUP_DIALOG)]
        public bool? RendererStartupDialog { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_SHOW_IMAGES)]
        public bool? ShowImages { get; set; }

        /// <summary>
        /// The default declares no URL list at all rather than an empty one, so null and a
        /// zero-length array stay distinguishable.
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_IMAGES_WHITELIST)]
        public string[] AllowImagesForUrls { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_JAVASCRIPT)]
        public bool? EnableJavascript { get; set; }

        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_JAVASCRIPT_WHITELIST)]
        public string[] EnableJavascriptForUrls { get; set; }

        /// <summary>
        /// StringDictionary stores its keys in lower case. Two arguments whose names differ only in
        /// case therefore end up as a single entry, and the last one written wins.
        /// </summary>
        [DefaultValue(null)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_COMMAND_LINE_ARGS)]
        public StringDictionary CommandLineArgs { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_INJECT_EXT_JS_CODE)]
        public bool? InjectExtJsCode { get; set; }

        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_TRACE_RESPONSE_FILTER)]
        public bool? TraceResponseFilter { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_FILE_EXECUTION_AFTER_DOWNLOAD)]
        public bool? EnableFileExecutionAfterDownload { get; set; }

        /// <summary>
        /// An attribute argument may be a one-dimensional array, so the default here is a
        /// one-element array holding ".sap". Any array assigned at run time is shared by reference
        /// with shallow copies made by ShallowCopy.
        /// </summary>
        [DefaultValue(new string[] { ".sap" })]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_FILE_EXECUTION_WHITELIST)]
        public string[] EnableFileExecutionForExtensions { get; set; }

        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_EXPOSE_WINDOW_EXTERNAL_IN_SAME_ORIGIN_SUBFRAMES)]
        public bool? ExposeWindowExternalInSameOriginSubFrames { get; set; }

        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ACTIVATE_ADVANCED_TRACE)]
        public bool? ActivateAdvancedTrace { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ENABLE_LEGACY_UNLOAD_HANDLING)]
        public bool? EnableLegacyChromiumUnloadHandling { get; set; }

        [DefaultValue(false)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_DISABLE_SAME_SITE_COOKIE_POLICY)]
        public bool? DisableSameSiteCookiePolicy { get; set; }

        /// <summary>
        /// As with CertificateErrorHandling, null and FeatureState.Default are distinct values of
        /// this property.
        /// </summary>
        [DefaultValue(FeatureState.Default)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_FORCE_RENDERER_ACCESSIBILITY)]
        public FeatureState? ForceRendererAccessibility { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_SECURE_DLL_LOADING)]
        public bool? SecureDllLoadingForChromium { get; set; }

        [DefaultValue(true)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_ACTIVATE_DYNAMIC_ENCODING)]
        public bool? ActivateDynamicEncoding { get; set; }

        /// <summary>
        /// Memory is the declared default, but the property itself is nullable, so an unassigned
        /// value is null rather than Memory.
        /// </summary>
        [DefaultValue(ChromiumParallelCacheMode.Memory)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_PARALLEL_CACHE_MODE)]
        public ChromiumParallelCacheMode? ParallelCacheMode { get; set; }

        [DefaultValue(200)]
        [IsNonVisible]
        [IsNonPersistent]
        [PropertyID(CfgEnums.NWBC_PROPERTY_CHROMIUM_STORAGE_QUOTA_LIMIT)]
        public int? StorageQuotaLimit { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field of this object, base-class fields included, bit for
        /// bit. The nullable bools, ints and enums become independent, but the arrays and the
        /// StringDictionary are shared. For example, after copy = s.ShallowCopy(), adding an entry
        /// to copy.CommandLineArgs also shows up in s.CommandLineArgs. Assigning a new array or
        /// dictionary to either object leaves the other object untouched.
        /// </summary>
        public CfgChromiumSettings ShallowCopy() {
            return (CfgChromiumSettings)this.MemberwiseClone();
        }
    }
}
