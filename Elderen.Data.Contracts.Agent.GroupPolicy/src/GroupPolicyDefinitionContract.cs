/*
 * Carries a PolicyDefinitions value as a serializable client item contract, and raises a change
 * notification named after the property whenever it is assigned.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Data.Contracts.Agent.ClientItems;
using Elderen.Data.Contracts.GroupPolicy;

namespace Elderen.Data.Contracts.Agent.GroupPolicy
{
    [Serializable]
    [Guid("fb479f81-f0f2-4db3-bf78-8de9706ad8cc")]
    [DataContract(Namespace = "http://schemas.elderen.example/dc/Agent/GroupPolicy/")]
    public class GroupPolicyDefinitionContract : BaseClientItemContract
    {
        /// <summary>
        /// Backing field that holds whatever was last assigned, including null.
        /// </summary>
        private PolicyDefinitions _policyDefinitions;

        /// <summary>
        /// A serialized version of the PolicyDefinitions class
        /// </summary>
        [DataMember]
        public PolicyDefinitions PolicyDefinitions
        {
            get { return _policyDefinitions; }           
            // Notifies on every assignment, even when the value is unchanged or null, and passes
            // the literal property name for listeners to match.
            set { _policyDefinitions = value; this.NotifyPropertyChanged("PolicyDefinitions"); }
        }
    }
}
