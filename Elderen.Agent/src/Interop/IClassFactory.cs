using System;
using System.Runtime.InteropServices;

namespace Elderen.Agent.Interop
{
    /// <summary>
    /// The COM class factory (unknwn.h); vtable order must match the native interface.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid(ComApi.guidIClassFactory)]
    public interface IClassFactory
    {
        [PreserveSig]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

        [PreserveSig]
        int LockServer(bool fLock);
    }
}
