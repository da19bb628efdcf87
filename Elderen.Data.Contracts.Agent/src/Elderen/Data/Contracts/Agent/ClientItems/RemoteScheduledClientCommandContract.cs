/*
 * Client item contract describing a client command to run on a schedule: the command identifier,
 * its input parameter values, task settings and a list of triggers. Each setter stores its value
 * and raises a change notification through the base class. Settings and Triggers are left off the
 * wire when null, while the input parameters getter creates an empty collection on demand so
 * callers can add to it without a null check.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Elderen.Parameters;
using Elderen.Serialization;
using Elderen.TaskScheduler;

namespace Elderen.Data.Contracts.Agent.ClientItems
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ClientItems/")]
    [Guid("0bf87d60-424d-4d24-bbc4-f72e6e01511b")]
    [Serializable]
    public class RemoteScheduledClientCommandContract : BaseClientItemContract
    {
        #region Private Fields
        private ParameterValueCollection _inputParameters;
        private Guid _clientCommandId;
        private TaskSettings _settings;
        private ObservableCollection<Trigger> _triggers;

        #endregion Private Fields

        #region Constructors

        public RemoteScheduledClientCommandContract()
            : base()
        { }
        #endregion Constructors

        #region DataContract Properties

        [DataMember]
        public Guid ClientCommandId
        {
            get { return _clientCommandId; }
            set
            {
                _clientCommandId = value;
                NotifyPropertyChanged("ClientCommandId");
            }
        }

        [DataMember]
        public virtual ParameterValueCollection InputParameterValues
        {
            get
            {
                // Creates and stores an empty collection on first read without raising a
                // notification; assigning null and then reading yields a new empty collection.
                if (_inputParameters == null)
                {
                    _inputParameters = new ParameterValueCollection();
                }
                return _inputParameters;
            }
            set
            {
                _inputParameters = value;
                NotifyPropertyChanged("InputParameterValues");
            }
        }

        /// <summary>
        /// EmitDefaultValue = false omits the member from the serialized output while it is null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public TaskSettings Settings
        {
            get { return _settings; }
            set
            {
                _settings = value;
                NotifyPropertyChanged ("Settings");
            }

        }
        /// <summary>
        /// Also omitted when null, and unlike InputParameterValues the getter can return null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        [DynamicKnownType]
        public ObservableCollection<Trigger> Triggers
        {
            get
            {
                return _triggers;
            }
            set
            {
                _triggers = value;
                NotifyPropertyChanged("Triggers");
            }
        }
        #endregion DataContract Properties
    }
}
