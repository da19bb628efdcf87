/*
 * Action holding two strings, ProcessSddl and ThreadSddl, that are serialized through the data
 * contract. Its legacy writer appends one ProcessSecurityDescriptor element holding ProcessSddl
 * after the base output.
 */
using Elderen.Attributes;
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [Guid( "d9a7a7b0-0a15-40f6-ae73-aeb685f104b1" )]
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [AutoRegisterClass( DisplayName = "SetProcessSecurityDescriptorContract")]
    public class SetProcessSecurityDescriptorContract : ApplicationActionContract
    {
        private class XmlConstants
        {
            public const string ProcessSecurityDescriptor = "ProcessSecurityDescriptor";
            public const string ProcessSecurityDescriptorRef = "process_sd";
            public const string ThreadSecurityDescriptor = "ThreadSecurityDescriptor";
            public const string ThreadSecurityDescriptorRef = "thread_sd";
        }

        /// <summary>
        /// Backs ProcessSddl despite its field name.
        /// </summary>
        private string _processSecurityDescriptorId;
        [DataMember ]
        public string ProcessSddl
        {
            get { return _processSecurityDescriptorId; }
            set { _processSecurityDescriptorId = value; NotifyPropertyChanged( "ProcessSddl" ); }
        }

        private string _threadSddl;
        /// <summary>
        /// EmitDefaultValue false omits ThreadSddl from the serialized contract while it is null,
        /// and IsRequired false lets incoming data leave it out.
        /// </summary>
        [DataMember( EmitDefaultValue = false, IsRequired = false )]
        public string ThreadSddl
        {
            get { return _threadSddl; }
            set { _threadSddl = value; NotifyPropertyChanged( "ThreadSddl" ); }
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            base.OnGetLegacyClientXml(xmlWriter);

            // Always written, using a literal element name; a null ProcessSddl gives an empty
            // element.
            xmlWriter.WriteElementString("ProcessSecurityDescriptor", ProcessSddl);
        }

        public SetProcessSecurityDescriptorContract()
        {
        }
    }
}
