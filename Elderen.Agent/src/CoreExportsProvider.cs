/*
 * Tells the composition container which concrete types implement which service interfaces in the
 * agent core. It covers environment, task scheduling, XML, data contract serialization, hashing,
 * signatures and certificates. The class is exported as an IExportProvider under the name held in
 * ExportName. Its Exports property yields one ExportedTypeInfo per mapping, made through either
 * Transient or Singleton. Several mappings carry a string key, so that many implementations of one
 * interface, such as hash factories or signature algorithms, can be registered side by side and
 * told apart.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zendedex.ComponentModel.Composition;
using Zendedex.Security;
using Zendedex.Security.Cryptography.Algorithms.Hashes;
using Zendedex.Security.Cryptography.Algorithms.Signatures;
using Zendedex.Serialization;
using Zendedex.Tasks;
using Zendedex.Utils;
using Zendedex.Xml;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Zendedex.Security.Cryptography.Algorithms;
using HashAlgorithmFactory = Elderen.Agent.Security.Cryptography.Algorithms.HashAlgorithmFactory;
using SignatureAlgorithmProvider = Elderen.Agent.Security.Cryptography.Algorithms.SignatureAlgorithmProvider;
using SignatureVerifierProvider = Elderen.Agent.Security.Cryptography.Algorithms.SignatureVerifierProvider;


namespace Elderen.Agent
{
    /// <summary>
    /// The contract name here is a literal equal to ExportName, so a change to one must be made to
    /// the other as well.
    /// </summary>
    [Export("CoreExportsProvider", typeof(IExportProvider))]
    public sealed class CoreExportsProvider : IExportProvider
    {
        public const string ExportName = "CoreExportsProvider";

        /// <summary>
        /// This getter is an iterator: none of these calls run until the sequence is enumerated,
        /// and each enumeration runs all of them again in this order.
        /// </summary>
        public IEnumerable<ExportedTypeInfo> Exports
        {
            get
            {
                yield return ExportedTypeInfo.Transient<EnvironmentProvider, IEnvironmentProvider>();
                yield return ExportedTypeInfo.Transient<TaskSchedulerProvider, ITaskSchedulerProvider>();
                yield return ExportedTypeInfo.Transient<XmlDocumentFactory, IXmlDocumentFactory>();
                yield return ExportedTypeInfo.Transient<DataContractSerializerImpl, IDataContractSerializer>();
              
                // Each hash factory is keyed by the string form of its own _Id, so one
                // IHashAlgorithmInstanceFactory can be chosen by algorithm id from the several
                // listed here.
                yield return ExportedTypeInfo.Transient<MD5HashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(MD5HashAlgorithmInstanceFactory._Id.ToString());
                yield return ExportedTypeInfo.Transient<SHA1HashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(SHA1HashAlgorithmInstanceFactory._Id.ToString());
                yield return ExportedTypeInfo.Transient<SHA1ForNonSecurityHashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(SHA1ForNonSecurityHashAlgorithmInstanceFactory._Id.ToString());
                yield return ExportedTypeInfo.Transient<SHA256HashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(SHA256HashAlgorithmInstanceFactory._Id.ToString());
                yield return ExportedTypeInfo.Transient<SHA384HashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(SHA384HashAlgorithmInstanceFactory._Id.ToString());
                yield return ExportedTypeInfo.Transient<SHA512HashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(SHA512HashAlgorithmInstanceFactory._Id.ToString());
                // The two Authenticode factories take their keys from HashAlgorithms rather than
                // from an _Id field on the factory type.
                yield return ExportedTypeInfo.Transient<AuthenticodeHashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(HashAlgorithms.AuthenticodeId.ToString());
                yield return ExportedTypeInfo.Transient<Authenticode2HashAlgorithmInstanceFactory, IHashAlgorithmInstanceFactory>(HashAlgorithms.Authenticode2Id.ToString());
                yield return ExportedTypeInfo.Transient<DefaultHashAlgorithmFactoryConfiguration, IHashAlgorithmFactoryConfiguration>();
                // HashAlgorithmFactory is the one hash export made through Singleton; the instance
                // factories and the configuration above all go through Transient.
                yield return ExportedTypeInfo.Singleton<HashAlgorithmFactory, IHashAlgorithmFactory>();


                // XML signature algorithms are keyed by their XML-DSig algorithm URIs, the values
                // that appear in a signature's SignatureMethod Algorithm attribute.
                yield return ExportedTypeInfo.Transient<RsaSha1XmlSignatureAlgorithm, ISignatureAlgorithm>("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
                yield return ExportedTypeInfo.Transient<RsaSha256XmlSignatureAlgorithm, ISignatureAlgorithm>("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
                yield return ExportedTypeInfo.Transient<RsaSha384XmlSignatureAlgorithm, ISignatureAlgorithm>("http://www.w3.org/2001/04/xmldsig-more#rsa-sha384");
                yield return ExportedTypeInfo.Transient<RsaSha512XmlSignatureAlgorithm, ISignatureAlgorithm>("http://www.w3.org/2001/04/xmldsig-more#rsa-sha512");
                // CMS signature algorithms are keyed by RSA-with-hash algorithm names instead of
                // URIs, so each RSA and hash pairing has one entry per signature format.
                yield return ExportedTypeInfo.Transient<RsaSha1CmsSignatureAlgorithm, ISignatureAlgorithm>("sha1WithRSAEncryption");
                yield return ExportedTypeInfo.Transient<RsaSha256CmsSignatureAlgorithm, ISignatureAlgorithm>("sha256WithRSAEncryption");
                yield return ExportedTypeInfo.Transient<RsaSha384CmsSignatureAlgorithm, ISignatureAlgorithm>("sha384WithRSAEncryption");
                yield return ExportedTypeInfo.Transient<RsaSha512CmsSignatureAlgorithm, ISignatureAlgorithm>("sha512WithRSAEncryption");
                // The verifiers get plain string keys, one for the XML format and one for CMS.
                yield return ExportedTypeInfo.Transient<XmlSignatureVerifier, ISignatureVerifier>("XmlVerifier");
                yield return ExportedTypeInfo.Transient<CmsSignatureVerifier, ISignatureVerifier>("CmsVerifier");
                yield return ExportedTypeInfo.Transient<DefaultSignatureAlgorithmProviderConfiguration, ISignatureAlgorithmProviderConfiguration>();
                // Both providers are registered through Singleton, while the default algorithm
                // provider configuration just above is Transient.
                yield return ExportedTypeInfo.Singleton<SignatureAlgorithmProvider, ISignatureAlgorithmProvider>();
                yield return ExportedTypeInfo.Singleton<SignatureVerifierProvider, ISignatureVerifierProvider>();
              
                yield return ExportedTypeInfo.Singleton<ClientItemSignatureVerifier, IClientItemSignatureVerifier>();

                // The certificate factories close the list, and neither has a key.
                yield return ExportedTypeInfo.Transient<CertificateStoreFactory, ICertificateStoreFactory>();
                yield return ExportedTypeInfo.Transient<Certificate2Factory, ICertificate2Factory>();
            }
        }
    }
}
