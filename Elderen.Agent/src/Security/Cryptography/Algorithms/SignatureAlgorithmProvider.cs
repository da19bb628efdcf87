/*
 * Provides the signature algorithm provider used by the agent and helpers that choose the signing
 * algorithm and sign serialized contracts. The provider passes every resolved ISignatureAlgorithm
 * to the base with the default configuration.
 */
using Zendedex.Security.Cryptography.Algorithms;
using Elderen.Agent.Configuration;
using Elderen.Extensions;
using System.Linq;
using Zendedex.Data.Contracts.Agent;

namespace Elderen.Agent.Security.Cryptography.Algorithms
{
    public sealed class SignatureAlgorithmProvider : Zendedex.Security.Cryptography.Algorithms.SignatureAlgorithmProvider
    {
        public SignatureAlgorithmProvider(Zendedex.IResolver resolver, Zendedex.Logging.IApplicationLog log)
            : base(() => resolver.ResolveAll<ISignatureAlgorithm>(), new DefaultSignatureAlgorithmProviderConfiguration(), log)
        {
        }
    }

    public static class SignatureAlgorithmProviderExtensions
    {
        public static IXmlSignatureAlgorithm GetDefaultSigningAlgorithm(this ISignatureAlgorithmProvider _this)
        {
            var agentConfig = AgentResolver.Current.Resolve<IAgentConfiguration>();

            // Falls back to the XML RSA-SHA1 id when the agent configuration sets no event
            // signature algorithm.
            var algorithmId = agentConfig.EventSignatureAlgorithmId.HasValue ? 
                agentConfig.EventSignatureAlgorithmId.Value : 
                SignatureAlgorithms.XmlRsaSha1Id;

            // The cast throws if the chosen id maps to an algorithm that is not an XML signature
            // algorithm.
            return (IXmlSignatureAlgorithm)_this.GetAlgorithm(algorithmId);
        }

        public static string SignXmlAndEmbedSignature(this IXmlSignatureAlgorithm _this, Elderen.Security.Cryptography.XmlSigning.ISignableContract xmlEvent, Zendedex.Security.Certificate2 cert)
        {
            // clear signature to avoid re-embedding newly added Guids on loaded or previously signed objects
            xmlEvent.Signature = new Elderen.Serialization.XmlWrapper(null);

            // Serialized after clearing, so the signed XML does not carry a previous signature's
            // content.
            var element = xmlEvent.DataContractSerializeObjectValue();


            var nsMgr = new System.Xml.XmlNamespaceManager(element.OwnerDocument.NameTable);
            nsMgr.AddNamespace("ns", element.NamespaceURI);

            // The search starts at the document root, so the first Signature element in the
            // contract's namespace anywhere in the document is used.
            var signatureElement = element
                .SelectNodes("//ns:Signature", nsMgr).OfType<System.Xml.XmlElement>()
                .FirstOrDefault();

            // hacky - but works for both events and socket connect packets
            if(signatureElement==null)
            {
                // Falls back to the client items namespace; First throws InvalidOperationException
                // if no Signature element exists there either.
                nsMgr.AddNamespace("adcac", "http://schemas.elderen.com/dc/Agent/ClientItems/");
                signatureElement = element
                .SelectNodes("//adcac:Signature", nsMgr).OfType<System.Xml.XmlElement>()
                .First();
            }

            // The signature is written into the located element in place, so OuterXml below
            // returns the signed XML.
            _this.SignXml(element, signatureElement, cert);

            return element.OuterXml;
        }
    }
}
