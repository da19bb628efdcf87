/*
 * Action contract that carries one Question string through data contract serialization and writes
 * no legacy XML of its own.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions
{
    [DataContract(Namespace = "http://schemas.elderen.com/dc/Agent/ApplicationControl/Actions/")]
    [Guid("3ba9c7c1-da36-44a9-8543-323d215343a0")]
    public class CommandLineJustificationContract : ApplicationActionContract
    {
        private string _question;

        /// <summary>
        /// Text to present to the user when the action rule is triggered.
        /// </summary>
        [DataMember]
        public string Question
        {
            get { return _question; }
            // The value is stored before NotifyPropertyChanged runs, so any listener that reads
            // Question sees the new text.
            set { _question = value; NotifyPropertyChanged("Question"); }
        }

        public CommandLineJustificationContract()
        {
        }
    }
}
