namespace com.sap.nw.nwbc.config
{
	/// <summary>
	/// Different behaviors the client can show when the user is logged off
	/// </summary>
	public enum NwbcAutoLogoffBehavior
	{
		/// <summary>
		/// The members take the implicit values LockClient = 0 and CloseClient = 1, so a default or
		/// uninitialized value means LockClient.
		/// </summary>
		LockClient,
		CloseClient
	}
}
