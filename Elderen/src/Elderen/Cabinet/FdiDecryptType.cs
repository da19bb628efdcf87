namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The step an FDI decrypt callback is called for (FDIDECRYPTTYPE).
	/// </summary>
	public enum FdiDecryptType
	{
		NewCabinet = 0,
		NewFolder = 1,
		Decrypt = 2
	}
}
