/*
 * Client item contract holding the identifier of a group policy definition and a collection of
 * parameter values for its settings. Both setters store the value and raise a change notification
 * through the base class's NotifyPropertyChanged.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;

using Elderen.Parameters;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [Guid("fb479f81-f0f2-4db3-bf78-8de9706ad8cc")]
    [Serializable]
    public class GroupPolicySettingsContract : BaseClientItemContract
    {
        #region Private Fields
        /// <summary>
        /// Not created lazily, unlike the input parameters of the scheduled command contract, so
        /// Settings can read as null.
        /// </summary>
        private ParameterValueCollection _settings = null;
        private Guid _groupPolicyDefinitionId;
        #endregion Private Fields

        #region Constructors
        public GroupPolicySettingsContract()
            : base()
        { }
        #endregion Constructors
         
        #region DataContract Properties
        [DataMember]
        public Guid GroupPolicyDefinitionId
        {
            get { return _groupPolicyDefinitionId; }
            set
            {
                // Notified by name; the string must stay equal to the property name for listeners
                // to match it.
                _groupPolicyDefinitionId = value;
                NotifyPropertyChanged("GroupPolicyDefinitionId");
            }
        }

        [DataMember]
        public ParameterValueCollection Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                NotifyPropertyChanged("Settings");
            }
        }
        #endregion DataContract Properties
    }
}
