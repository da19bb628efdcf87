/*
 * Runs one scheduled item named on the command line and turns the outcome into the process exit
 * code. It first appends a PowerShell directory, two levels above the agent install path read from
 * the registry, to this process's PSModulePath. It then initialises the agent base and executes
 * and times an InvokeScheduledCommand built from the parsed arguments. Any exception along this
 * path gives exit code 500 instead of 0.
 */
using Elderen.Agent;
using Elderen.Agent.Automation;
using Elderen.Diagnostics;

using Microsoft.Win32;

using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Zendedex.TaskExecutor
{
    class Program
    {
        private const string ItemIdArg = "/ItemId:";
        private const string DebugArg = "/d";

        static void Main(string[] args)
        {
            Guid itemId = Guid.Empty;
            bool debug = false;
            int retCode;

            try
            {
                // If this key is missing, agentKey is null and the next line throws, which ends in
                // the catch with code 500.
                using (var agentKey = Registry.LocalMachine.OpenSubKey($@"Software\Elderen\Agent", false))
                {
                    var regBaseDir = agentKey.GetValue("MsiInstallPath", @"%ProgramFiles%\Delinea\Agents\Agent").ToString();
                    var localPowerShellDirectory = Path.Combine(System.Environment.ExpandEnvironmentVariables(regBaseDir), @"..\..\PowerShell");
                    var psModulePathEnv = Environment.GetEnvironmentVariable("PSModulePath");
                    // When PSModulePath is unset, the result is a leading ';' followed by the
                    // directory; only this process's environment changes.
                    Environment.SetEnvironmentVariable("PSModulePath", psModulePathEnv + ";" + localPowerShellDirectory);
                }

                ElderenAgentBase.EnsureInitialised();

                foreach (var arg in args)
                {
                    // Matching is case-sensitive, unrecognised arguments are ignored, and a
                    // repeated /ItemId keeps the last value.
                    if (arg.StartsWith(ItemIdArg))
                    {
                        if (!Guid.TryParse(arg.Replace(ItemIdArg, ""), out itemId))
                            throw new ArgumentException("ItemId argument is invalid. Should be /ItemId:GUID");
                    }
                    else if (arg.Equals(DebugArg))
                    {
                        debug = true;
                    }
                }

                // itemId is still Guid.Empty here when no /ItemId argument was given.
                if (itemId == Guid.Empty)
                    throw new ArgumentNullException("ItemId", "Task Executor needs to be run with an ItemId. TaskExecutor.exe /ItemId:GUID");

                InvokeScheduledCommand cmd = new InvokeScheduledCommand();
                cmd.ItemId = itemId;
                cmd.LaunchDebugger = debug;

                var sw = new Stopwatch();
                sw.Start();
                cmd.Execute();
                sw.Stop();

                retCode = 0; // success
                Logger.Info(string.Format("Executed scheduled policy {0} in {1} ms", itemId, sw.ElapsedMilliseconds));
            } catch (Exception ex)
            {
                retCode = 500;

                var logMessage = $"Exception caught while processing task: {itemId}";
                Console.WriteLine(logMessage + " - " + ex.Message);
                Logger.Exception(ex, logMessage);
            }

            Thread.Sleep(5000);  // Give thread a chance to write the logs out.
            Environment.Exit(retCode);
        }
    }
}
