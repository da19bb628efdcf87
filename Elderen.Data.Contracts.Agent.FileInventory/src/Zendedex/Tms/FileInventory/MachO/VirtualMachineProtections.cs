/*
 * Names VM protection bits as a [Flags] uint enum. VM_PROT_DEFAULT is read|write (0x3),
 * VM_PROT_ALL adds execute (0x7), and VM_PROT_WANTS_COPY aliases VM_PROT_COPY.
 */
using System;

namespace Zendedex.Tms.FileInventory.MachO
{
    [Flags]
    public enum VirtualMachineProtections : uint
    {
        VM_PROT_NONE    = 0x00,
        VM_PROT_READ    = 0x01,
        VM_PROT_WRITE   = 0x02,
        VM_PROT_EXECUTE = 0x04,
        VM_PROT_DEFAULT = VM_PROT_READ | VM_PROT_WRITE,        
        VM_PROT_ALL     = VM_PROT_READ | VM_PROT_WRITE | VM_PROT_EXECUTE,        
        VM_PROT_NO_CHANGE = 0x08,
        VM_PROT_COPY    = 0x10,
        VM_PROT_WANTS_COPY = VM_PROT_COPY

    }
}
