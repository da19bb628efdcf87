namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Compression of the files added (TCOMP).
	/// </summary>
	public enum FciCompression
	{
		None = 0x0000,
		MsZip = 0x0001,
		Quantum = 0x0002,
		Lzx = 0x0003
	}
}
