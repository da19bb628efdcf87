namespace Elderen.Win32.Win32Native
{
	/// <summary>
	/// The join status NetGetJoinInformation reports (lmjoin.h NETSETUP_JOIN_STATUS).
	/// </summary>
	public enum NetJoinStatus
	{
		NetSetupUnknownStatus = 0,
		NetSetupUnjoined,
		NetSetupWorkgroupName,
		NetSetupDomainName
	}
}
