/*
 * Models a favorite entry that stores only its name, the id of a SAP GUI service and a link id,
 * and reads every connection detail from that service. The service is looked up in the merged
 * landscape by SapGuiUuid whenever a delegating property is read, so the values follow later edits
 * to the target. When no matching SAP GUI service is found, strings read as null, SncChoice as 0
 * and the two flags as false.
 */
using System;

using com.sap.nw.nwbc.plugin_api;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
    public class LandscapeServiceFavorite : LandscapeService
    {
        /// <summary>
        /// Always SAPGUI_FAVORITE and has no setter, whatever the attributes declare.
        /// </summary>
        [IsMandatory]
        [DefaultValue(NwbcConnectionTypeID.SAPGUI_FAVORITE)]
        [ExpectedCharacterCount(50)]
        [PropertyID(CfgEnums.NWBC_PROPERTY_FAV_CONN_TYPE)]
        public NwbcConnectionTypeID Type { get { return NwbcConnectionTypeID.SAPGUI_FAVORITE; } }

        /// <summary>
        /// Resolved afresh on each read, and each delegating property below reads it twice: once
        /// for the null test and once for the value. A LandscapeServiceShortcut also passes the
        /// cast because it derives from LandscapeServiceSapGui.
        /// </summary>
        internal LandscapeServiceSapGui CorrespondingSapGuiService
        {
            get
            {
                // try find matching guid
                try
                {
                    // A result that is not a LandscapeServiceSapGui becomes null through the
                    // as-cast. An exception from the lookup is logged below and also yields null.
                    return Landscape.Instance.GetServiceById(SapGuiUuid) as LandscapeServiceSapGui;
                }
                catch (Exception e)
                {
                    Log.LogException(e, "Not possibl to find corresponding sap gui service for favorite: " + Name);
                }
                return null;
            }
        }

        public bool IsInvisible => false;
                
        /// <summary>
        /// Key used for the lookup; while it is unset, every delegated value falls back to its
        /// default.
        /// </summary>
        public string SapGuiUuid { get; set; }

        public override String Name { get; set; }

        public override String Description => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Description : null;

        public String Client => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Client : null;

        public String User => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.User : null;

        public String AppServer => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.AppServer : null;

        /// <summary>
        /// Always null, matching LandscapeServiceSapGui.Url, which never returns its stored value.
        /// </summary>
        public String Url { get => null; }

        public override String ToString()
        {
            // Description and AppServer each resolve the target service again.
            return String.Format("Name: {0}, Description: {1}, App Server: {2}", Name, Description, AppServer);
        }

        public String Language => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Language : null;

        public String SystemID => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.SystemID : null;

        public String MsgServer => CorrespondingSapGuiService!=null ? CorrespondingSapGuiService.MsgServer : null;

        public String MsgServerID => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.MsgServerID : null;

        public String SncName => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.SncName : null;

        public String DcPg => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.DcPg : null;

        public String SapCpg => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.SapCpg : null;

        public int SncChoice => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.SncChoice : 0;

        public override String Comment => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Comment : null;

        public String ShortcutString => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.ShortcutString : null;

        public LandscapeService ShortcutTo => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.ShortcutTo : null;

        public LandscapeService ShortcutBy => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.ShortcutBy : null;

        public String EncodingID => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.EncodingID : null;

        /// <summary>
        /// False both when the target is missing and when its flag is off, so the two cases cannot
        /// be told apart here.
        /// </summary>
        public bool Utf8Off => CorrespondingSapGuiService != null && CorrespondingSapGuiService.Utf8Off;

        public String Origin => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Origin : null;

        public String CodepageIndex => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.CodepageIndex : null;

        public String Database => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Database : null;

        public String CommandType => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.CommandType : null;

        public String TraceLevel => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.TraceLevel : null;

        public bool WindowSize => CorrespondingSapGuiService != null && CorrespondingSapGuiService.WindowSize;

        public String WorkDirectory => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.WorkDirectory : null;

        public String Command => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.Command : null;

        public String OkCommand => CorrespondingSapGuiService != null ? CorrespondingSapGuiService.OkCommand : null;

        internal string LinkTo { get; set; }
    }
}
