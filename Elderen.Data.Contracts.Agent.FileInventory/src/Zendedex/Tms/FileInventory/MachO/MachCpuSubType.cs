/*
 * Names CPU subtype codes from Mach-O headers, stored as uint. Values restart for each CPU family,
 * so many names share a number: 3 is both CPU_SUBTYPE_MC68030_ONLY and CPU_SUBTYPE_X86_ALL, and 0
 * is shared by several families' _ALL members. A subtype can therefore be read only next to its
 * MachCpuType. Enum.ToString or Enum.GetName on a shared value may return any of the names holding
 * it.
 */
namespace Zendedex.Tms.FileInventory.MachO
{
    public enum MachCpuSubType : uint
    {
        /// <summary>
        /// 0xffffffff is all bits set, which is -1 when the same 32 bits are read as a signed
        /// integer. This value and the two endian entries stand apart from the family lists below.
        /// </summary>
        CPU_SUBTYPE_MULTIPLE          = 0xffffffff,
        CPU_SUBTYPE_LITTLE_ENDIAN     = 0,
        CPU_SUBTYPE_BIG_ENDIAN        = 1,

        /// <summary>
        /// VAX members count up from 0 to 12, and their numbers overlap the endian entries and the
        /// later families.
        /// </summary>
        CPU_SUBTYPE_VAX_ALL           = 0,
        CPU_SUBTYPE_VAX780            = 1,              
        CPU_SUBTYPE_VAX785            = 2,              
        CPU_SUBTYPE_VAX750            = 3,              
        CPU_SUBTYPE_VAX730            = 4,              
        CPU_SUBTYPE_UVAXI             = 5,              
        CPU_SUBTYPE_UVAXII            = 6,              
        CPU_SUBTYPE_VAX8200           = 7,              
        CPU_SUBTYPE_VAX8500           = 8,              
        CPU_SUBTYPE_VAX8600           = 9,              
        CPU_SUBTYPE_VAX8650           = 10,             
        CPU_SUBTYPE_VAX8800           = 11,             
        CPU_SUBTYPE_UVAXIII           = 12,             

        /// <summary>
        /// The MC680x0 set begins at 1, so CPU_SUBTYPE_MC680x0_ALL and CPU_SUBTYPE_MC68030 are one
        /// value.
        /// </summary>
        CPU_SUBTYPE_MC680x0_ALL       = 1,
        CPU_SUBTYPE_MC68030           = 1,              /* backwards compatibility */
        CPU_SUBTYPE_MC68040           = 2,              
        CPU_SUBTYPE_MC68030_ONLY      = 3,              

        // X86 and X86_64

        CPU_SUBTYPE_X86_ALL           = 3,
        /// <summary>
        /// The X86 and X86_64 all-subtype entries share 3 with CPU_SUBTYPE_I386_ALL and
        /// CPU_SUBTYPE_386, so an equality test cannot tell them apart. Whether the code is 32- or
        /// 64-bit comes from the CPU type, not from this value.
        /// </summary>
        CPU_SUBTYPE_X86_64_ALL        = 3,
        CPU_SUBTYPE_X86_ARCH1         = 4,              
        CPU_SUBTYPE_X86_64_H          = 8,

        CPU_SUBTYPE_I386_ALL          = 3,              
        CPU_SUBTYPE_386               = 3,              
        CPU_SUBTYPE_486               = 4,              
        CPU_SUBTYPE_486SX             = 132,              
        CPU_SUBTYPE_586               = 5,              
        CPU_SUBTYPE_PENT              = 5,              /* same as 586 */
        CPU_SUBTYPE_PENTPRO           = 22,             /* same as 686 */
        CPU_SUBTYPE_PENTII_M3         = 54,             
        CPU_SUBTYPE_PENTII_M5         = 86,             
        CPU_SUBTYPE_CELERON           = 103,            
        CPU_SUBTYPE_CELERON_MOBILE    = 119,            
        CPU_SUBTYPE_PENTIUM_3         = 8,              
        CPU_SUBTYPE_PENTIUM_3_M       = 24,             
        CPU_SUBTYPE_PENTIUM_3_XEON    = 40,             
        CPU_SUBTYPE_PENTIUM_M         = 9,              
        CPU_SUBTYPE_PENTIUM_4         = 10,             
        /// <summary>
        /// Both Pentium 4 entries are 10, like other pairs in this group; 586 and PENT, for
        /// example, are both 5.
        /// </summary>
        CPU_SUBTYPE_PENTIUM_4_M       = 10,

