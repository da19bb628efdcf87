/*
 * Declares reads of a Mach-O file by path: its header, its embedded signature bytes, and its
 * embedded property list, which also reports isExecutable through an out flag.
 */
using Zendedex.PropertyLists;
using Zendedex.Tms.FileInventory;

namespace Zendedex.Tms.FileInventory.MachO
{
    public interface IMachOExecutableHelper
    {
        MachHeader GetHeaderForExecutable(string fullFilePath);
        byte[] GetEmbeddedDigitalSignatureForExecutable(string fullFilePath);
        PropertyList GetEmbeddedPropertyListForExecutable(string fullFilePath, out bool isExecutable);
    }
}
