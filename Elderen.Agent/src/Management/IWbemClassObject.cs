using System.Runtime.InteropServices;

namespace Elderen.Agent.Management
{
    /// <summary>
    /// A WMI object as the native sinks pass it. Only handed on, never called, so none of its
    /// vtable slots are declared.
    /// </summary>
    [ComImport, Guid("DC12A681-737F-11CF-884D-00AA004B2E24"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IWbemClassObject
    {
    }
}