        CPU_SUBTYPE_ITANIUM           = 11,             
        CPU_SUBTYPE_ITANIUM_2         = 27,             
        CPU_SUBTYPE_XEON              = 12,
        CPU_SUBTYPE_XEON_MP           = 28,             

        CPU_SUBTYPE_MIPS_ALL          = 0,
        CPU_SUBTYPE_MIPS_R2300        = 1,              
        CPU_SUBTYPE_MIPS_R2600        = 2,              
        CPU_SUBTYPE_MIPS_R2800        = 3,              
        CPU_SUBTYPE_MIPS_R2000a       = 4,              /* pmax */
        CPU_SUBTYPE_MIPS_R2000        = 5,              
        CPU_SUBTYPE_MIPS_R3000a       = 6,              /* 3max */
        CPU_SUBTYPE_MIPS_R3000        = 7,              

        CPU_SUBTYPE_MC98000_ALL       = 0,              
        CPU_SUBTYPE_MC98601           = 1,              
        CPU_SUBTYPE_HPPA_ALL          = 0,              
        CPU_SUBTYPE_HPPA_7100         = 0,              /* compat */
        CPU_SUBTYPE_HPPA_7100LC       = 1,              
        CPU_SUBTYPE_MC88000_ALL       = 0,              
        CPU_SUBTYPE_MC88100           = 1,              
        CPU_SUBTYPE_MC88110           = 2,              
        CPU_SUBTYPE_SPARC_ALL         = 0,              
        CPU_SUBTYPE_I860_ALL          = 0,              
        CPU_SUBTYPE_I860_860          = 1,              

        CPU_SUBTYPE_POWERPC_ALL       = 0,
        CPU_SUBTYPE_POWERPC_601       = 1,              
        CPU_SUBTYPE_POWERPC_602       = 2,              
        CPU_SUBTYPE_POWERPC_603       = 3,              
        CPU_SUBTYPE_POWERPC_603e      = 4,              
        CPU_SUBTYPE_POWERPC_603ev     = 5,              
        CPU_SUBTYPE_POWERPC_604       = 6,              
        CPU_SUBTYPE_POWERPC_604e      = 7,              
        CPU_SUBTYPE_POWERPC_620       = 8,              
        CPU_SUBTYPE_POWERPC_750       = 9,              
        CPU_SUBTYPE_POWERPC_7400      = 10,             
        CPU_SUBTYPE_POWERPC_7450      = 11,

        CPU_SUBTYPE_POWERPC_970       = 100,

        // Arm 
    
        CPU_SUBTYPE_ARM_ALL           = 0,
        CPU_SUBTYPE_ARM_V4T           = 5,              
        CPU_SUBTYPE_ARM_V6            = 6,              
        CPU_SUBTYPE_ARM_V5TEJ         = 7,              
        CPU_SUBTYPE_ARM_XSCALE        = 8,              
        CPU_SUBTYPE_ARM_V7            = 9,              
        CPU_SUBTYPE_ARM_V7F           = 10,             /* Cortex A9 */
        CPU_SUBTYPE_ARM_V7S           = 11,             /* Swift */
        CPU_SUBTYPE_ARM_V7K           = 12,             /* Kirkwood 40 */
        CPU_SUBTYPE_ARM_V6M           = 14,
        CPU_SUBTYPE_ARM_V7M           = 15,
        CPU_SUBTYPE_ARM_V7EM          = 16,
        /// <summary>
        /// This entry is listed after 16 but equals 13. Every member has an explicit value, so the
        /// order of the lines does not affect any number.
        /// </summary>
        CPU_SUBTYPE_ARM_V8            = 13,

        // ARM64

        CPU_SUBTYPE_ARM64_ALL         = 0,
        /// <summary>
        /// ARM64 reuses 0 and 1, which also name ARM and other families' entries.
        /// </summary>
        CPU_SUBTYPE_ARM64_V8          = 1,

        // Everything else
        CPU_SUBTYPE_MASK              = 0xff000000,
        /// <summary>
        /// The mask covers the top byte and LIB64 its highest bit, where Mach-O keeps capability
        /// bits. The subtype proper is therefore value &amp; ~CPU_SUBTYPE_MASK, so 0x80000003 gives
        /// 3. Such combined values have no member, and since this enum lacks [Flags] they print as
        /// plain numbers.
        /// </summary>
        CPU_SUBTYPE_LIB64             = 0x80000000,     /* 64 bit libraries */
    }
}
