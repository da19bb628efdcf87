/*
 * Declares a COM-imported, IUnknown-based callback interface through which client item events
 * reach an unmanaged object: load from XML, load with a manager and item identifier, modify,
 * delete, and interest registration. Calls dispatch through the COM vtable, so member order here
 * fixes slot layout and must match the native definition.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Elderen.Data.Contracts.Agent.ClientItems {
    [ComImport()]
    [GuidAttribute("CF0BD065-F26D-4D0B-9C76-18812B635DE6")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FAggregatable)]
    public interface IClientItemNotifyEx {
        
        /// <summary>
        /// Strings cross as BSTRs and are marked In, so nothing flows back to the caller.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnLoad([InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string bstrXml);
        
        /// <summary>
        /// The manager is passed as a COM interface pointer, and the item identifier travels as a
        /// string rather than a Guid.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnLoadEx([InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] IClientItemManager ClientItemManager, [InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string ItemGuid, [InAttribute()] [MarshalAsAttribute(UnmanagedType.BStr)] string bstrXml);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnModify([InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] IClientItemManager ClientItemManager);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnDelete([InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] IClientItemManager ClientItemManager);
        
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        void OnRegisterInterest([InAttribute()] [MarshalAsAttribute(UnmanagedType.Interface)] IClientItemManager ClientItemManager);
    }
}
