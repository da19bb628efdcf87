/*
 * Decides whether a client item's XML is accepted, by checking its signatures against the server
 * certificates and then applying the RequireSignedClientItems policy. Both the certificate list
 * and the XML verifier are built lazily on first use. Reload replaces both lazies so that the next
 * check rebuilds them. IsValidClientItem calls ValidateClientItemSignature, which reports three
 * outcomes: valid, signature present but not valid, or verification aborted by an exception. It
 * then maps each outcome to true or false.
 */
using Elderen.Agent.Configuration;
using Elderen.Agent.Management;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Immutable;
using System.Data.SQLite;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Zendedex.Data.Contracts.Agent;
using Zendedex.Logging;
using Zendedex.Security;
using Zendedex.Security.Cryptography.Algorithms;


namespace Elderen.Agent.Security.Cryptography.Algorithms
{
    public sealed class ClientItemSignatureVerifier : IClientItemSignatureVerifier
    {
        private SafeLazy<IImmutableList<ICertificate2>> _certs;

        private SafeLazy<IXmlSignatureVerifier> _xmlSignatureVerifier;

        private readonly IApplicationLog _log;

        private readonly IAgentCertificateManager _certMgr;

        public ClientItemSignatureVerifier(
            IApplicationLog log, 
            IAgentCertificateManager certMgr)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _certMgr = certMgr ?? throw new ArgumentNullException(nameof(certMgr));

            _certs = new SafeLazy<IImmutableList<ICertificate2>>(_certMgr.LoadServerCertificates);
            _xmlSignatureVerifier = new SafeLazy<IXmlSignatureVerifier>(LoadSignatureVerifier);
        }

        /// <summary>
        /// Registers on a fresh service collection a SignatureAlgorithmProvider limited to the
        /// configured algorithm ids, when the agent configuration lists any. It then builds that
        /// collection and takes the keyed "XmlVerifier" service. The scope is used only to read the
        /// configuration and the registered algorithms.
        /// </summary>
        private IXmlSignatureVerifier LoadSignatureVerifier()
        {
            IXmlSignatureVerifier verifier;
            using (var scope = AgentResolver.Current.GetServiceProvider().CreateScope())
            {
                var serviceCollection = AgentResolver.Current.GetNewServiceCollection();

                if (serviceCollection == null)
                {
                    // This throws when the lazy value is first read, inside
                    // ValidateClientItemSignature's try, so it is caught there and reported as
                    // failedWithException.
                    throw new InvalidOperationException("Cannot load client item signature verifier: AgentResolver was initialized without a service collection. Pass the HostApplicationBuilder.Services as the second argument to AgentResolver.Initialize.");
                }

                var agentConfig = scope.ServiceProvider.GetService<IAgentConfiguration>();

                if (agentConfig != null)
                {
                    if (agentConfig.AllowedClientItemSignatureAlgorithmIds?.Count > 0)
                    {
                        var allAlgorithms = scope.ServiceProvider.GetServices<ISignatureAlgorithm>();
                        // A deferred filter: the algorithms are matched against the allowed ids
                        // whenever the provider calls the factory lambda.
                        var algorithmsForUse = allAlgorithms.Where(alg => agentConfig.AllowedClientItemSignatureAlgorithmIds.Contains(alg.Id));

                        var algorithmProvider = new Zendedex.Security.Cryptography.Algorithms.SignatureAlgorithmProvider(
                            () => algorithmsForUse,
                            new DefaultSignatureAlgorithmProviderConfiguration(),
                            _log);

                        serviceCollection.AddSingleton<ISignatureAlgorithmProvider>(algorithmProvider);
                    }
                }

                // If the keyed service is missing, the cast yields null, and the later Verify call
                // throws inside the caught block.
                verifier = (IXmlSignatureVerifier)serviceCollection.BuildServiceProvider().GetKeyedService<ISignatureVerifier>("XmlVerifier");
            }
            return verifier;
        }

        public void Reload()
        {
            _certs = new SafeLazy<IImmutableList<ICertificate2>>(_certMgr.LoadServerCertificates);
            _xmlSignatureVerifier = new SafeLazy<IXmlSignatureVerifier>(LoadSignatureVerifier);
        }

        /// <summary>
        /// Outcomes: a valid signature returns true; an aborted check or an unsigned item returns
        /// true unless RequireSignedClientItems is set; a present but failing signature always
        /// returns false. For example, an unsigned item with the policy set is rejected.
        /// </summary>
        public bool IsValidClientItem(Guid itemId, string strXml, string detachedSignaturesXml = null)
        {
            bool isPresent;
            bool failedWithException;
            if (ValidateClientItemSignature(itemId, strXml, detachedSignaturesXml, out isPresent, out failedWithException)) return true;

            if (failedWithException)
            {
                // If verification could not complete (e.g. certificate is unusable for hash check),
                // treat as unsigned and apply the same policy as unsigned items.
                if (CoreManagementAgent.GetRequireSignedClientItems())
                {
                    _log.Error("Client item {0} signature could not be verified and RequireSignedClientItems is set; treating as invalid.", itemId);
                    return false;
                }

                return true;
            }

            if (isPresent)
            {
                _log.Error("Client item {0} is signed and failed the signature check.", itemId);
                return false;
            }

            if (CoreManagementAgent.GetRequireSignedClientItems())
            {
                _log.Error("Client item {0} is not signed and RequireSignedClientItems is set.", itemId);
                return false;
            }

            return true;
        }


        private bool ValidateClientItemSignature(Guid itemId, string xml, string detachedSignatures, out bool isPresent, out bool failedWithException)
        {
            failedWithException = false;

            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);
                var rootElement = xmlDoc.DocumentElement;


                // The embedded signature is tried first; detached signatures are consulted only
                // when it is not valid.
                var result = _xmlSignatureVerifier.Value.Verify(rootElement, _certs.Value);

                if (!result.Valid && detachedSignatures != null)
                {
                    try
                    {
                        var detachedSigDoc = new XmlDocument();
                        detachedSigDoc.LoadXml(detachedSignatures);
                        // Each child element's inner text is parsed as a separate signature
                        // document and checked against the item's root element, stopping at the
                        // first valid one.
                        foreach (var signature in detachedSigDoc.DocumentElement.ChildNodes)
                        {
                            var sigDoc = new XmlDocument();
                            // A child that is not an element throws an InvalidCastException here;
                            // the catch below ends the loop and keeps the last result.
                            sigDoc.LoadXml(((System.Xml.XmlElement)signature).InnerText);
                            result = _xmlSignatureVerifier.Value.VerifyXml(sigDoc.DocumentElement, rootElement, _certs.Value);

                            if(result.Valid)
                            {
                                break;
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        _log.Exception(ex, "Failure while verifying detached signatures");
                    }
                }

                // After detached attempts, Found reflects the last signature checked, not the
                // embedded one.
                isPresent = result.Found;

                if (result.VerificationException != null)
                {
                    // Logged only; a verification exception does not change the returned validity.
                    _log.Exception(result.VerificationException, $"Failed to verify client item. Verify client items are signed by an allowed algorithm.");
                }

                return result.Valid;
            }
            catch (Exception e)
            {
                _log.Exception(e, $"Error validating client item signature for {itemId}");
                // Parse errors and verifier construction failures land here; isPresent is forced
                // to false below.
                failedWithException = true;
            }

            isPresent = false;
            return false;
        }
    }
}
