/*
 * Declares the client-item contracts seen from managed code: an event-argument type and delegate
 * that hand handlers a snapshot of changed ClientItem objects, and two COM interfaces imported
 * from an unmanaged component. IClientItemManager hands out IClientItem objects through
 * GetClientItem, and each IClientItem exposes read-only string properties. The manager's methods
 * carry PreserveSig and report status as a raw HRESULT int instead of throwing, so every caller
 * must check that value. Its two properties, and all IClientItem properties, lack PreserveSig, so
 * a failing HRESULT there reaches managed code as an exception.
 */
namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Holds a private copy of the changed items, so later changes to the sequence the raiser
    /// passed in do not reach handlers.
    /// </summary>
    public class ClientItemsChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Owned by this instance alone and never handed out directly, only through the read-only
        /// wrapper below.
        /// </summary>
        private System.Collections.Generic.List<Elderen.Data.Contracts.Agent.ClientItems.ClientItem> _clientItems;
        /// <summary>
        /// Each read wraps the same list in a new read-only view; Add, Remove or index assignment
        /// through it throw NotSupportedException, so one handler cannot change the list another
        /// handler sees.
        /// </summary>
        public System.Collections.Generic.IList<Elderen.Data.Contracts.Agent.ClientItems.ClientItem> ClientItems { get { return _clientItems.AsReadOnly(); } }
        /// <summary>
        /// Copies the sequence eagerly into a new List; a null argument makes the List constructor
        /// throw ArgumentNullException, and an empty sequence gives an empty list, not null.
        /// </summary>
        public ClientItemsChangedEventArgs(System.Collections.Generic.IEnumerable<Elderen.Data.Contracts.Agent.ClientItems.ClientItem> clientItems) { _clientItems = new System.Collections.Generic.List<Elderen.Data.Contracts.Agent.ClientItems.ClientItem>(clientItems); }
    }
    /// <summary>
    /// Unlike EventHandler, no sender is passed, so a handler that needs the source must capture it
    /// by other means.
    /// </summary>
    public delegate void ClientItemsChangedEventHandler(Elderen.Data.Contracts.Agent.ClientItems.ClientItemsChangedEventArgs args);
}
namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Imported COM interface: the runtime supplies every member through interop, so there is no
    /// managed body to edit. The GUID and dispatch IDs must match the unmanaged definition exactly,
    /// or calls bind to the wrong member or fail.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FLicensed | (System.Runtime.InteropServices.TypeLibTypeFlags.FPreDeclId 
                | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)))]
    [System.Runtime.InteropServices.GuidAttribute("0010A7B6-41AA-453D-B7C3-0496AEB43FE2")]
    public interface IClientItem
    {
        
        /// <summary>
        /// The DispId is repeated on the property and on its getter, and both must stay equal; the
        /// returned BSTR is converted by the marshaler into a managed string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string Xml {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
        }
        
        /// <summary>
        /// Returned as text, not System.Guid, so callers must parse it themselves if they need a
        /// Guid value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        string Guid {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        string TypeGuid {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(3)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        string SubtypeGuid {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(4)]
            get;
        }
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        string Hash {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(5)]
            get;
        }
    }
}
namespace Elderen.Data.Contracts.Agent.ClientItems
{
    /// <summary>
    /// Imported dispatchable COM interface; dispatch IDs run from 1 to 8 in declaration order, and
    /// each must keep its number for late-bound callers.
    /// </summary>
    [System.Runtime.InteropServices.ComImport()]
    [System.Runtime.InteropServices.GuidAttribute("CA533C9E-CABC-436C-AF4A-AF633A8BDD76")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute((System.Runtime.InteropServices.TypeLibTypeFlags.FLicensed | (System.Runtime.InteropServices.TypeLibTypeFlags.FPreDeclId 
                | System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable)))]
    public interface IClientItemManager
    {
        
        /// <summary>
        /// Read-write string marshaled as a BSTR both ways; the setter passes the value in only.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string Server {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            get;
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            set;
        }
        
        /// <summary>
        /// The int result is the HRESULT, and pClientItem arrives as an interface pointer wrapped
        /// for managed use, so test the result for success before touching pClientItem.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int GetClientItem(
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr), System.Runtime.InteropServices.In()] string ItemGuid, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out Elderen.Data.Contracts.Agent.ClientItems.IClientItem pClientItem);
        
        /// <summary>
        /// TypeGuid crosses as a BSTR string, so a System.Guid must be formatted to text first;
        /// RefreshClientItemSubType takes the subtype string as well.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int RefreshClientItemType(
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr), System.Runtime.InteropServices.In()] string TypeGuid);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int RefreshClientItemSubType(
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr), System.Runtime.InteropServices.In()] string TypeGuid, 
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr), System.Runtime.InteropServices.In()] string SubtypeGuid);
        
        /// <summary>
        /// Like the other methods, it returns only an HRESULT that the caller has to check; nothing
        /// is thrown on failure.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int RegisterInterest(
                    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr), System.Runtime.InteropServices.In()] string ItemGuid);
        
        /// <summary>
        /// A DateTime parameter is marshaled by default as an OLE Automation DATE, which drops
        /// DateTime.Kind, so the caller must settle local versus UTC before the call.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int Purge(
                    [System.Runtime.InteropServices.In()] System.DateTime interestOlderThan);
        
        /// <summary>
        /// Takes no arguments and reports its outcome only through the returned HRESULT.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute((System.Runtime.CompilerServices.MethodImplOptions.InternalCall | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int Flush();
        
        /// <summary>
        /// A getter without PreserveSig, so a failing HRESULT turns into an exception instead of a
        /// false value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        bool IsInUpdate { [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        get; }
    }
}
