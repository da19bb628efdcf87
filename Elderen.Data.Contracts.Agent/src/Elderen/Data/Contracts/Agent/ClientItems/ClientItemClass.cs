using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// The native client item coclass. Creating it with new asks COM for the class under the Guid
    /// attribute, so it must be registered on the machine; the methods have no managed body and
    /// are dispatched to the COM object. No CLSID for it is named anywhere in this source, so the
    /// Guid is the null CLSID: creation fails until the registered class id is filled in.
    /// </summary>
    [ComImport]
    [Guid("00000000-0000-0000-0000-000000000000")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    public class ClientItemClass : IClientItem, IClientItemNotifyEx
    {
        /// <summary>
        /// Loads the item into the native object; the ids are GUID strings in "B" format.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void SetClientItem(
            [In, MarshalAs(UnmanagedType.Interface)] IClientItemManager clientItemManager,
            [In, MarshalAs(UnmanagedType.BStr)] string itemGuid,
            [In, MarshalAs(UnmanagedType.BStr)] string typeGuid,
            [In, MarshalAs(UnmanagedType.BStr)] string subtypeGuid,
            [In, MarshalAs(UnmanagedType.BStr)] string clientClassGuid,
            [In, MarshalAs(UnmanagedType.BStr)] string xml,
            [In, MarshalAs(UnmanagedType.BStr)] string hash);

        [DispId(1)]
        public virtual extern string Xml { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(2)]
        public virtual extern string Guid { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(3)]
        public virtual extern string TypeGuid { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(4)]
        public virtual extern string SubtypeGuid { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(5)]
        public virtual extern string Hash { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void OnLoad([In, MarshalAs(UnmanagedType.BStr)] string bstrXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void OnLoadEx([In, MarshalAs(UnmanagedType.Interface)] IClientItemManager ClientItemManager, [In, MarshalAs(UnmanagedType.BStr)] string ItemGuid, [In, MarshalAs(UnmanagedType.BStr)] string bstrXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void OnModify([In, MarshalAs(UnmanagedType.Interface)] IClientItemManager ClientItemManager);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void OnDelete([In, MarshalAs(UnmanagedType.Interface)] IClientItemManager ClientItemManager);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void OnRegisterInterest([In, MarshalAs(UnmanagedType.Interface)] IClientItemManager ClientItemManager);
    }
}
