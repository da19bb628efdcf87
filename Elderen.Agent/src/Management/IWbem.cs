/*
 * Declares COM interop views of the WMI object sink, provider init sink and qualifier set
 * interfaces, plus the MOF compiler option flags, so managed code can pass or implement them by
 * their IIDs. Every method uses PreserveSig, so callers get the raw HRESULT as an int and must
 * check it themselves rather than catch an exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// These interfaces derive from IUnknown, so calls bind by vtable slot: member order must match
    /// the native interface and must not be rearranged.
    /// </summary>
    [GuidAttribute("7C857801-7381-11CF-884D-00AA004B2E24"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown), ComImport]
    interface IWbemObjectSink
    {
        /// <summary>
        /// lObjectCount gives the number of entries in apObjArray, which is marshaled as a plain
        /// C-style array rather than a SAFEARRAY.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Indicate([In] int lObjectCount, 
                     [In, MarshalAs(UnmanagedType.LPArray)] 
                     IWbemClassObject[] apObjArray);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetStatus([In] int lFlags,
            [In, MarshalAs(UnmanagedType.Error)] int hResult,
            [In, MarshalAs(UnmanagedType.BStr)]string strParam,
            [In, MarshalAs(UnmanagedType.Interface)] IWbemClassObject pObjParam);
    }


    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("1BE41571-91DD-11D1-AEB2-00C04FB68820")]
    interface IWbemProviderInitSink
    {
        /// <summary>
        /// Binding goes by slot, so the trailing underscore in the managed name does not affect the
        /// native call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetStatus_(
            [In] int lStatus,
            [In] int lFlags);
    }

    [ComImport, Guid("DC12A680-737F-11CF-884D-00AA004B2E24"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IWbemQualifierSet
    {
        /// <summary>
        /// pVal is a VARIANT marshaled as object, and plFlavor receives the qualifier's flavor
        /// bits.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Get(
            [In, MarshalAs(UnmanagedType.LPWStr)]string wszName,
            [In]int lFlags,
            [Out, In]ref object pVal,
            [Out, In]ref int plFlavor);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Put(
            [In, MarshalAs(UnmanagedType.LPWStr)]string wszName,
            [In]ref object pVal,
            [In]int lFlavor);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Delete(
            [In, MarshalAs(UnmanagedType.LPWStr)]string wszName);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetNames(
            [In]int lFlags,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BSTR)] out string[] pNames);

        /// <summary>
        /// Call BeginEnumeration before any Next call, and EndEnumeration after the last Next call.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int BeginEnumeration(
            [In]int lFlags);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next(
            [In]int lFlags,
            [In, Out, MarshalAs(UnmanagedType.BStr)]ref string pstrName,
            [In, Out]ref Object pVal,
            [In, Out]ref Int32 plFlavor);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int EndEnumeration();
    }

    /// <summary>
    /// Each value is a distinct single bit, so options can be combined with bitwise OR, e.g.
    /// CHECK_ONLY | CONSOLE_PRINT = 9.
    /// </summary>
    enum tag_WBEM_COMPILER_OPTIONS
    {
        WBEM_FLAG_AUTORECOVER = 2,
        WBEM_FLAG_CHECK_ONLY = 1,
        WBEM_FLAG_CONNECT_REPOSITORY_ONLY = 0x40,
        WBEM_FLAG_CONSOLE_PRINT = 8,
        WBEM_FLAG_DONT_ADD_TO_LIST = 0x10,
        WBEM_FLAG_SPLIT_FILES = 0x20,
        WBEM_FLAG_WMI_CHECK = 4
    }
}
