/*
 * Defines fixed GUID ids and names for the hash algorithms that the default configuration and
 * HashAlgorithmFactory refer to. Ids and names are kept apart: the factory resolves ids through
 * one table and names, ignoring case, through another.
 */
using System;

namespace Zendedex.Security.Cryptography.Algorithms
{
    public static class HashAlgorithms
    {
        #region Well-known, public identifiers

        /// <summary>
        /// Marked obsolete, yet the default Identification list still names MD5Id and SHA1Id, and
        /// Signing uses SHA1Id as its fallback after SHA256Id.
        /// </summary>
        [Obsolete("Do not use MD5 for any new code.")]
        public static readonly Guid MD5Id = new Guid(@"144dbca2-6f60-4f57-be20-921170055f39");
        [Obsolete("Do not use SHA1 for any new code.")]
        public static readonly Guid SHA1Id = new Guid(@"3bc0e8a0-caa1-40e0-b705-c8d990c0babf");
        /// <summary>
        /// A distinct id from SHA1Id. The default ModificationDetection purpose lists only this id,
        /// and CreateNonSecuritySHA1 tags its wrapper with it.
        /// </summary>
        public static readonly Guid SHA1ForNonSecurityId = new Guid(@"dd308066-16ae-49d8-bb03-9efc409cac9f");
        public static readonly Guid SHA256Id = new Guid(@"1a160ee1-61c1-41f2-8758-a7562e84b358");
        public static readonly Guid SHA384Id = new Guid(@"6acc421a-b43c-48a0-b9ca-d80dd241cf72");
        public static readonly Guid SHA512Id = new Guid(@"43f85437-2e39-4ca5-869d-1853f0698fcb");
        public static readonly Guid AuthenticodeId = new Guid(@"7fe80c46-17b1-44a7-8414-df483b9e7788");
        public static readonly Guid Authenticode2Id = new Guid(@"fbb9149b-5731-499f-8603-22f7871901f9");

        #endregion

        #region Well-known, public names

        [Obsolete("Do not use MD5 for any new code.")]
        public const string MD5Name = "MD5";
        [Obsolete("Do not use SHA1 for any new code.")]
        public const string SHA1Name = "SHA1";
        /// <summary>
        /// The same text that CreateNonSecuritySHA1 passes to its wrapper as the name.
        /// </summary>
        public const string SHA1ForNonSecurityName = "SHA1NonSecurity";
        public const string SHA256Name = "SHA256";
        public const string SHA384Name = "SHA384";
        public const string SHA512Name = "SHA512";
        public const string AuthenticodeName = "Auth";
        public const string Authenticode2Name = "Auth2";

        #endregion
    }
}
