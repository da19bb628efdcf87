namespace Elderen.Cabinet
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>Data used in the decryption notification.</summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct FdiDecrypt
	{
			/// <summary>Tell what kind of operation caused the notification.</summary>
			[FieldOffset(0)]
			private FdiDecryptType fdidt;
			/// <summary>Context info required for routine.</summary>
			[FieldOffset(4)]
			private IntPtr pvUser;
			/// <summary>
			/// The three views share offset 8 as a union, and only the one matching DecryptType
			/// holds data. These offsets assume 4-byte pointers.
			/// </summary>
			[FieldOffset(8)]
			public FdiNewCabinetArgs NewCabinet;
			[FieldOffset(8)]
			public FdiNewFolderArgs NewFolder;
			[FieldOffset(8)]
			public FdiDecryptArgs Decrypt;
		
		public FdiDecryptType DecryptType
		{
			get { return fdidt; }
		}

		public object UserData
		{
			// pvUser has to carry a GCHandle value for this conversion to succeed.
			get { return ((System.Runtime.InteropServices.GCHandle)pvUser).Target; }
		}
	}
}
