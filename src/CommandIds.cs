/*
 * Holds string identifiers for window commands such as tab, panel, focus, find and navigation
 * actions, as public static fields that other code reads by name. Most values equal their field
 * names, so matching must use the stored string rather than assume it mirrors the field.
 */
namespace com.sap.nw.nwbc.config
{
    public class CommandIds
    {
        public static string FocusSpeedBar = "FocusSpeedBar";
        public static string CloseCurrentTab = "CloseCurrentTab";
        public static string OpenNewTab = "OpenNewTab";
        public static string Refresh = "Refresh";
        /// <summary>
        /// The value differs from the field name, so code matching on the string must use
        /// OpenNewWindow, not NewWindow.
        /// </summary>
        public static string NewWindow = "OpenNewWindow";    
        public static string Favorites = "Favorites";
        public static string Navipanel = "Navipanel";
        public static string Sidepanel = "Sidepanel";
        public static string FullScreen = "FullScreen";
        /// <summary>
        /// The stored string is spelled differently from the field name, and lookups must use that
        /// exact value.
        /// </summary>
        public static string StretchScreen = "StrecthScreen";        
        
        public static string FocusNextGroup = "FocusNextGroup";        
        public static string FocusPreviousGroup = "FocusPreviousGroup";        
        public static string FocusMenu = "FocusMenu";
        public static string FocusTabs = "FocusTabs";
        public static string FocusLeftPanel = "FocusLeftPanel";
        public static string FocusMainCanvas = "FocusMainCanvas";
        public static string FocusSidepanel = "FocusSidepanel";
        public static string ShowShortCuts = "ShowShortCuts";
        public static string DOMExplorer = "DOMExplorer";

        public static string MoveCurrentTabLeft = "MoveCurrentTabLeft";
        public static string MoveCurrentTabRight = "MoveCurrentTabRight";

        public static string RefreshSidePanel = "RefreshSidePanel";
        public static string DisconnectSidePanel = "DisconnectSidePanel";
        public static string ReconnectSidePanel = "ReconnectSidePanel";
        
        /// <summary>
        /// Name and value both read SelectNexTab, and lookups must use that exact text.
        /// </summary>
        public static string SelectNexTab = "SelectNexTab";
        public static string SelectPreviousTab = "SelectPreviousTab";
        public static string NavigateBackwards = "NavigateBackwards";

        public static string OpenFind = "OpenFind";
        public static string OpenDownloadsPanel = "OpenDownloadsPanel";
    }
}
