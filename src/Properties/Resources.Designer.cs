using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace com.sap.nw.nwbc.config.Properties
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (com.sap.nw.nwbc.config.Properties.Resources.resourceMan == null)
				{
					System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("com.sap.nw.nwbc.config.Properties.Resources", typeof(Properties.Resources).Assembly);
					com.sap.nw.nwbc.config.Properties.Resources.resourceMan = resourceManager;
				}
				return com.sap.nw.nwbc.config.Properties.Resources.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return com.sap.nw.nwbc.config.Properties.Resources.resourceCulture;
			}
			set
			{
				com.sap.nw.nwbc.config.Properties.Resources.resourceCulture = value;
			}
		}

		internal static string NwbcOptions => com.sap.nw.nwbc.config.Properties.Resources.ResourceManager.GetString("NwbcOptions", com.sap.nw.nwbc.config.Properties.Resources.resourceCulture);

		internal static string SAPUILandscape => com.sap.nw.nwbc.config.Properties.Resources.ResourceManager.GetString("SAPUILandscape", com.sap.nw.nwbc.config.Properties.Resources.resourceCulture);

		internal Resources()
		{
		}
	}
}
