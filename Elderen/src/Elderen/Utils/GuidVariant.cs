/*
 * Variant codes of a Guid; GetVariant casts the top two bits of byte 8 to this type.
 */
namespace Elderen.Utils
{
    public enum GuidVariant
    {
        NCS = 0,

        DCE = 2,

        Microsoft = 6,

        Reserved = 7
    }
}
