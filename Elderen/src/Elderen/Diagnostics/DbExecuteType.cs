/*
 * Lists the kinds of database execution, stored in one byte, with None as zero.
 */
namespace Elderen.Diagnostics
{
    public enum DbExecuteType : byte
    {
        None = 0,
        NonQuery,
        Scalar,
        Reader

    }
}
