/*
 * Holds one flat set of client options as properties, each tagged with attributes that pair it
 * with an identifier from CfgEnums and with metadata such as a declared default, visibility,
 * persistence, whether a user may change or synchronize it, and for some a registry location.
 * Nothing in the class reads these attributes, and attribute arguments are metadata only, so every
 * auto-property starts at its language default until other code fills it. ShallowCopy duplicates
 * the object with MemberwiseClone, so no constructor runs and arrays and the miscellaneous
 * dictionary end up shared between original and copy.
 */
using System.Collections.Generic;
using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.plugin_api.data_container;

namespace com.sap.nw.nwbc.config
{
    /// <summary>
    ///     Configuration object
    /// </summary>
    public class CfgSingleOptions : ConfigurationObject
    {
        /// <summary>
        /// createGuid is passed unchanged to the ConfigurationObject constructor, which runs before
        /// this body; this class does nothing else with it.
        /// </summary>
        public CfgSingleOptions(bool createGuid) : base(createGuid)
        {
            // WinguiCheck is the only property given a value here, and it gets true although its
            // attribute declares false, so a new instance differs from that declared default for
            // this one setting.
            WinguiCheck = true; // instantiate this property for general usage
        }

        /// <summary>
        /// Both the declared default and the starting value are null, so this timeout stays unset
        /// until something assigns it.
        /// </summary>
        [DefaultValue(null), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_FLP_POLLING_TIMEOUT)]
        public double? FlpPollingTimeout { get; set; }

