/*
 * Names Mach-O load command codes as an internal uint enum. Most are plain numbers from 0x1 to
 * 0x30, and some are ORed with LC_REQ_DYLD, the top bit. LC_DYLD_INFO (0x22) and LC_DYLD_INFO_ONLY
 * (0x80000022) therefore differ only in that bit, so compare whole values.
 */
using System;

namespace Zendedex.Tms.FileInventory.MachO
{
    [Flags]
    enum MachLoadCommandType : uint
    {
        /// <summary>
        /// Despite [Flags], the other members are not single bits, so HasFlag misleads:
        /// LC_SEGMENT_64 (0x19) HasFlag LC_SEGMENT (0x1) is true. Clearing this bit with
        /// ~LC_REQ_DYLD gives the base code, so LC_MAIN (0x80000028) becomes 0x28.
        /// </summary>
        LC_REQ_DYLD = 0x80000000,

        LC_SEGMENT = 0x1,
        LC_SYMTAB = 0x2,
        LC_SYMSEG = 0x3,
        LC_THREAD = 0x4,
        LC_UNIXTHREAD = 0x5,
        LC_LOADFVMLIB = 0x6,
        LC_IDFVMLIB = 0x7,
        LC_IDENT = 0x8,
        LC_FVMFILE = 0x9,
        LC_PREPAGE = 0xa,
        LC_DYSYMTAB = 0xb,
        LC_LOAD_DYLIB = 0xc,
        LC_ID_DYLIB = 0xd,
        LC_LOAD_DYLINKER = 0xe,
        LC_ID_DYLINKER = 0xf,
        LC_PREBOUND_DYLIB = 0x10,
        LC_ROUTINES = 0x11,
        LC_SUB_FRAMEWORK = 0x12,
        LC_SUB_UMBRELLA = 0x13,
        LC_SUB_CLIENT = 0x14,
        LC_SUB_LIBRARY = 0x15,
        LC_TWOLEVEL_HINTS = 0x16,
        LC_PREBIND_CKSUM = 0x17,
        LC_LOAD_WEAK_DYLIB = 0x18 | LC_REQ_DYLD,
        LC_SEGMENT_64 = 0x19,
        LC_ROUTINES_64 = 0x1a,
        LC_UUID = 0x1b,
        LC_RPATH = 0x1c | LC_REQ_DYLD,
        LC_CODE_SIGNATURE = 0x1d,
        LC_SEGMENT_SPLIT_INFO = 0x1e,
        LC_REEXPORT_DYLIB = 0x1f | LC_REQ_DYLD,
        LC_LAZY_LOAD_DYLIB = 0x20,
        LC_ENCRYPTION_INFO = 0x21,
        LC_DYLD_INFO = 0x22,
        LC_DYLD_INFO_ONLY = 0x22 | LC_REQ_DYLD,
        LC_LOAD_UPWARD_DYLIB = 0x23 | LC_REQ_DYLD,
        LC_VERSION_MIN_MACOSX = 0x24,
        LC_VERSION_MIN_IPHONEOS = 0x25,
        LC_FUNCTION_STARTS = 0x26,
        LC_DYLD_ENVIRONMENT = 0x27,
        LC_MAIN = 0x28 | LC_REQ_DYLD,
        LC_DATA_IN_CODE = 0x29,
        LC_SOURCE_VERSION = 0x2a,
        LC_DYLIB_CODE_SIGN_DRS = 0x2b,
        LC_ENCRYPTION_INFO_64 = 0x2c,
        LC_LINKER_OPTION = 0x2d,
        LC_LINKER_OPTIMIZATION_HINT = 0x2e,
        LC_VERSION_MIN_TVOS	= 0x2f,
        LC_VERSION_MIN_WATCHOS = 0x30,
    }
}
