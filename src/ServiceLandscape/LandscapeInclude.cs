/*
 * Represents one included landscape file that can itself hold further includes. Create runs the
 * constructor, which only stores the path, and then Initialize. Initialize turns a file-scheme URI
 * into a local path, loads the content, and sets the path to null if loading fails.
 * AddtServicesAndWorkspacesIntoTopLevelParent later flattens the loaded tree into one top-level
 * accessor.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.trace;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class LandscapeInclude : LandscapeAccessor
	{
		private List<LandscapeInclude> _includes = new List<LandscapeInclude>();

		private string _landscapeFilePath;

		public override string LandscapeFilePath => _landscapeFilePath;

		private List<LandscapeInclude> ChildIncludes { get; set; }

		internal Landscape ParentInclude { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string Index { get; set; }

		internal override List<LandscapeInclude> IncludesInternal => _includes;

		public static async Task<LandscapeInclude> Create(string path)
		{
			LandscapeInclude landscapeInclude = new LandscapeInclude(path);
			await landscapeInclude.Initialize();
			return landscapeInclude;
		}

		protected LandscapeInclude(string path)
		{
			// An empty path leaves both ChildIncludes and the path unset, but Create still calls
			// Initialize afterwards.
			if (!path.IsSet())
			{
				return;
			}
			ChildIncludes = new List<LandscapeInclude>();
			_landscapeFilePath = path;
		}

		private async Task Initialize()
		{
			// The lists are created before the URI check, so an include whose path yields no URI
			// still exposes empty lists.
			_workspaces = new List<Workspace>();
			_services = new List<LandscapeService>();
			Uri uri = ConvertUtils.CreateUriAndDotEscape(_landscapeFilePath);
			if (uri == null)
			{
				return;
			}
			Log.Debug("Validate include scheme, path = " + _landscapeFilePath);
			// A file-scheme URI is replaced by its LocalPath; any other scheme keeps the original
			// string.
			_landscapeFilePath = ((uri.Scheme == "file") ? uri.LocalPath : _landscapeFilePath);
			Log.Debug("Include after scheme validation, path = " + _landscapeFilePath);
			bool result = await GetLandscapeContent();
			if (!result)
			{
				_landscapeFilePath = null;
			}
		}

		/// <summary>
		/// Walks the include tree depth-first and copies every nested service and workspace into
		/// one top-level accessor. Nothing is deduplicated, so an item reached twice is added
		/// twice. In the local landscape they are marked not to be saved, like direct include content.
		/// </summary>
		internal void AddtServicesAndWorkspacesIntoTopLevelParent(LandscapeAccessor parentTopLevel)
		{
			// Only the descendants of the object this is called on are copied, not its own items.
			// The ToBeSaved changes apply to the same objects that are added.
			foreach (LandscapeInclude item in IncludesInternal)
			{
				if (CfgUtil.IsAny(item.Services))
				{
					if (parentTopLevel is LandscapeLocal) item.Services.ForEach(service => service.ToBeSaved = false);
					parentTopLevel.Services.AddRange(item.Services);
				}
				if (CfgUtil.IsAny(item.Workspaces))
				{
					if (parentTopLevel is LandscapeLocal) item.Workspaces.ForEach(workspace => workspace.SetAllItemsToNotToBeSaved());
					parentTopLevel.Workspaces.AddRange(item.Workspaces);
				}
				if (CfgUtil.IsAny(item.IncludesInternal))
				{
					item.AddtServicesAndWorkspacesIntoTopLevelParent(parentTopLevel);
				}
			}
		}
	}
}
