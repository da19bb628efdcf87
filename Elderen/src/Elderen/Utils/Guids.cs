using System;
using System.Collections.Concurrent;

namespace Elderen.Utils
{
    /// <summary>
    /// Describes the types of pre-defined RFC 4122 history scenarios.
    /// </summary>
    /// <remarks>
    ///     Source 1 - <see href="http://tools.ietf.org/html/rfc4122#section-4.1.1"/><br/>
    ///	    Source 2 - <see href="http://en.wikipedia.org/wiki/Globally_Unique_Identifier"/>
    /// </remarks>
    public enum GuidVariant
    {
        /// <summary>
        /// NCS Backward Compatibility (reserved).
        /// </summary>
        Ncs = 0,

        /// <summary>
        /// <see href="http://tools.ietf.org/html/rfc4122#section-4.1.1">RFC 4122 (current)</see>
        /// </summary>
        Rfc4122 = 1,

        /// <summary>
        /// Microsoft GUID variant.
        /// </summary>
        Microsoft = 2,

        /// <summary>
        /// The future, reserved variant of the GUID spec.
        /// </summary>
        Future = 3
    }

    /// <summary>
    /// Unknown is -1 so that the default 0 is never read as a real version; defined versions run 1
    /// to 5.
    /// </summary>
    public enum GuidVersion
    {
        /// <summary>
        /// Setting <see cref="Version"/> to <see cref="Unknown"/> is the default behavior.
        /// </summary>
        /// <remarks>
        /// This value is not in the spec, but used to define an unset value. The spec as of v1 2006 does not define a '0' value.
        /// </remarks>
        Unknown = -1,

        /// <summary>
        /// TimeBased
        /// </summary>
        TimeBased = 1,

        /// <summary>
        /// DceSecurity
        /// </summary>
        DceSecurity = 2,

        /// <summary>
        /// Md5NameBased
        /// </summary>
        Md5NameBased = 3,

        /// <summary>
        /// RandomNumberBased
        /// </summary>
        RandomNumberBased = 4,

        /// <summary>
        /// Sha1NameBased
        /// </summary>
        Sha1NameBased = 5
    }
}
