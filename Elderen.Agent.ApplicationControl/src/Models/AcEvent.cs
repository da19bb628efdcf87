/*
 * Builds the data-contract event sent for a process decision from EventProperties. Ids become
 * strings and time becomes milliseconds since EPOCH. It also builds a readable message and flat
 * string dictionaries for the process, its parent and a secondary file, with hashes turned from
 * base64 into lowercase hex.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Elderen.Agent.ApplicationControl.Interop;

namespace Elderen.Agent.ApplicationControl.Models
{
    [DataContract]
    public class ACEvent
    {
        /// <summary>
        /// DateTime(1970,1,1) has Kind Unspecified; it is subtracted from DateTime.UtcNow, so event
        /// times are milliseconds since the Unix epoch in UTC.
        /// </summary>
        public static DateTime EPOCH = new DateTime(1970, 1, 1);

        [DataMember(Name = "server")]
        public string Server { get; set; }

        [DataMember(Name = "agent")]
        public string Agent { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Holds the milliseconds truncated to a whole number, while Id keeps the unrounded double.
        /// </summary>
        [DataMember(Name = "time")]
        public long Time { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "hostname")]
        public string Hostname { get; set; }

        [DataMember(Name = "policyid")]
        public string PolicyId { get; set; }

        [DataMember(Name = "policyname")]
        public string PolicyName { get; set; }

        [DataMember(Name = "processInfo")]
        public Dictionary<string, string> ProcessInfo { get; set; }

        [DataMember(Name = "parentProcessInfo")]
        public Dictionary<string, string> ParentProcessInfo { get; set; }

        [DataMember(Name = "secondaryFileName")]
        public string SecondaryFileName { get; set; }

        [DataMember(Name = "secondaryFileHashes")]
        public Dictionary<string, string> SecondaryFileHashes { get; set; }

        public ACEvent(Guid serverId, Guid agentId, string hostname, int evtId, EventProperties evt)
        {
            var time = GetEventTime();

            Server = serverId.ToString();
            Agent = agentId.ToString();
            Hostname = hostname;
            PolicyId = evt.PolicyId;
            // The time is formatted as a double under the current culture, so it can carry a
            // fraction. For example, time 1234.5 and evtId 7 give "<agentId>-1234.5-7".
            Id = string.Format("{0}-{1}-{2}", agentId, time, evtId);
            Time = (long) time;

            var processtype = (evt.InteractiveProcess) ? "interactive" : "non-interactive";
            // The message form depends on whether PolicyId is null or empty. Only the policy form
            // includes the command line, filter name and via-process id.
            var processMessage = !string.IsNullOrEmpty(evt.PolicyId)
                ? string.Format("Policy {0} applies to {1} process {2} ({3}) ({4}) via filter {5} via process {6}", evt.PolicyId, processtype, evt.ProcInfo.ProcessId, evt.ProcInfo.FilePath, evt.ProcInfo.Commandline, evt.PolicyFilterName, evt.ViaProcessId)
                : string.Format("No policies apply to {0} process {1} ({2})", processtype, evt.ProcInfo.ProcessId, evt.ProcInfo.FilePath);
            Message = processMessage;

            ProcessInfo = ConvertProcInfo(evt.ProcInfo);
            ParentProcessInfo = ConvertProcInfo(evt.ParentProcInfo);

            SecondaryFileName = evt.SecondaryFileName;
            // A fresh dictionary is needed because AddHashes uses Add. The result always holds
            // seven hash keys, with "" for any missing hash.
            SecondaryFileHashes = new Dictionary<string, string>();
            AddHashes(SecondaryFileHashes, evt.SecondaryFileHashes);
        }

        public static double GetEventTime()
        {
            return (DateTime.UtcNow - EPOCH).TotalMilliseconds;
        }

        /// <summary>
        /// Produces the keys pid, file, args and the seven hash keys. A null path or command line
        /// becomes "", so every key is present.
        /// </summary>
        public static Dictionary<string, string> ConvertProcInfo(ProcessInfo procInfo)
        {
            var processPropertyDict = new Dictionary<string, string>();
            processPropertyDict.Add("pid", string.Format("{0}", procInfo.ProcessId));
            processPropertyDict.Add("file", procInfo.FilePath ?? "");
            processPropertyDict.Add("args", procInfo.Commandline ?? "");
            AddHashes(processPropertyDict, procInfo.FileHashes);
            return processPropertyDict;
        }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so the dictionary passed in must not already
        /// hold these names. Both callers pass newly built dictionaries.
        /// </summary>
        static void AddHashes(Dictionary<string, string> dict, Hashes hashes)
        {
            dict.Add("md5", HexStringFromBase64(hashes.Md5) ?? "");
            dict.Add("sha1", HexStringFromBase64(hashes.Sha1) ?? "");
            dict.Add("sha256", HexStringFromBase64(hashes.Sha256) ?? "");
            dict.Add("sha384", HexStringFromBase64(hashes.Sha384) ?? "");
            dict.Add("sha512", HexStringFromBase64(hashes.Sha512) ?? "");
            dict.Add("authenticode", HexStringFromBase64(hashes.Authenticode) ?? "");
            dict.Add("authenticode2", HexStringFromBase64(hashes.Authenticode2) ?? "");
        }

        static string HexStringFromBase64(string base64)
        {
            if (!string.IsNullOrEmpty(base64))
            {
                // For example, "AQL/" decodes to bytes 01 02 FF. BitConverter gives "01-02-FF",
                // which becomes "0102ff". Input that is not valid base64 throws FormatException,
                // which is not caught here.
                return BitConverter.ToString(Convert.FromBase64String(base64)).Replace("-", "").ToLower();
            }
            return null;
        }
    }
}
