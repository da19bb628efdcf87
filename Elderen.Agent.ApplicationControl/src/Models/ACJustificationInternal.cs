/*
 * Event record plus the user's justification text. LocalAcsControlIpc.RecordJustifcation hands it
 * to ApplicationControlConfiguration.RecordUserJustification.
 */
using System;

namespace Elderen.Agent.ApplicationControl.Models
{
    [Serializable]
    public class ACJustificationInternal : ACEventInternal
    {
        public ACJustificationInternal() { }
        public string Justification { get; set; }
    }
}
