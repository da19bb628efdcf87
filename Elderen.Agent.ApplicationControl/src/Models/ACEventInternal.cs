/*
 * Serializable record of an application-control event: when actions were applied, the file and its
 * arguments, the policy, the user SID, and Guid-keyed hash maps for the file, a secondary file and
 * the parent.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Agent.ApplicationControl.Models
{
    [Serializable]
    public class ACEventInternal
    {
        public ACEventInternal() { }

        public DateTimeOffset ActionsAppliedUTC { get; set; }

        public string Arguments { get; set; }

        public string FilePath { get; set; }

        public Guid PolicyId { get; set; }

        public string UserSid { get; set; }

        public Dictionary<Guid, string> FileHahes { get; set; }
        
        public Dictionary<Guid, string> SecondaryFileHahes { get; set; }
        
        public Dictionary<Guid, string> ParentFileHahes { get; set; }
    }
}
