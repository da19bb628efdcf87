using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Management;
using System.Management.Instrumentation;
using Elderen;
using Elderen.Agent;
using Elderen.Agent.Management;

[assembly: WmiConfiguration(ManagementAgent.WmiNamespace, HostingModel = ManagementHostingModel.Decoupled)]

namespace Elderen.Agent.FileInventory.Management
{
    /// <summary>
    /// And instnace of a management agent.
    /// </summary>
	[ManagementEntity(Name = "FileInventoryAgent", Singleton = false)]
	public class FileInventoryManagementAgent : ManagementAgent
	{
        /// <summary>
        /// One shared instance is handed out by every enumeration.
        /// </summary>
        private static FileInventoryManagementAgent _agent;

        /// <summary>
        /// Runs once per process on first use of the type, so WMI access also initialises the agent
        /// environment.
        /// </summary>
        static FileInventoryManagementAgent()
        {
            _agent = new FileInventoryManagementAgent();
            FileInventoryAgent.EnsureInitialised();
        }


        /// <summary>
        /// Enumerate the agents.
        /// </summary>
        /// <returns>The agents.</returns>
        [ManagementEnumerator]
        [Pure]
        public static System.Collections.IEnumerable EnumerateAgent()
        {
            // Always enumerates exactly one agent.
            return new List<FileInventoryManagementAgent>{_agent};
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public FileInventoryManagementAgent()
			: base( typeof( FileInventoryAgent ), false )
		{ }

        /// <summary>
        /// Bind to an agent.
        /// </summary>
        /// <param name="agentName">The name of the agent.</param>
        [ManagementBind]
        public FileInventoryManagementAgent( string agentName )
			: base( typeof( FileInventoryAgent ), false )
		{}

        /// <summary>
        /// Does something.
        /// </summary>
		[ManagementTask]
		public void DoSomething()
		{
		}
    }
}
