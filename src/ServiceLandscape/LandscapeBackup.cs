/*
 * Loads the newest landscape backup file into a lazily created shared instance and uses it to
 * restore service GUIDs in the local landscape. GetInstance creates and initializes the instance
 * once; later calls return it unchanged until ResetInstance reloads the file. ValidateGuids pairs
 * each backup service with the local service of the same name and runtime type. Where they
 * qualify, it rewrites the local GUID in the XML and in the objects, then saves the local
 * landscape.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.api.runtime;
using com.sap.nw.nwbc.util;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class LandscapeBackup : LandscapeAccessor
	{
		private static LandscapeBackup _instance;

		/// <summary>
		/// Resolved once, at construction: the newest backup file name in the backup folder that
		/// corresponds to the local common landscape folder.
		/// </summary>
		private string _landscapeFilePath = FileBackup.GetLatestBackupFileName(FileBackup.GetCorrespondingBackupFilePath(CfgUtil.LandscapeLocalCommonFolderPath));

		public override string LandscapeFilePath
		{
			get
			{
				return _landscapeFilePath;
			}
			protected internal set
			{
				_landscapeFilePath = value;
			}
		}

		public override IEnumerable<MessageServer> MessageServers => null;

		internal override List<Router> RoutersInternal => null;

		public LandscapeBackup()
		{
		}

		public static async Task<LandscapeBackup> GetInstance()
		{
			if (LandscapeBackup._instance == null)
			{
				LandscapeBackup._instance = new LandscapeBackup();
				await LandscapeBackup._instance.Initialize();
			}
			return LandscapeBackup._instance;
		}

		internal async Task ResetInstance()
		{
			await Initialize();
		}

		/// <summary>
		/// A null or missing file leaves only the base state; nothing is read from disk.
		/// </summary>
		protected async Task Initialize()
		{
			InitializeBase();
			if (LandscapeFilePath != null && File.Exists(LandscapeFilePath))
			{
				await LoadLandscapeFile();
			}
		}

		public void ValidateGuids()
		{
			foreach (LandscapeService backupService in Services)
			{
				ILandscapeItem localService = LandscapeLocal.Instance.GetServiceByName(backupService.Name);
				if (localService == null || localService.GetType() != backupService.GetType())
				{
					continue;
				}
				WorkspaceItem workspaceItem = LandscapeLocal.Instance.GetWorkspaceItemByServiceId(localService.GUID);
				if (workspaceItem == null)
				{
					continue;
				}
				WorkspaceItem backupWorkspaceItem = GetWorkspaceItemByServiceId(backupService.GUID);
				// The GUID is taken over only when the helper reports differently named parent
				// nodes. The XML attribute, the service and the workspace item's ServiceId are all
				// updated so they stay consistent.
				if (backupWorkspaceItem != null && !AreBothItemsFromSameWorkspaceStructure(workspaceItem, backupWorkspaceItem))
				{
					// The element keeps its place in the file; Save finds it by GUID.
					CfgUtil.GetServiceAsXElementByGuid(localService.GUID, LandscapeLocal.Instance.LandscapeAsXDocument?.Root?.Element("Services"))?.SetAttributeValue("uuid", backupService.GUID);
					localService.GUID = backupService.GUID;
					workspaceItem.ServiceId = backupService.GUID;
				}
			}
			// Runs even when no GUID changed.
			LandscapeLocal.Instance.Save();
		}

		/// <summary>
		/// Returns true only when both items have parents with set names and those names differ
		/// case-sensitively. For example, parents "A" and "B" give true, "A" and "A" give false,
		/// and a missing parent or empty name gives false.
		/// </summary>
		private static bool AreBothItemsFromSameWorkspaceStructure(WorkspaceItem newlyMigratedServiceWorkspaceItem, WorkspaceItem backupServiceWorkspaceItem)
		{
			if (newlyMigratedServiceWorkspaceItem != null && newlyMigratedServiceWorkspaceItem.ParentNode != null && backupServiceWorkspaceItem.ParentNode != null && newlyMigratedServiceWorkspaceItem.ParentNode.Name.IsSet() && backupServiceWorkspaceItem.ParentNode.Name.IsSet())
			{
				return !newlyMigratedServiceWorkspaceItem.ParentNode.Name.Equals(backupServiceWorkspaceItem.ParentNode.Name);
			}
			return false;
		}
	}
}
