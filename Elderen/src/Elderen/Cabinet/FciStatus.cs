namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// What an FCI status report is about (statusFile, statusFolder, statusCabinet).
	/// </summary>
	public enum FciStatus
	{
		File = 0,
		Folder = 1,
		Cabinet = 2
	}
}