        /// <summary>
        /// Nullable bool: null means nothing has been assigned, which a reader can tell apart from
        /// an explicit false; the language does not copy the true from DefaultValue into the
        /// property.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_BACKBUTTON_AVAILABLE),
         com.sap.nw.nwbc.plugin_api.CanBeChangedByUser]
        public bool? BackButtonAvailable { get; set; }

        /// <summary>
        /// No CanBeChangedByUser flag, unlike the neighbouring back button setting.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_EDITABLE_SHORTCUTS)]
        public bool? EditableShortCuts { get; set; }

        /// <summary>
        ///    Indicates if this should use the default user connection configuration file or not. If this option is not in the options configuration file, it is assumed to be set to <code>false</code>
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_USE_DEFAULT_CONNECTION)]
        [CanBeChangedByUser]
        public bool? UseDefaultConnection { get; set; }

        /// <summary>
        /// Contains the default connection guid
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_DEFAULT_CONNECTION), IsNonVisible, CanBeChangedByUser]
        public string DefaultConnectionGuid { get; set; }

        /// <summary>
        /// Unlike its neighbours this flag is a plain bool, so it cannot be unset: it starts false,
        /// equal to its declared default, and an explicit false looks the same as no value.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_SHORT_HASH), IsNonPersistent]
        public bool EnableShortHash { get; set; }

        /// <summary>
        /// Sorting flag declared false and not marked user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SAP_LOGONPAD_SORTING)]
        public bool? SapLogOnPadSorting { get; set; }

        /// <summary>
        /// First of several menu item visibility switches declared true.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SUPPORTREPORT_REGULARMENU)]
        public bool? ShowSupportReportMenuItem { get; set; }

        /// <summary>
        /// The only property marked IsMandatory; its default is a string constant in the attribute,
        /// yet as an auto-property it still starts null until assigned.
        /// </summary>
        [IsMandatory,
         DefaultValue("QUARTZLIGHT"), ExpectedCharacterCount(25),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_THEME), CanBeChangedByUser]
        public string Theme { get; set; }

        /// <summary>
        /// The only property here with DisplayName and DisplayDescription; the declared default is
        /// the double literal 100.00, which fits the double? type, and ExpectedCharacterCount is 4.
        /// </summary>
        [ExpectedCharacterCount(4), DefaultValue(100.00),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT_SIZE)]
        [DisplayName("TXT_NWBC_PROPERTY_SHELL_GLOBAL_FONT_ZOOM")]
        [DisplayDescription("TXT_NWBC_PD_SHELL_GLOBAL_FONT_ZOOM")]
        [CanBeChangedByUser, CanBeSynchronized]
        public double? Fontsize { get; set; }

        /// <summary>
        /// Enum defaults are stored as constants of the enum type while the property is a nullable
        /// enum, so null still means not assigned.
        /// </summary>
        [DefaultValue(NwbcCanvasFontSize.Medium),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_CANVAS_FONT_SIZE),
         CanBeChangedByUser, CanBeSynchronized]
        public NwbcCanvasFontSize? CanvasFontSize { get; set; }

        /// <summary>
        /// Nullable enum with the same ExpectedCharacterCount of 25 as the theme string.
        /// </summary>
        [DefaultValue(NwbcWindowDecoration.DropShadow),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_WINDOW_DECORATION),
         ExpectedCharacterCount(25), CanBeChangedByUser, CanBeSynchronized]
        public NwbcWindowDecoration? WindowDecoration { get; set; }

        /// <summary>
        /// Entry page choice, user-changeable and synchronizable like the decoration setting above.
        /// </summary>
        [DefaultValue(NwbcEntryPage.FirstPinnedTab), ExpectedCharacterCount(25),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_LOGON_ENTRY_PAGE),
         CanBeChangedByUser, CanBeSynchronized]
        public NwbcEntryPage? EntryPage { get; set; }
        
        /// <summary>
        /// Field visibility is an enum rather than a bool, declared VISIBLE; the user path setting
        /// below uses the same enum and default.
        /// </summary>
        [DefaultValue(NwbcDialogFieldsVisibilityMode.VISIBLE),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_VISIBILITY_ADMIN_CONN_CONFIG_FILE)]
        public NwbcDialogFieldsVisibilityMode? VisibilityAdminConnectionConfigurationFile { get; set; }

        /// <summary>
        /// Independent of the admin file visibility above; each can be set on its own.
        /// </summary>
        [DefaultValue(NwbcDialogFieldsVisibilityMode.VISIBLE),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_VISIBILITY_USER_CONN_CONFIG_PATH)]
        public NwbcDialogFieldsVisibilityMode? VisibilityUserConnectionConfigurationPath { get; set; }

        /// <summary>
        /// One of four registry-backed properties by their attributes: folder, key name and value
        /// kind String give where the value lives, relative to a hive these attributes do not name.
        /// </summary>
        [DefaultValue(NwbcClientLanguage.auto), ExpectedCharacterCount(25),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_CLIENT_LANGUAGE), IsRegistryProperty,
         RegistryFolderName("Software\\SAP\\General"), RegistryKeyName("Language"),
         RegistryValueKind("String"), CanBeChangedByUser]
        public NwbcClientLanguage? ClientLanguage { get; set; }

        /// <summary>
        /// Menutree and navtree variants are separate flags with separate IDs; both are declared
        /// false and both are user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_MENUTREE),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? MixRemoteFavoritesIntoMenutree { get; set; }

        /// <summary>
        /// Counterpart of the menutree flag above for the navtree.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_MIX_REMOTE_FAVORITES_INTO_NAVTREE),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? MixRemoteFavoritesIntoNavtree { get; set; }

        /// <summary>
        /// The only property declared with ConstantValue instead of DefaultValue; the public setter
        /// still accepts any value, since the attribute does not restrict assignment.
        /// </summary>
        [ConstantValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SC_GLOBAL_ANIM_FOCUS),
         CanBeChangedByUser]
        public bool? AnimatedFocus { get; set; }

        /// <summary>
        /// User-changeable but not synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_WINDOWMANAGER),
         CanBeChangedByUser]
        public bool? WindowManager { get; set; }

        /// <summary>
        /// Declared true, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_TASKBAR_TAB_PREVIEWS),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? TaskbarTabPreviews { get; set; }

        /// <summary>
        /// User-changeable, not synchronizable, declared false.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SC_GLOBAL_ACCESSIBILITY_MODE),
         CanBeChangedByUser]
        public bool? AccessibilityMode { get; set; }

        /// <summary>
        /// Declared true; null still means no value assigned.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_AUTOLOGON_MODE),
         CanBeChangedByUser]
        public bool? AutologonMode { get; set; }

        /// <summary>
        /// Hidden from view yet user-changeable, like the two connection GUID strings.
        /// </summary>
        [DefaultValue(false), IsNonVisible,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_RT_GLOBAL_LSHAPE_RTL), CanBeChangedByUser]
        public bool? LshapeRtl { get; set; }

        /// <summary>
        /// The only property carrying IsReadOnly, and it passes false.
        /// </summary>
        [DefaultValue(false), IsReadOnly(false),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_USE_SAP_MENU_INSTEAD_USER_MENU),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? UseSapMenuInsteadUserMenu { get; set; }

        /// <summary>
        /// Display switch, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_TECHNICAL_NAMES),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? ShowTechnicalNames { get; set; }

        /// <summary>
        /// Declared false, so by declared default transactions are checked before start.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_START_TR_WITHOUT_CHECK),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? StartTransactionWithoutValidation { get; set; }

        /// <summary>
        /// ExpectedCharacterCount is 10 here, smaller than the 25 declared for other enum and
        /// string settings.
        /// </summary>
        [DefaultValue(NwbcTraceLevelID.Off), ExpectedCharacterCount(10),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_RT_GLOBAL_TRACE_LEVEL), CanBeChangedByUser,
         CanBeSynchronized]
        public NwbcTraceLevelID? TraceLevel { get; set; }

        /// <summary>
        /// Declared false; user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_WARN_BEFORE_SCRIPT_RUN),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? WarnScript { get; set; }

        /// <summary>
        /// No DefaultValue attribute, so the only starting value is null; the GUID is held as a
        /// string and nothing here checks its format.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_ACTIVE_CONNECTION_GUID), IsNonVisible, CanBeChangedByUser]
        public string ActiveConnectionGuid { get; set; }

        /// <summary>
        /// Used to check, if WinGui available, or not
        /// </summary>
        [DefaultValue(false), IsNonPersistent, IsNonVisible,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_WINGUI_CHECK), CanBeChangedByUser]
        public bool? WinguiCheck { get; set; }

        /// <summary>
        /// Hidden, non-persistent and declared false, like most settings in this block.
        /// </summary>
        [DefaultValue(false), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_ANNOUNCE_DYNAMIC_SEARCHPROVIDERS_VIA_TRAYBALLOONS)]
        public bool? AnnounceDynamicSearchprovidersViaTrayballoons { get; set; }
        
        /// <summary>
        /// Declared default 30 is an int constant matching int?; like the other hidden,
        /// non-persistent settings in this block it has no CanBeChangedByUser flag.
        /// </summary>
        [DefaultValue(30), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_MAX_WDA_SESSIONS)]
        public int? MaxWdaSessions { get; set; }

        /// <summary>
        /// A declared default of null gives no fallback value, so null stays the only sign that
        /// nothing was configured.
        /// </summary>
        [DefaultValue(null), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_ALLOW_TEMPORARY_CONNECTIONS)]
        public bool? AllowTemporaryConnections { get; set; }

        /// <summary>
        /// Declared null; any int, including zero or negative, is accepted by the setter.
        /// </summary>
        [DefaultValue(null), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_IDLE_TIMEOUT)]
        public int? IdleTimeout { get; set; }

        /// <summary>
        /// Declared default 5000 with no unit stated by the type; it is a plain int?.
        /// </summary>
        [DefaultValue(5000), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_USER_ACTIVITY_NOTIFY_INTERVAL)]
        public int? UserActivityNotifyInterval { get; set; }

        /// <summary>
        /// The property name differs from its ID, the connection idle timeout constant, while
        /// IdleTimeout above uses the plain idle timeout ID; searching for one name will not find
        /// the other.
        /// </summary>
        [DefaultValue(null), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_CONNECTION_IDLE_TIMEOUT)]
        public int? AutoLogoffTimeout { get; set; }

        /// <summary>
        /// Hidden, non-persistent, declared false.
        /// </summary>
        [DefaultValue(false), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_ACTIVATE_HTTP_SECURITY_CHECK)]
        public bool? ActivateHttpSecurityCheck { get; set; }

        /// <summary>
        /// Hidden, non-persistent, declared false.
        /// </summary>
        [DefaultValue(false), IsNonVisible, IsNonPersistent,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_ALLOW_REENTICKET_IN_EXTERNAL_START_URL)]
        public bool? AllowReentranceTicketInExternalStartUrl { get; set; }

        /// <summary>
        /// The menu and quick launch switches from here to EnableNavigationItemsQuickLaunch declare
        /// defaults but carry no CanBeChangedByUser flag.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_FAVORITE_MENU)]
        public bool? ShowFavoriteMenu { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_NAVIGATION_PANEL)]
        public bool? ShowNavigationPanel { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_VIEW_MENU)]
        public bool? ShowViewMenu { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SETTINGS_MENU)]
        public bool? ShowSettingsMenu { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_WINDOW_MENU)]
        public bool? ShowWindowMenu { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_HELP_MENU)]
        public bool? ShowHelpMenu { get; set; }

        /// <summary>
        /// Declared true like most switches in this run.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_FAVORITES_RECENTS)]
        public bool? EnableFavoritesRecentsQuickLaunch { get; set; }

        /// <summary>
        /// One of two switches in this run declared false; the other is ShowSidePanelMenu.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_DESKTOP_SEARCH)]
        public bool? EnableDesktopSearchQuickLaunch { get; set; }

        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SIDEPANEL_MENU)]
        public bool? ShowSidePanelMenu { get; set; }

        /// <summary>
        /// General quick launch switch, separate from the specific quick launch flags around it.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_QUICKLAUNCH)]
        public bool? EnableQuickLaunch { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SAPNWBCHELP_MENUITEM)]
        public bool? ShowSapNwbcHelpMenuItem { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_EXTENDEDSUPPORTFEATURES_MENUITEM)]
        public bool? ShowExtendedSupportFeaturesMenuItem { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_TOOLSPROPERTYCOLLECTOR_MENUITEM)]
        public bool? ShowToolsPropertyCollectorMenuItem { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_STARTURL_QUICKLAUNCH)]
        public bool? EnableStartUrlQuickLaunch { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_STARTAPPLICATION_QUICKLAUNCH)]
        public bool? EnableStartApplicationQuickLaunch { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SERVERAPPLICATIONS_QUICKLAUNCH)]
        public bool? ShowServerApplicationsQuickLaunch { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_SEARCH_QUICKLAUNCH)]
        public bool? EnableSearchQuickLaunch { get; set; }

        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_NAVIGATIONITEMS_QUICKLAUNCH)]
        public bool? EnableNavigationItemsQuickLaunch { get; set; }

        /// <summary>
        /// First user-changeable flag after the menu and quick launch run.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_SAPGUIOKCODE),
         CanBeChangedByUser]
        public bool? EnableSapGuiOkCode { get; set; }

        /// <summary>
        /// User-changeable, not synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_KEEP_SAPGUITHEME),
         CanBeChangedByUser]
        public bool? KeepSapGuiTheme { get; set; }

        /// <summary>
        /// Expression-bodied and getter-only: there is no backing field or setter, every read
        /// returns the same constant, and a reflection lookup finds the property not writable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_GLOBAL_FONT), IsNonPersistent,
         CanBeChangedByUser]
        public string ShellGlobalFont => ""; // obsolete

        /// <summary>
        /// System info display flag, separate from the tab title variant below.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO), CanBeChangedByUser, CanBeSynchronized]
        public bool? ShowSystemInfo { get; set; }

        /// <summary>
        /// Separate ID from ShowSystemInfo, so either can be on without the other.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_INFO_ON_TABS), CanBeChangedByUser,
         CanBeSynchronized]
        public bool? ShowSystemInfoInTabTitle { get; set; }

        /// <summary>
        /// Tab layout flag, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_TABS_ON_SEPARATE_ROW), CanBeChangedByUser,
         CanBeSynchronized]
        public bool? ShowTabsOnSeparateOneRow { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SECURE_LOGIN_CLIENT)]
        public bool? ShowSecureLoginClientAttribute { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_SHOW_DATALOSSPOPUP)]
        public bool? ShowDataLossPopup { get; set; }

        /// <summary>
        /// flag to control, if tab animations should be displayed or not
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_ENABLE_TAB_ANIMATION),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? EnableTabAnimations { get; set; }

        /// <summary>
        /// General animation flag, separate from EnableTabAnimations above; unlike that one it is
        /// hidden and non-persistent.
        /// </summary>
        [DefaultValue(true), IsNonPersistent, IsNonVisible,
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHELL_ENABLE_ANIMATION), CanBeChangedByUser
         , CanBeSynchronized]
        public bool? EnableAnimations { get; set; }

        #region configuration files paths

        /// <summary>
        /// No DefaultValue, so it starts null; its registry value kind ExpandString is the kind
        /// whose text may hold %NAME% environment references to be expanded.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_USER_CONFIG_FILE_PATH), IsRegistryProperty,
         RegistryFolderName("Software\\SAP\\SAPLogon\\Options"),
         RegistryKeyName("PathConfigFilesLocal"), RegistryValueKind("ExpandString"),
         CanBeChangedByUser, CanBeSynchronized]
        public string UserConfigurationFilePath { get; set; }

        /// <summary>
        /// Same registry folder and value kind as the user path, under a different key name.
        /// </summary>
        [PropertyID(CfgEnums.NWBC_PROPERTY_ADMIN_CONFIG_FILE_PATH), IsRegistryProperty,
         RegistryFolderName("Software\\SAP\\SAPLogon\\Options"),
         RegistryKeyName("LandscapeFileOnServer"), RegistryValueKind("ExpandString"),
         CanBeChangedByUser, CanBeSynchronized]
        public string AdminConfigurationFilePath { get; set; }

        #endregion

        /// <summary>
        /// First of three read-only display switches for connections, search providers and side
        /// panels, each declared false and none user-changeable.
        /// </summary>
        [DefaultValue(false),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTIONS_AS_READ_ONLY)]
        public bool? ShowConnectionsAsReadOnly { get; set; }

        /// <summary>
        /// Same pattern as the connection switch above.
        /// </summary>
        [DefaultValue(false),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SEARCH_PROVIDERS_AS_READ_ONLY)]
        public bool? ShowSearchProvidersAsReadOnly { get; set; }

        /// <summary>
        /// Same pattern as the two switches above.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SIDE_PANELS_AS_READ_ONLY)]
        public bool? ShowSidePanelsAsReadOnly { get; set; }

        /// <summary>
        /// Declared true, not user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_EASY_ACCESS_IN_NEWTAB_PAGE)]
        public bool? ShowEasyAccessLinkInNewTabPage { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_OVERVIEW_LINK_ON_INDEX_PAGE)]
        public bool? ShowOverviewLinkOnIndexPage { get; set; }

        /// <summary>
        /// The property name says WoC while its ID says WC quick links; both name the same setting.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_WC_QUICKLINKS_ON_INDEX_PAGE),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? ShowWoCLinksOnIndexPage { get; set; }

        /// <summary>
        /// Indicates if FLP Interceptor component should be activated or not
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ACTIVATE_HTTP_INTERCEPTOR)]
        public bool? ActivateHttpInterceptorComponent { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_ADD_ONLY_STABLE_NAV_ITEMS_TO_RECENTS)]
        public bool? AddOnlyStableNavigationItemsToRecents { get; set; }

        /// <summary>
        /// Declared false; independent of UseWinInetApiForHttpRequests below.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_USE_WINHTTP_FOR_PROXY_DETECTION)]
        public bool? UseWinHttpForProxyDetection { get; set; }

        /// <summary>
        /// Enum trace level declared Off, separate from the general TraceLevel above.
        /// </summary>
        [DefaultValue(HttpInterceptorTracelevel.Off),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_HTTP_INTERCEPTOR_TRACE_LEVEL)]
        public HttpInterceptorTracelevel? HttpInterceptorTraceLevel { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_OPEN_POPUP_IN_NEW_WINDOW)]
        public bool? OpenPopupInNewWindow { get; set; }
        
        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_EVALUATE_SIDE_PANEL_IN_APPLICATION)]
        public bool? EvaluateSidePanelInApplicationSystem { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_SYSTEM_MESSAGES)]
        public bool? ShowSystemMessages { get; set; }

        /// <summary>
        /// Declared default 50 as an int; the attribute gives no range and the setter accepts any
        /// int or null.
        /// </summary>
        [DefaultValue(50), PropertyID(CfgEnums.NWBC_PROPERTY_LENGTH_NAVTREE_TO_PARSE_BY_STREAM)]
        public int? LengthOfNavTreeToParseByStream { get; set; }

        /// <summary>
        /// The name is negative, so true is the do-not case, and true is the declared default.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_DO_NOT_USE_NIPING)]
        public bool? DoNotUseNiPing { get; set; }

        /// <summary>
        /// Declared true and user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_ONLYINPLACEGUI), CanBeChangedByUser]
        public bool? EnableOnlyInplaceGui { get; set; }

        /// <summary>
        /// User-changeable and synchronizable, declared false.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_ENABLE_SAPEASYACCESS), CanBeChangedByUser,
         CanBeSynchronized]
        public bool? EnableSapEasyAccess { get; set; }

        /// <summary>
        /// Declared true and user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_MERGE_GUI_TOOLBAR), CanBeChangedByUser]
        public bool? MergeGuiToolbar { get; set; }
        
        /// <summary>
        /// Declared true and user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_GUI_MENU_IN_TOOLBAR), CanBeChangedByUser]
        public bool? ShowGuiMenuInToolbar { get; set; }

        /// <summary>
        /// Declared true and user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_GUI_CAPTION), CanBeChangedByUser]
        public bool? ShowGuiCaption { get; set; }

        /// <summary>
        /// Declared false, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_OPEN_GUI_SESSION_IN_NEW_WINDOW),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? OpenNewGuiSessionInNewWindow { get; set; }

        /// <summary>
        /// DoNotCloseGuiTabs below is documented for use only when this is false.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_START_SAPGUI_SERVER_INSTANTLY),
         CanBeChangedByUser]
        public bool? StartSapGuiServerInstantly { get; set; }

        /// <summary>
        /// should only be used in combination with STARTSERVERINSTANTLY=FALSE and ON_CLOSURE=STARTNEWWINDOW (response to call SapSessions)
        /// if true, SAPGui close function does only close the gui but leaves the Nwbc Tab untouched
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_DO_NOT_CLOSE_GUI_TABS),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? DoNotCloseGuiTabs { get; set; }

        /// <summary>
        /// Declared false, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_OPEN_SIDEPANEL_WITH_NEW_TAB),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? OpenSidepanelWithNewTab { get; set; }

        /// <summary>
        /// Declared true, not user-changeable.
        /// </summary>
        [DefaultValue(true),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_ACTIVATE_DESKTOP_AGENT)]
        public bool? ActivateDesktopAgent { get; set; }

        /// <summary>
        /// Declared true, not user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_FREEZE_PINNED_TABS)]
        public bool? FreezePinnedTabs { get; set; }

        /// <summary>
        /// Negatively named like DoNotUseNiPing; true, the declared default, is the do-not case.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_DO_NOT_SAVE_CONNECTION_USER),
         CanBeChangedByUser, CanBeSynchronized]
        public bool? DoNotSaveConnectionUser { get; set; }

        /// <summary>
        /// Registry kind DWord holds a 32-bit number while the property is bool?, so moving the
        /// value between them needs a number-to-bool conversion, which this class does not perform.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_USE_CLIENT_LANGUAGE_ON_LOGON_SCREEN),
         IsRegistryProperty, RegistryFolderName("Software\\SAP\\SAPLogon\\Options"),
         RegistryKeyName("UseSAPLogonLanguageAsDefault"), RegistryValueKind("DWord"),
         CanBeChangedByUser]
        public bool? UseClientLanguageOnLogonScreen { get; set; }

        /// <summary>
        /// User-changeable, not registry-backed, unlike the language flag above.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_USE_USER_NAME_ON_LOGON_SCREEN),
         CanBeChangedByUser]
        public bool? UseUserNameOnLogonScreen { get; set; }

        /// <summary>
        /// Declared false and user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_ADD_SYSTEM_INFO_TO_GUI_TITLE),
         CanBeChangedByUser]
        public bool? AddSystemInfoToGuiTitle { get; set; }

        /// <summary>
        /// Declared true; independent of UseWinHttpForProxyDetection above.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_USE_WININET_FOR_HTTP_REQUESTS)]
        public bool? UseWinInetApiForHttpRequests { get; set; }

        /// <summary>
        /// Attribute arguments may be one-dimensional arrays of constants, so the two base paths
        /// live in metadata only; the property starts null and, once set, holds the very array
        /// reference assigned, shared with the caller that assigned it.
        /// </summary>
        [DefaultValue(new[] { "/sap/bc/nwbc", "/sap/bc/ui2/nwbc" }),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_DEFAULT_CONNECTION_BASE_URLS)]
        public string[] DefaultConnectionBaseUrls { get; set; }

        /// <summary>
        /// Array attribute arguments keep element order, so the two launchpad paths are listed in
        /// the order written.
        /// </summary>
        [
            DefaultValue(new[]
            {
                "/sap/bc/ui5_ui5/ui2/ushell/shells/abap/FioriLaunchpad.html",
                "/sap/bc/ui2/flp/FioriLaunchpad.html"
            }), 
            com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_DEFAULT_FLP_URLS)]
        public string[] DefaultFioriLaunchpadUrls { get; set; }

        /// <summary>
        /// Nullable enum declared ListView, with ExpectedCharacterCount 25.
        /// </summary>
        [DefaultValue(NwbcSystemSelectorView.ListView), ExpectedCharacterCount(25),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_DEFAULT_SYSTEM_SELECTOR_VIEW)]
        public NwbcSystemSelectorView? DefaultSystemSelectorView { get; set; }

        /// <summary>
        /// Declared null and non-persistent, so this workspace GUID holds a value only when
        /// assigned at run time.
        /// </summary>
        [DefaultValue(null),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_DEFAULT_SELECTED_WORKSPACE_GUID),
         IsNonPersistent]
        public string DefaultSelectedWorkspaceGuid { get; set; }

        /// <summary>
        /// Five column names in declared order; editing this list changes only metadata, not any
        /// instance already holding an array.
        /// </summary>
        [DefaultValue(new[] { "Name", "Description", "Server", "SID", "Comment" }),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SYSTEM_SELECTOR_TABLE_COLUMNS)]
        public string[] SystemSelectorTableColumns { get; set; }

        /// <summary>
        /// An enum array is a valid attribute argument because enum values are constants; three
        /// connection types are listed.
        /// </summary>
        [DefaultValue(new[] { LandscapeServiceType.NWBC, LandscapeServiceType.SAPGUI, LandscapeServiceType.FIORI }),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_CONNECTION_TYPES)]
        public LandscapeServiceType[] ShowConnectionTypes { get; set; }

        /// <summary>
        /// Nullable enum, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(BrowserType.InternetExplorer),
         com.sap.nw.nwbc.plugin_api.PropertyID(CfgEnums.NWBC_PROPERTY_DEFAULT_BROWSER_CONTROL),
         CanBeChangedByUser, CanBeSynchronized]
        public BrowserType? DefaultBrowserControl { get; set; }

        /// <summary>
        /// Declared true, not user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_IE_OUT_OF_PROCESS)]
        public bool? IE_OutOfProcess { get; set; }

        /// <summary>
        /// ShowBrowserSelection and SmartBrowserSelection are independent flags, both declared
        /// false; nothing here enforces any combination of them.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SHOW_BROWSER_SELECTION)]
        public bool? ShowBrowserSelection { get; set; }

        /// <summary>
        /// See ShowBrowserSelection above.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_SMART_BROWSER_SELECTION)]
        public bool? SmartBrowserSelection { get; set; }

        /// <summary>
        /// Declared null; the folder string is stored as given, with no path check here.
        /// </summary>
        [DefaultValue(null), PropertyID(CfgEnums.NWBC_PROPERTY_EDGE_BROWSER_EXECUTABLE_FOLDER)]
        public string EdgeBrowserExecutableFolder { get; set; }

        /// <summary>
        /// Declared null and user-changeable; the path is stored as given.
        /// </summary>
        [DefaultValue(null), PropertyID(CfgEnums.NWBC_PROPERTY_BROWSER_MAPPINGS_FILE_PATH), CanBeChangedByUser]
        public string DynamicBrowserSelectionConfigurationFilePath { get; set; }

        /// <summary>
        /// Backing field for MiscellaneousProperties; stays null until the getter's first read and
        /// is never reset here.
        /// </summary>
        private Dictionary<string, string> _miscellaneousProperties;

        /// <summary>
        /// Getter-only, so callers cannot replace the dictionary but can add, change and remove
        /// entries through the returned reference; keys use the default string comparer, ordinal
        /// and case-sensitive, so "A" and "a" are two entries; after ShallowCopy both objects share
        /// the dictionary if it already existed, otherwise each creates its own on first read.
        /// </summary>
        [IsNonPersistent]
        public Dictionary<string, string> MiscellaneousProperties
        {
            get
            {
                // On the first read, for example right after construction, this allocates an empty
                // dictionary; later reads skip it because the field is no longer null.
                if (_miscellaneousProperties == null)
                    _miscellaneousProperties = new Dictionary<string, string>();

                // Returns the stored instance, not a copy, so an edit by one caller is seen by
                // every other.
                return _miscellaneousProperties;
            }
        }

        /// <summary>
        /// Nullable enum declared Remember, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(RecentsMode.Remember), PropertyID(CfgEnums.NWBC_PROPERTY_RECENTS_SAVING_MODE),
         CanBeChangedByUser, CanBeSynchronized]
        public RecentsMode? RecentsSavingMode { get; set; }

        /// <summary>
        /// Not user-changeable; the setter accepts any string or null.
        /// </summary>
        [DefaultValue(""), PropertyID(CfgEnums.NWBC_PROPERTY_CACHE_LOCATION)]
        public string CacheLocation { get; set; }

        /// <summary>
        /// Nullable enum, user-changeable and synchronizable.
        /// </summary>
        [DefaultValue(NotificationsMode.WindowsNotifications),
         PropertyID(CfgEnums.NWBC_PROPERTY_TRACE_NOTIFICATION), CanBeChangedByUser, CanBeSynchronized]
        public NotificationsMode? TraceNotificationMode { get; set; }

        /// <summary>
        /// Declared width 550.0 and height 605.0 below are double literals matching double?; the
        /// setters check no bounds.
        /// </summary>
        [DefaultValue(550.0), PropertyID(CfgEnums.NWBC_PROPERTY_LOGIN_SCREEN_WIDTH)]
        public double? LoginScreenWidth { get; set; }

        /// <summary>
        /// See the width note above.
        /// </summary>
        [DefaultValue(605.0), PropertyID(CfgEnums.NWBC_PROPERTY_LOGIN_SCREEN_HEIGHT)]
        public double? LoginScreenHeight { get; set; }

        /// <summary>
        /// Declared true, not user-changeable.
        /// </summary>
        [DefaultValue(true), PropertyID(CfgEnums.NWBC_PROPERTY_HANDLE_APP_PROTOCOLS_DIRECTLY)]
        public bool? HandleAppProtocolsDirectly { get; set; }

        /// <summary>
        /// Declared false, not user-changeable.
        /// </summary>
        [DefaultValue(false), PropertyID(CfgEnums.NWBC_PROPERTY_HANDLE_HTML_RESPONSES_IN_WEB_REQUESTS)]
        public bool? HandleHtmlResponsesInWebRequests { get; set; }

        /// <returns>The copied config object</returns>
        public CfgSingleOptions ShallowCopy()
            => (CfgSingleOptions) MemberwiseClone();
    }
}
