/*
 * Binding to kernel32's LocalFree, which releases memory handed back by native calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Zendedex.Win32
{
	public static class Kernel
	{
		[DllImport("kernel32.dll")]
		public static extern IntPtr LocalFree(IntPtr hMem);
	}
}
