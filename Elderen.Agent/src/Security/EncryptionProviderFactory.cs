/*
 * Maps an encryption provider id to the provider exported under that id's string form, which is
 * lowercase and hyphenated like the Export names on the providers.
 */
using System;
using System.ComponentModel.Composition;
using Zendedex;
using Zendedex.Security;

namespace Elderen.Agent.Security
{
    [Export(typeof(IEncryptionProviderFactory))]
    public sealed class EncryptionProviderFactory : IEncryptionProviderFactory
    {
        private readonly IResolver _resolver;

        public EncryptionProviderFactory(IResolver resolver)
        {
            _resolver = resolver;
        }

        public IEncryptionProvider Create(Guid id)
        {
            return _resolver.Resolve<IEncryptionProvider>(id.ToString());
        }
    }
}
