namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	using com.sap.nw.nwbc.model.runtime;


	/// <summary>
	/// Proxy to access services landscape without
	/// showing details to the model
	/// </summary>
	public class LandscapeAccessProxyService : ILandscapeAccessService
	{
		/// <summary>
		/// See auto-generated docs
		/// </summary>
		public bool ResetWasDone
		{
			get
			{
				// This reads and writes the flag on the local landscape singleton, so every proxy
				// instance shares the same value.
				return LandscapeLocal.Instance.ResetWasDone;
			}

			set
			{
				LandscapeLocal.Instance.ResetWasDone = value;
			}
		}



		/// <summary>
		/// See auto-generated docs
		/// </summary>
		public bool IsCreatedByAdmin(string uuid)
		{
			// A service counts as admin-created only if the global landscape knows its id; entries
			// that exist only locally return false. The id is handed to GetServiceById as given,
			// so what a null or unknown uuid does depends on that lookup.
			return LandscapeGlobal.Instance.GetServiceById(uuid) != null;
		}
    }
}
