/*
 * Names Mach-O file type codes 0x1 through 0xb, stored as uint; a value outside that range has no
 * member.
 */
namespace Zendedex.Tms.FileInventory.MachO
{
    public enum MachFileType : uint
    {
        MH_OBJECT = 0x1,
        MH_EXECUTE = 0x2,
        MH_FVMLIB = 0x3,
        MH_CORE = 0x4,
        MH_PRELOAD = 0x5,
        MH_DYLIB = 0x6,
        MH_DYLINKER = 0x7,
        MH_BUNDLE = 0x8,
        MH_DYLIB_STUB = 0x9,
        MH_DSYM = 0xa,
        MH_KEXT_BUNDLE = 0xb,
    }    
}
