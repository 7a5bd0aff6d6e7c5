/*
 * Enumerations for browser control choices and certificate-error handling. Each BrowserType member
 * carries a Description naming its control, and both Internet Explorer members share the same
 * name.
 */
namespace com.sap.nw.nwbc.config
{
	public enum BrowserType
	{
		[System.ComponentModel.Description( "IeBrowserCtrl" )]
		InternetExplorer,

		[System.ComponentModel.Description( "IeBrowserCtrl" )]
		InternetExplorerInternal,

		[System.ComponentModel.Description( "ChromiumBrowserCtrl" )]
		Chromium,

		[System.ComponentModel.Description( "EdgeBrowserCtrl" )]
		Edge
	}

	public enum AvailableBrowserControls
	{
		InternetExplorer,
		Edge,
		Chromium
	}

	public enum CertificateErrorMode
	{
		UserDecision,
		BlockNavigation,
		AllowNavigation,
		IgnoreErrors

	}		
}
