/*
 * Signs each client item whose inner contract is a custom XAML execution action or an advanced
 * display message with the agent certificate. The signed XML is then stored through the storage
 * service under the item id.
 */
using Zendedex.Logging;
using Zendedex.Security.Cryptography.Algorithms;
using Elderen.Agent.Management;
using Elderen.Agent.Security.Cryptography.Algorithms;
using Elderen.Data.Contracts.Agent.ApplicationControl.Actions;
using Elderen.Data.Contracts.Agent.ClientItems;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Zendedex.Security;

namespace Elderen.Agent.ApplicationControl
{
    [Export(typeof(IDisplayXamlActionProcessor))]
    public sealed class DisplayXamlActionProcessor : IDisplayXamlActionProcessor
    {
        private readonly IDisplayXamlActionProcessorStorage _storage;
        private readonly ISignatureAlgorithmProvider _signatureAlgorithmProvider;
        private readonly IApplicationLog _log;

        public DisplayXamlActionProcessor(
            IDisplayXamlActionProcessorStorage storage,
            ISignatureAlgorithmProvider signatureAlgorithmProvider,
            IApplicationLog log)
        {
            // A null dependency is rejected at construction, so the methods can use the fields
            // without checks.
            _storage = storage ?? throw new ArgumentNullException(nameof(storage));
            _signatureAlgorithmProvider = signatureAlgorithmProvider ?? throw new ArgumentNullException(nameof(signatureAlgorithmProvider));
            _log = log ?? throw new ArgumentNullException(nameof(log));
        }

        public void SaveDisplayXamlActions(IEnumerable<ClientItem> clientItems)
        {
            // The certificate is loaded once, before the loop; if that fails, the exception leaves
            // the method and nothing is saved.
            Certificate2 signingCertificate = new Certificate2(CoreManagementAgent.GetCertificate());

            foreach (var item in clientItems)
            {
                // Each item has its own try, so one failed signing or save is logged and the
                // remaining items are still processed.
                try
                {
                    var xaml = item.InnerContract as CustomXamlExecutionActionContract;
                    if (xaml != null)
                    {
                        string signedXml = _signatureAlgorithmProvider.GetDefaultSigningAlgorithm().SignXmlAndEmbedSignature(xaml, signingCertificate);
                        _storage.SaveDisplayXamlAction(item.ItemId, signedXml);
                    }
                    // Both type checks always run; if a contract matched both, the second save
                    // would replace the first under the same item id.
                    DisplayAdvancedMessageContract model = item.InnerContract as DisplayAdvancedMessageContract;
                    if (model != null)
                    {
                        string signedXml = _signatureAlgorithmProvider.GetDefaultSigningAlgorithm().SignXmlAndEmbedSignature(model, signingCertificate);
                        _storage.SaveDisplayXamlAction(item.ItemId, signedXml);
                    }

                }
                catch(Exception ex)
                {
                    _log.Exception(ex, $"Error processing updated action {item.ItemId}.");
                }
            }
        }
    }
}
