/*
 * Serializable metering record for one process: a Guid process id (not an operating system pid),
 * the policy and user SID, four long time values and Guid-keyed file hashes.
 */
using System;
using System.Collections.Generic;

namespace Elderen.Agent.ApplicationControl.Models
{
    [Serializable]
    public class ACProcessMeteringInternal
    {
        public Guid ProcessId { get; set; }
        public Guid PolicyId { get; set; }
        public string UserSid { get; set; }
        public long CreateTime { get; set; }
        public long ExitTime { get; set; }
        public long KernelTime { get; set; }
        public long UserTime { get; set; }
        public Dictionary<Guid, string> FileHahes { get; set; }
    }
}
