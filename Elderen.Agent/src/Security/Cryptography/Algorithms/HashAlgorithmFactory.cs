/*
 * Supplies the base hash algorithm factory with every resolved algorithm instance factory and with
 * a configuration derived from the agent settings. With no inventory hash ids configured, the
 * default configuration is used unchanged.
 */
using Elderen.Agent.Configuration;
using Zendedex.Data.Contracts.Agent;
using Zendedex.Logging;
using Zendedex.Security.Cryptography.Algorithms;
using System.Linq;

namespace Elderen.Agent.Security.Cryptography.Algorithms
{
    public sealed class HashAlgorithmFactory : Zendedex.Security.Cryptography.Algorithms.HashAlgorithmFactory
    {
        public HashAlgorithmFactory(Zendedex.IResolver resolver, IAgentConfiguration agentConfig, IApplicationLog log)
            : base(
                () => resolver.ResolveAll<IHashAlgorithmInstanceFactory>(),
                () => {
                    var factoryConfig = new DefaultHashAlgorithmFactoryConfiguration();

                    if (agentConfig.InventoryHashAlgorithmIds?.Count > 0)
                    {
                        var commandConfig = factoryConfig.AlgorithmConfiguration.First(c => c.Purpose == HashAlgorithmPurposes.ServerCommand);
                        var socketConfig = factoryConfig.AlgorithmConfiguration.First(c => c.Purpose == HashAlgorithmPurposes.SocketIdentifier);

                        // The defaults are replaced by three entries: the default ServerCommand
                        // and SocketIdentifier entries plus ClientItemIdentifier using the
                        // configured ids, so any other default purposes are dropped. First throws
                        // if the defaults lack either kept purpose.
                        factoryConfig.AlgorithmConfiguration = new[] { 
                            commandConfig, 
                            socketConfig, 
                            new HashAlgorithmPurposeConfiguration
                            {
                                Purpose = HashAlgorithmPurposes.ClientItemIdentifier,
                                AlgorithmIds = agentConfig.InventoryHashAlgorithmIds
                            }}; 
                    }
                    return factoryConfig;
                }, 
                log)
        {
        }
    }
}
