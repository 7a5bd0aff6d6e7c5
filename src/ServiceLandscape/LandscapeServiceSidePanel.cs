/*
 * Holds a side panel entry in the service landscape, made up of a name and a URL, each tagged with
 * property attributes. It offers a minimal validity check and never reports itself as invisible.
 */
using System;
using com.sap.nw.nwbc.plugin_api;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class LandscapeServiceSidePanel : LandscapeService
	{

		[PropertyID(CfgEnums.NWBC_PROPERTY_SIDEPANEL_NAME)]
		[ExpectedCharacterCount(40)]
		[DefaultValue("Untitled")]
		[IsMandatory]
		[IsServiceName]
		override public string Name { get; set; }

		[PropertyID(CfgEnums.NWBC_PROPERTY_SIDEPANEL_URL)]
		[ExpectedCharacterCount(40)]
		[IsMandatory]
		[MaxLength(1024)]
		public string Url { get; set; }

		override public string Description { get; set; }

		/// <summary>
		/// Fails only when Name is null. An empty name and a missing Url both pass.
		/// </summary>
		public virtual bool IsValid()
		{
			if (this.Name == null)
			{
				return false;
			}
			return true;
		}

		public override string ToString()
		{
			return string.Format("Name: {0}, Description: {1}, Url: {2}", this.Name, this.Description, this.Url);
		}

		public Boolean IsInvisible
		{
			// Always false; no property of the entry affects it.
			get
			{
				return false;
			}
		}

		public LandscapeServiceSidePanel()
		{
		}
	}
}
