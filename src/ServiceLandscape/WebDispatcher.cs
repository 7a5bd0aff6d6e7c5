/*
 * Simple landscape item for a web dispatcher entry, with settable fields and a GUID created only
 * on request.
 */
using System;
using com.sap.nw.nwbc.model.api.runtime;

namespace com.sap.nw.nwbc.config.ServiceLandscape
{
	public class WebDispatcher : ILandscapeItem
	{
		public string GUID { get; set; }

		public string Comment { get; set; }

		public bool IsReadOnly { get; set; }

		public bool IsTemporary { get; set; }

		/// <summary>
		/// Always reads true and discards assignments, unlike IsReadOnly, which keeps what is set.
		/// </summary>
		public bool ReadOnly
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		public string MsId { get; set; }

		public string Client { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		public string Url { get; set; }

		public WebDispatcher(bool createGuid)
		{
			if (createGuid)
			{
				GUID = Guid.NewGuid().ToString();
			}
		}
	}
}
