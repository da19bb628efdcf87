/*
 * Maps hash and signature algorithm names to fixed Guid identifiers. The nested Hash class holds
 * each hash id twice: once as a const string, which can be used in attribute arguments and switch
 * labels, and once as a Guid property that parses that string on each read. The outer Hash_
 * properties forward to those properties, so both paths give equal values.
 */
using System;

namespace Elderen.Data.Contracts.Agent.Constants
{
    public class AlgorithmResources
    {
        /// <summary>
        /// Forwards to Hash.Sha1Id, so a change to the Hash constant also reaches this property.
        /// </summary>
        public static Guid Hash_SHA1 => Hash.Sha1Id;
        
        public static Guid Hash_MD5 => Hash.Md5Id;

        public static Guid Hash_SHA256 => Hash.Sha256Id;

        public static Guid Hash_SHA512 => Hash.Sha512Id;
        
        public class Hash
        {
            public const string Sha1 = "3bc0e8a0-caa1-40e0-b705-c8d990c0babf";
            public const string Md5 = "144dbca2-6f60-4f57-be20-921170055f39";
            public const string Sha256 = "1a160ee1-61c1-41f2-8758-a7562e84b358";
            public const string Sha384 = "6acc421a-b43c-48a0-b9ca-d80dd241cf72";
            public const string Sha512 = "43f85437-2e39-4ca5-869d-1853f0698fcb";
            public const string Authenticode = "7fe80c46-17b1-44a7-8414-df483b9e7788";
            public const string Authenticode2 = "fbb9149b-5731-499f-8603-22f7871901f9";

            public static Guid Sha1Id => new Guid(Sha1);

            public static Guid Md5Id => new Guid(Md5);

            public static Guid Sha256Id => new Guid(Sha256);

            public static Guid Sha384Id => new Guid(Sha384);

            public static Guid Sha512Id => new Guid(Sha512);

            public static Guid AuthenticodeId => new Guid(Authenticode);

            public static Guid Authenticode2Id => new Guid(Authenticode2);
        }

        /// <summary>
        /// Built from its own literal rather than from a string constant, so no const form exists
        /// for use in an attribute or a switch.
        /// </summary>
        public static Guid Sig_RSA => new Guid("c36bc09f-1d7e-4cae-bfad-8677ee67834f");
    }
}
