/*
 * Agent type that adds nothing to ElderenAgentBase beyond a public parameterless constructor.
 */
namespace Elderen.Agent
{
 public class ResourceDiscoveryAgent : ElderenAgentBase
	{
		public ResourceDiscoveryAgent() :
			base()
		{
		}
	}
}
