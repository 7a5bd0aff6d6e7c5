using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace com.sap.nw.nwbc.config
{
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
	[DebuggerNonUserCode]
	internal class Resource1
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (com.sap.nw.nwbc.config.Resource1.resourceMan == null)
				{
					System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("com.sap.nw.nwbc.config.Resource1", typeof(Resource1).Assembly);
					com.sap.nw.nwbc.config.Resource1.resourceMan = resourceManager;
				}
				return com.sap.nw.nwbc.config.Resource1.resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			get
			{
				return com.sap.nw.nwbc.config.Resource1.resourceCulture;
			}
			set
			{
				com.sap.nw.nwbc.config.Resource1.resourceCulture = value;
			}
		}

		internal Resource1()
		{
		}
	}
}
