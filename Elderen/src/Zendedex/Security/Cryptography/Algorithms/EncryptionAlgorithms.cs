using System;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Fixed identifiers of the built-in encryption algorithms and their families. Ids are matched
    /// against factory ids and stored configuration, so changing one breaks what was stored.
    /// </summary>
    public static class EncryptionAlgorithms
    {
        public static class Symmetric
        {
            public static readonly Guid AESFamilyId = new Guid(@"5c0b2a3e-8f4d-4c61-9a57-3e2f6d1b7a90");
            public static readonly Guid AES128Id = new Guid(@"0e6f3a1d-2b7c-4d58-8e19-4f6a2c3b5d71");
            public static readonly Guid AES192Id = new Guid(@"7a2d5e4f-9c1b-4e36-b0a8-1d3f5c7e9b24");
            public static readonly Guid AES256Id = new Guid(@"c3b1e8d6-4a7f-4f92-8d05-6b2e9a1c3f48");
        }
    }
}
