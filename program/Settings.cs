namespace workingTitle
{
	/// <summary>
	/// The options the user sets in the Options dialog; kept in the Settings table.
	/// </summary>
	public struct Settings
	{
		public int iContentTimer;
		public bool bEnclosuresEnabled;
		public string sEnclosureDownloadFolder;
		public bool bProxyUseInternetExplorerSettings;
		public bool bCustomProxySettings;
		public string sProxyAddress;
		public string sProxyUsername;
		public string sProxyPassword;
		public bool bExternalLinks;
	}

	/// <summary>
	/// The engine the search box uses; Blah searches nothing.
	/// </summary>
	public enum SearchEngine
	{
		Blah,
		DayPop,
		Ebay,
		Feedster,
		Google,
		RollingStone,
		Yahoo
	}
}
