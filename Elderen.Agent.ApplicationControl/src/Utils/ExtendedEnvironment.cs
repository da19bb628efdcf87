/*
 * Reports the machine's last boot time through a WMI query and total processor usage through a
 * performance counter. The counter is created once in the constructor and shared by every CPU read
 * until Dispose releases it; boot time is queried afresh on each read.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using System.Management;
using Elderen.Agent.Logging;

namespace Elderen.Agent.ApplicationControl.Utils
{
    [Export(typeof(IExtendedEnvironment))]
    public sealed class ExtendedEnvironment : IExtendedEnvironment, IDisposable
    {
        private readonly PerformanceCounter _pc;
        private readonly IApplicationLog _log;

        public DateTimeOffset? LastBootupTime
        {
            get
            {
                using (var searcher = new ManagementObjectSearcher(new SelectQuery("select LastBootUpTime from Win32_OperatingSystem where Primary='true'")))
                {
                    // A failed conversion yields null, which sorts as DateTimeOffset.MinValue, so
                    // the latest valid time comes first; null results only when every conversion
                    // fails or nothing matches.
                    return searcher.Get().OfType<ManagementObject>()
                        .Select(mo => GetLastBootUpTime(mo))
                        .OrderByDescending(mo => mo.GetValueOrDefault()).FirstOrDefault();
                }
            }
        }

        public float CurrentCPUUsage
        {
            get
            {
                // The first read of this rate counter returns 0; later reads measure usage since
                // the previous read.
                return _pc.NextValue();
            }
        }

        public ExtendedEnvironment(IApplicationLog log)
        {
            _log = log ?? throw new ArgumentNullException(nameof(log));
            _pc = new PerformanceCounter("Processor", "% Processor Time", "_Total");
        }

        private DateTimeOffset? GetLastBootUpTime(ManagementObject mo)
        {
            try
            {
                // The property holds a WMI DMTF date string; a missing value or bad format throws,
                // which is logged and turned into null.
                return new DateTimeOffset(ManagementDateTimeConverter.ToDateTime(mo.Properties["LastBootUpTime"].Value.ToString()));
            }
            catch (Exception ex)
            {
                _log.Exception(ex, "Error getting last boot up time from management object.");
                return null;
            }
        }

        public void Dispose()
        {
            _pc.Dispose();
        }
    }
}
