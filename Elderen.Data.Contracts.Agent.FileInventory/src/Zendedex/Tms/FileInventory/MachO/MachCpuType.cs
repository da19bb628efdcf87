/*
 * Names Mach-O CPU type codes as uint, plus the 64-bit ABI bit and the mask over the top byte.
 */
namespace Zendedex.Tms.FileInventory.MachO
{
    public enum MachCpuType : uint
    {
        CPU_TYPE_ANY            = 0xffffffff,
        CPU_TYPE_VAX            = 0x00000001,
        CPU_TYPE_MC680x0        = 0x00000006,
        CPU_TYPE_X86            = 0x00000007,
        CPU_TYPE_MC98000        = 0x0000000A,
        CPU_TYPE_HPPA           = 0x0000000B,
        CPU_TYPE_ARM            = 0x0000000C,
        CPU_TYPE_MC88000        = 0x0000000D,
        CPU_TYPE_SPARC          = 0x0000000E,
        CPU_TYPE_I860           = 0x0000000F,
        CPU_TYPE_POWERPC        = 0x00000012,

        /// <summary>
        /// ABI64 is ORed onto a base type for 64-bit code: CPU_TYPE_X86 | CPU_ARCH_ABI64 is
        /// 0x01000007, which has no member. Masking with ~CPU_ARCH_MASK recovers 7.
        /// </summary>
        CPU_ARCH_ABI64          = 0x01000000,
        CPU_ARCH_MASK           = 0xff000000
    }
}
