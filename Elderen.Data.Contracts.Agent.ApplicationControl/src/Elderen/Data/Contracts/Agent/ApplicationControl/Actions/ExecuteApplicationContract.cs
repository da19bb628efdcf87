/*
 * Action that describes a program to launch: its executable, command line, whether to wait on it,
 * whether to skip token restriction, a session flag and an optional terminate exit code. Each
 * property serializes through the data contract. The legacy writer appends elements for most of
 * them after the base class's own output.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Xml;

namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid( "5f6f25c9-be78-4bae-b978-3a0702aa0c8c" )]
    public class ExecuteApplicationContract : ApplicationActionContract
    {
        /// <summary>
        /// Backs Executable, which is declared further down; _commandline below backs Commandline.
        /// </summary>
        private string _executable;
        [DataMember]
        public string Commandline
        {
            get { return _commandline; }
            set { _commandline = value; NotifyPropertyChanged( "Commandline" ); }
        }

        private string _commandline;
        [DataMember]
        public string Executable
        {
            get { return _executable; }
            set { _executable = value; NotifyPropertyChanged( "Executable" ); }
        }

        private bool _waitOnApplication;
        [DataMember]
        public bool WaitOnApplication
        {
            get { return _waitOnApplication; }
            set{ _waitOnApplication = value; NotifyPropertyChanged( "WaitOnApplication" ); }
        }

        private bool _skipTokenRestriction;
        [DataMember]
        public bool SkipTokenRestriction
        {
            get { return _skipTokenRestriction; }
            set { _skipTokenRestriction = value; NotifyPropertyChanged( "SkipTokenRestriction" ); }
        }

        private bool _adjustSession;
        [DataMember]
        public bool AdjustSession
        {
            get { return _adjustSession; }
            set { _adjustSession = value; NotifyPropertyChanged( "AdjustSession" ); }
        }

        /// <summary>
        /// Null means no exit code was set, and EmitDefaultValue false then leaves the member out
        /// of the serialized contract.
        /// </summary>
        private int? _terminateExitCode;
        [DataMember( EmitDefaultValue = false, IsRequired = false )]
        public int? TerminateExitCode
        {
            get { return _terminateExitCode; }
            set { _terminateExitCode = value; NotifyPropertyChanged( "TerminateExitCode" ); }
        }

        protected override void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
        {
            // Base output comes first, so these elements follow whatever ApplicationActionContract
            // writes.
            base.OnGetLegacyClientXml(xmlWriter);

            // Null and empty strings both skip the element, so this writer never emits an empty
            // executable element.
            if (!String.IsNullOrEmpty(Executable))
            {
                xmlWriter.WriteStartElement(XmlConstants.Executable);
                // CDATA keeps paths that contain ampersands or angle brackets unescaped. Text that
                // contains the CDATA end sequence makes the writer throw.
                xmlWriter.WriteCData(Executable);
                xmlWriter.WriteEndElement();
            }

            if (!String.IsNullOrEmpty(Commandline))
            {
                xmlWriter.WriteStartElement(XmlConstants.Commandline);
                xmlWriter.WriteCData(Commandline);
                xmlWriter.WriteEndElement();
            }
            
            // Always written, as "True" or "False" from bool.ToString.
            xmlWriter.WriteElementString(XmlConstants.WaitOnApplication, WaitOnApplication.ToString());
            xmlWriter.WriteElementString(XmlConstants.SkipTokenRestriction, SkipTokenRestriction.ToString());

            // Only a code that has been set is written; for example, 5 gives
            // <terminateExitCode>5</terminateExitCode>. When the value is null, the element is
            // left out entirely.
            if ( _terminateExitCode.HasValue )
                xmlWriter.WriteElementString( XmlConstants.TerminateExitCode, TerminateExitCode.ToString() );
        }

        /// <summary>
        /// Element names for the legacy writer, kept private to this class.
        /// </summary>
        private class XmlConstants
        {
            public static string Executable { get { return "executable"; } }
            public static string Commandline { get { return "commandline"; } }
            public static string WaitOnApplication { get { return "waitOnApplication"; } }
            public static string SkipTokenRestriction { get { return "skipTokenRestriction"; } }
            public static string AdjustSession { get { return "adjustSession"; } }
            public static string TerminateExitCode { get { return "terminateExitCode"; } }
        }

        public ExecuteApplicationContract()
        {
        }
    }
}
