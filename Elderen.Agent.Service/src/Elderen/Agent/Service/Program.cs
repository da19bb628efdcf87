/*
 * Either installs or uninstalls this assembly, or hosts the agent service. Arguments become flags
 * first. Without an install flag, each definition from GetServices becomes a ServiceAppDomain.
 * Console mode starts and stops those directly around key presses. Otherwise they go to
 * ServiceBase.Run, while a registry watcher recycles them whenever the agents key changes. A
 * shared event, set once Run returns, tells the watcher callback that shutdown has begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO.Pipes;
using System.Reflection;
using System.Runtime.Remoting;
using System.ServiceProcess;
using System.Threading;
using Elderen.Diagnostics;
using Elderen.ServiceProcess;
using Elderen.Win32;

namespace Elderen.Agent.Service
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			bool install = false;
			bool install_ams = false;
			bool uninstall = false;
			bool isConsole = false;
			bool notAsync = false;

			try
			{
				foreach (string arg in args)
				{
					switch (arg)
					{
						 case "-i":
						 case "-install":
							  install = true;
							  break;
						 case "-u":
						 case "-uninstall":
							  uninstall = true;
							  break;
						 case "-c":
						 case "-console":
							  isConsole = true;
							  break;
						 case "-na":
							 notAsync = true;
							 break;
						 // Unknown arguments are reported but do not stop startup, and the full
						 // argument array is still passed on to Install and ConsoleStart.
						 default:
							  Console.Error.WriteLine("Argument not expected: " + arg);
							  break;
					}
				}

				// Uninstall is checked first, so passing both -i and -u only uninstalls.
				if (uninstall)
				{
					Install(true, args);
				}
				else if (install)
				{
					Install(false, args);
				}
				else
				{
					if (isConsole)
					{
						 Console.WriteLine("Press any key to start...");
						 Console.ReadKey(true);
						 // Breaks into an attached debugger before any service is created.
						 Debugger.Break();
					}

				    List<ServiceAppDomain> services = new List<ServiceAppDomain>();
					foreach (Tuple<string, string, string> serviceDefinition in GetServices())
					{
					    // Every service gets its own app domain (createAppDomain is true), and -na
					    // makes its start run synchronously inside OnStart.
					    ServiceAppDomain serviceSetup = new ServiceAppDomain(serviceDefinition.Item1, serviceDefinition.Item2, serviceDefinition.Item3, true, notAsync);
					    services.Add(serviceSetup);
					}

					if (isConsole)
					{
					    foreach (ServiceAppDomain service in services)
					    {
					        service.ConsoleStart(args);
					    }

						Console.WriteLine("System running; press any key to stop");
						Console.ReadKey(true);
						// Stop errors are swallowed per service, so one failed or already unloaded
						// domain does not keep the others from stopping.
						foreach (ServiceAppDomain service in services)
					    {
					        try
					        {
					            service.ConsoleStop();
					        } catch (RemotingException)
					        {
					            // Disconnected... it already stopped
					        } catch (Exception)
					        {
					            // some other issue...
					        }
					    }
						Console.WriteLine("System stopped");
					}
					else
					{
                        // Set after ServiceBase.Run returns; the watcher callback checks it after
                        // its delay so that services are not recycled during shutdown.
                        ManualResetEventSlim serviceStopped = new ManualResetEventSlim(false);
					    using (RegistryWatcher agentSubscriptionRegWatcher = new RegistryWatcher(@"HKEY_LOCAL_MACHINE\SOFTWARE\Elderen\Agent\Agents"))
					    {
					        agentSubscriptionRegWatcher.NotifyFilter = RegChangeNotifyFilter.Value;
					        agentSubscriptionRegWatcher.RegChanged += (object sender, EventArgs  regArgs) =>
					        {
					            Elderen.Diagnostics.Logger.Info("Received registry change notification for Agents.  Sleeping for completion");
					            // Waits up to 30 s (30 * 1000 ms) so that a burst of registry
					            // writes can finish, and wakes early only if the service stops
					            // meanwhile.
					            serviceStopped.WaitHandle.WaitOne(30 * 1000);
					            if (serviceStopped.IsSet)
					            {
					                return;
					            }
					            foreach (ServiceAppDomain service in services)
					            {
					                try
					                {
					                    // A service whose recycle throws is stopped rather than
					                    // left half restarted.
					                    service.RecycleService();
					                }
					                catch (Exception ex)
					                {
					                    service.Stop();
					                }
					            }
					        };
					        // Events are enabled only after the handler is attached, and Run
					        // blocks until the services stop.
					        agentSubscriptionRegWatcher.EnableRaisingEvents = true;
					        System.ServiceProcess.ServiceBase.Run(services.ToArray());
					        serviceStopped.Set();
					    }
					}
				}
			}
			catch (Exception ex)
			{
				throw;
			}
			return 0;
		}

		private static IEnumerable<Tuple<string, string, string>> GetServices()
		{
			// Each tuple holds the service name, the assembly name and the type name of the
			// IService implementation that ServiceCreator instantiates.
			yield return new Tuple<string, string, string>("ElderenAgent", "Elderen.Agent", "Elderen.Agent.AgentService");
		}

		private static void Install(bool undo, string[] args)
		{
			try
			{
				Console.WriteLine(undo ? "uninstalling" : "installing");
				using (AssemblyInstaller inst = new AssemblyInstaller(typeof(Program).Assembly, args))
				{
					IDictionary state = new Hashtable();
					// Creates a new InstallContext for this run instead of reusing one.
					inst.UseNewContext = true;
					try
					{
						if (undo)
						{
							inst.Uninstall(state);
						}
						else
						{
							inst.Install(state);
							// Commit runs only after Install succeeds, and any failure triggers
							// Rollback with the same state dictionary.
							inst.Commit(state);
						}
					}
					catch
					{
						try
						{
							// Rollback errors are ignored so that the original exception is
							// rethrown and its message printed below.
							inst.Rollback(state);
						}
						catch
						{
						}

						throw;
					}
				}
			}
			catch (Exception ex)
			{
				// Failures only print their message, so Main still returns 0.
				Console.Error.WriteLine(ex.Message);
			}
		}
	}
}
