using Microsoft.Win32;

using System;
using System.Diagnostics;
using System.Threading;

namespace Elderen.Debug
{
    /// <summary>
    ///     <p>Handles debugger during Elderen load (e.g. when a service starts). This utility class must be ported to every
    ///     Elderen component that requires debugging support.</p>
    /// </summary>
    public static class DebugUtil
    {
        /// <summary>
        ///     <p>Waits for the debugger to be attached to the component.</p>
        /// </summary>
        /// <param name="RegKeyNameW4DbgIn">Name of the registration key for this component.</param>
        /// <param name="RegValueNameW4DbgIn">Name of the registration value for this component.</param>
        /// <param name="PollingIntervalMSIn">Interval, in milliseconds, to poll for the debugger. Minimum value is 100.</param>
        /// <returns><b>true</b> if the wait succeeds, <b>false</b> if otherwise.</returns>
        /// <remarks>
        ///     If this call fails (returns <b>false</b>), the component must continue to initialize (i.e. not exit).
        /// </remarks>
        public static bool WaitForDebuggerToAttach(string RegKeyNameW4DbgIn, string RegValueNameW4DbgIn, int PollingIntervalMSIn = 100)
        {
            // Empty or blank names mean no value can be looked up, so the wait is skipped and the
            // caller keeps initialising.
            if (string.IsNullOrEmpty(RegKeyNameW4DbgIn) || string.IsNullOrWhiteSpace(RegKeyNameW4DbgIn))
            {
                return false;
            }

            if (string.IsNullOrEmpty(RegValueNameW4DbgIn) || string.IsNullOrWhiteSpace(RegValueNameW4DbgIn))
            {
                return false;
            }

            RegistryKey BaseRegistryKey = null,
                        RegistryKey = null;

            var TimeoutMS = 0;

            // Attempt to retrieve the timeout value from the registry. If it exists, we are going to use it in the
            // wait loop below. If it is not defined, we return immediately.
            try
            {
                // A 64-bit process reads the native view; a 32-bit process reads the 32-bit
                // (WOW6432Node) view.
                BaseRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, (Environment.Is64BitProcess ? RegistryView.Default : RegistryView.Registry32));
                if (BaseRegistryKey != null)
                {
                    RegistryKey = BaseRegistryKey.OpenSubKey(RegKeyNameW4DbgIn);
                    if (RegistryKey != null)
                    {
                        var RegValue = RegistryKey.GetValue(RegValueNameW4DbgIn);
                        // Only a DWORD is honoured; any other kind leaves the timeout at 0, so no
                        // wait happens.
                        if ((RegValue != null) && (RegistryKey.GetValueKind(RegValueNameW4DbgIn) == RegistryValueKind.DWord))
                        {
                            // A DWORD comes back as a boxed int, so 0xFFFFFFFF reads as -1, which
                            // the overload treats as an endless wait.
                            TimeoutMS = (int)RegValue;
                        }
                    }
                }
            } catch
            {
                // Any registry failure, such as access denied, is reported as false rather than
                // thrown, so the component carries on.
                return false;
            } finally
            {
                if (RegistryKey != null)
                {
                    RegistryKey.Dispose();
                }

                if (BaseRegistryKey != null)
                {
                    BaseRegistryKey.Dispose();
                }
            }

            // A missing or zero value means nobody asked for a debugger.
            if (TimeoutMS != 0)
            {
                return WaitForDebuggerToAttach(TimeoutMS, PollingIntervalMSIn);
            }

            return false;
        } /* WaitForDebuggerToAttach() */

        /// <summary>
        ///     <p>Waits for the debugger to be attached to the component.</p>
        /// </summary>
        /// <param name="TimeoutMSIn">Number, in milliseconds, to wait for the debugger to attach. Can be -1 to wait indefinitely.</param>
        /// <param name="PollingIntervalMSIn">Interval, in milliseconds, to poll for the debugger. Minimum value is 100.</param>
        /// <returns><b>true</b> if the wait succeeds, <b>false</b> if otherwise.</returns>
        /// <remarks>
        ///     If this call fails (returns <b>false</b>), the component must continue to initialize (i.e. not exit).
        /// </remarks>
        public static bool WaitForDebuggerToAttach(int TimeoutMSIn, int PollingIntervalMSIn = 100)
        {
            // Zero and negatives other than -1 are rejected; -1 is the only endless wait.
            if ((TimeoutMSIn <= 0) && (TimeoutMSIn != -1))
            {
                return false;
            }

            if (PollingIntervalMSIn < 100)
            {
                PollingIntervalMSIn = 100;
            }

            // A polling interval longer than the timeout would overshoot it, so it drops back to
            // 100. For example, timeout 50 with polling 500 polls every 100 ms.
            if ((PollingIntervalMSIn > TimeoutMSIn) && (TimeoutMSIn != -1))
            {
                PollingIntervalMSIn = 100;
            }

            try
            {
                var Watcher = Stopwatch.StartNew();
                while (!Debugger.IsAttached)
                {
                    Thread.Sleep(PollingIntervalMSIn);
                    // The elapsed time is checked only after each sleep, so the wait can run up to
                    // one interval past the timeout.
                    if ((TimeoutMSIn > 0) && (Watcher.ElapsedMilliseconds > TimeoutMSIn))
                    {
                        return false;
                    }
                }

                // This stops the attached debugger right here, before the component goes on.
                Debugger.Break();
            }
            catch
            {
                return false;
            }

            return true;
        } /* WaitForDebuggerToAttach() */
    } /* class DebugUtil */
}
