namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The step FDICopy reports (FDINOTIFICATIONTYPE).
	/// </summary>
	public enum FdiNotificationType
	{
		CabinetInfo = 0,
		PartialFile = 1,
		CopyFile = 2,
		CloseFileInfo = 3,
		NextCabinet = 4,
		Enumerate = 5
	}
}
