/*
 * Declares the shared enumerations of the configuration namespace: feature switches, trace levels,
 * themes, font sizes, connection and landscape service types, notification, entry-page and recents
 * modes, import sources, browser emulation modes, search app types and options-page selectors.
 * They carry no behavior; a member without an explicit value is numbered one past the previous
 * member, starting at 0.
 */
namespace com.sap.nw.nwbc.config
{
    /// <summary>
    /// Default is 0, so an unset or default(FeatureState) value reads as Default rather than
    /// Enabled or Disabled.
    /// </summary>
    public enum FeatureState
    {
        Default,
        Enabled,
        Disabled
    }

    public enum NwbcTraceLevelID
    {
        Off,
        Verbose,
        VerboseWithHttp,
        Info, 
        Warning,
        Error
    }

    public enum HttpInterceptorTracelevel
    {
        Off,
        Short,
        Detail,
        Full
    }

    /// <summary>
    /// No member has an explicit value, so Custom is 0, CorbuDark is 1 and so on; inserting a
    /// member shifts the numbers of all later ones.
    /// </summary>
    public enum NwbcThemeID
    {
        Custom,
        CorbuDark,
        CorbuLight,

        BlueCrystal,
        HighContrast,

        Belize, 
        BelizeHcb,
        BelizeHcw,

        QuartzLight,
        QuartzDark,

        SapHcb,
        SapHcw
    }

    /// <summary>
    /// Explicit values 80, 90, 100, 120 and 140 leave gaps, so default(NwbcCanvasFontSize) is 0,
    /// which matches no named member.
    /// </summary>
    public enum NwbcCanvasFontSize
    {
        Smallest = 80,
        Smaller = 90,
        Medium = 100,
        Larger = 120,
        Largest  = 140
    }

    public enum NwbcWindowDecoration
    {
        DropShadow,
        Glow
    }

    public enum NwbcConnectionTypeID
    {
        // should be the replacement for v2isap
        R3,
        // should be the replacement for v2isp
        PortalSuite,
        SAPGUI,
        SAPGUI_SHORTCUT,
        // only used in the UI
        SAPGUI_FAVORITE,
        // for FLP (in version 2). It is NEVER used and NEVER may be used.
        FIORI
    }
    
    /// <summary>
    /// Shares the names R3 and PortalSuite with NwbcConnectionTypeID but not their numbers:
    /// PortalSuite is 2 here and 1 there, so mapping between the two must go by name, not by
    /// casting the value.
    /// </summary>
    public enum NwbcUiConnectionTypeID
    {
        // application server
        R3,
        // application server via webdispatcher
        R3WithWebdispatcher,
        //web site (= anything the web client can load = a portal)
        PortalSuite
    }

    public enum FlpUiConnectionTypeID
    {
        AppServer,
        Webdispatcher
    }

    public enum LandscapeServiceType
    {
        NWBC,
        SAPGUI,
        SAPGUI_SHORTCUT,
        PORTAL,
        URL,
        SEARCH,
        SIDEPANEL,
        Reference,
        FIORI
    }

    public enum NotificationsMode
    {
        Off,
        WindowsNotifications,
        MessageWindow
    }

    public enum NwbcEntryPage
    {
        FirstPinnedTab,
        IndexPage,
        NewTabPage,
        FirstWorkcenterPage
    }

    public enum NwbcDialogFieldsVisibilityMode
    {
        VISIBLE,
        READONLY,
        HIDDEN
    }

    public enum RecentsMode
    {
        Remember,
        NeverRemember,
        ClearOnClosing
    }

    public enum ImportType
    {
        InternetExplorer,
        Chrome,
        ExportFile,
        EasyAccess
    }

    public enum SapLogonTreeTypeID
    {
        CONNECTION = 0,
        SHORTCUT = 1,
        LINK = 2,
        UNKOWN = 3,
        OTHERS = 4
    }

    /// <summary>
    /// Only Default is explicit; the rest count on from it, so Auto is 1 and None is 8.
    /// </summary>
    public enum NwbcBrowserEmulationModeID {
        Default = 0,
        Auto,
        Manual,
        AutoNwbc,
        AutoSapgui,
        AutoExternal,
        AutoDontInherit,
        Edge,
        None
    }

    public enum SearchCanvasAppType
    {        
        BrowserURL,
        Empty,
        SapguiTransaction,
        BrowserTransaction,
        BrowserBSP,
        BrowserWUI,
        BrowserServiceMap,
        BrowserWebDynpro,
        BrowserES,
        WPFServiceMap
    }

    public enum NwbcSystemSelectorView {
        ListView = 0,
        ExplorerView = 1,
    }

    public enum FlpSapGuiTypeID
    {
        Fallback,
        WinGUI,
        WebGUI,
        NiPing
    }

    /// <summary>
    /// These are plain codes rather than bit flags: 0x3 equals 0x1 | 0x2, so a bitwise test for
    /// NWBC_ADMIN_FILE also matches NWBC_REMOTE_FILE.
    /// </summary>
    public enum NwbcOptionsFileType {
        NWBC_ADMIN_FILE = 0x1,
        NWBC_USER_FILE = 0x2,
        NWBC_REMOTE_FILE = 0x3
    }

    public enum MessageIcon
    {
        None,
        Success,
        Information,
        Warning,
        Error
    }
    /// <summary>
    /// Select the page wich should be displayed First.
    /// </summary>
    public enum NwbcPageType {
        /// <summary>
        /// Members are listed out of numeric order and none has 0 or 4, so default(NwbcPageType)
        /// names no page.
        /// </summary>
        NWBC_PAGE_RUNTIME_CONNECTIONS = 2,
        NWBC_PAGE_SINGLE_PROPERTIES = 1,
        NWBC_PAGE_SHELL_CUSTOM_SEARCH_PROVIDER = 3,
        NWBC_PAGE_SIDEPANEL_LOCAL = 5,
        NWBC_PAGE_PLUGINS = 6,
        NWBC_PAGE_WEBBROWSER_FEATURES = 7,
        NWBC_PAGE_SAPGUI_CONNECTIONS = 8,
        NWBC_PAGE_SAPSHORTCUT_CONNECTIONS = 9,
        NWBC_PAGE_FIORI_CONNECTIONS = 10,
        NWBC_PAGE_CHROMIUM_SETTINGS = 11
    }

   public enum NwbcNavigationTabsSize
   {
        Small,
        Large
   }
}
