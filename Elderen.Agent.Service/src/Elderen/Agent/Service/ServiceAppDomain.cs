/*
 * Hosts one IService implementation as a Windows service, optionally inside its own app domain.
 * Each start builds a ServiceCreator, either in a new domain through CreateInstanceAndUnwrap or
 * locally. The creator loads the named assembly and instantiates the type, and the resulting
 * runner is started with the saved arguments. OnStart may run that work on a background task,
 * which StopImpl waits for before stopping, disposing and unloading. RecycleService chains stop
 * and start, so the service is rebuilt without ending the process.
 */
using System;
using System.Reflection;
using System.Security.Policy;
using System.ServiceProcess;
using System.IO;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using Elderen.Diagnostics;
using Elderen.ServiceProcess;
using Elderen.Win32;

namespace Elderen.Agent.Service
{
	public class ServiceAppDomain : System.ServiceProcess.ServiceBase
	{
		private string _serviceName;
		private string _assemblyName;
		private string _typeName;
		private AppDomain _appDomain;
		private IService _serviceRunner;
		/// <summary>
		/// Holds the background start so StopImpl can wait for it; it is never cleared, so later
		/// waits on the finished task return at once.
		/// </summary>
		private Task _onStartTask;
		private bool _createAppDomain;
		private bool _notAsync;
		/// <summary>
		/// Captured in OnStart and reused by StartImpl, including when RecycleService restarts
		/// without new arguments.
		/// </summary>
		private string[] _startArgs;

		public ServiceAppDomain(string serviceName, string assemblyName, string typeName, bool createAppDomain = true,
			bool notAsync = false)
		{
			_serviceName = serviceName;
			_assemblyName = assemblyName;
			_typeName = typeName;
			_createAppDomain = createAppDomain;
			_notAsync = notAsync;
		}

		public void ConsoleStart(string[] args)
		{
			try
			{
				Type t = typeof(ServiceCreator);
				if (_createAppDomain)
				{
					_appDomain = CreateAppDomain(_serviceName);
					// The creator is constructed inside the new domain and returned as a proxy,
					// which ServiceCreator allows by deriving from MarshalByRefObject.
					ServiceCreator creator = (ServiceCreator)
						_appDomain.CreateInstanceAndUnwrap(t.Assembly.FullName, t.FullName,
							false,
							BindingFlags.Instance | BindingFlags.Public, null,
							new object[] {_serviceName, this._assemblyName, this._typeName}, null, null);
					_serviceRunner = creator.Service;
					_appDomain.UnhandledException += ServiceAppDomainException;
				}
				else
				{
					ServiceCreator creator = new ServiceCreator(_serviceName, this._assemblyName, this._typeName);
					_serviceRunner = creator.Service;
				}

				_serviceRunner.OnStart(args);
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		protected override void OnStart(string[] args)
		{
      _startArgs = args;

			try
			{
				if (_notAsync)
				{
					StartImpl(true);
				}
				else
				{
					// By default the start runs on a thread-pool task, so OnStart returns to the
					// service control manager at once; a failure there is only logged by the
					// continuation.
					_onStartTask = Task.Factory.StartNew(() =>
					{
						StartImpl(true);
					});
					_onStartTask.ContinueWith((onStartTask) =>
					{
						Exception ex = onStartTask.Exception;
						if (ex != null)
						{
							Logger.Exception(ex, "Service start failed");
						}
					});
				}

				try
				{
				    // Each capability follows from which interface the runner object implements.
				    this.CanHandlePowerEvent = _serviceRunner is IPowerEventService;
					this.CanHandleSessionChangeEvent = _serviceRunner is ISessionChangeService;
					this.CanPauseAndContinue = _serviceRunner is IPauseAndContinueService;
					this.CanShutdown = _serviceRunner is IShutdownService;
					this.CanStop = _serviceRunner is IStoppableService;
				}
				catch (Exception)
				{
				}

				base.OnStart(args);
			}
			catch (Exception ex)
			{
				throw;
			}

		}

		protected void StartImpl(bool isServiceStart)
		{
			try
			{
				Type t = typeof(ServiceCreator);
				// Extra time is requested only when the start runs synchronously inside OnStart;
				// recycles pass isServiceStart as false.
				if (isServiceStart && _notAsync)
				{
					this.RequestAdditionalTime(100);
				}

				// Each start creates a fresh domain, because StopImpl unloads the previous one.
				if (_createAppDomain)
				{
					_appDomain = CreateAppDomain(_serviceName);
					ServiceCreator creator = (ServiceCreator)
						_appDomain.CreateInstanceAndUnwrap(t.Assembly.FullName, t.FullName,
							false,
							BindingFlags.Instance | BindingFlags.Public, null,
							new object[] {_serviceName, _assemblyName, _typeName}, null, null);
					_serviceRunner = creator.Service;
					_appDomain.UnhandledException += ServiceAppDomainException;
				}
				else
				{
					ServiceCreator creator = new ServiceCreator(_serviceName, _assemblyName, _typeName);
					_serviceRunner = creator.Service;
				}

				if (isServiceStart && _notAsync)
				{
					this.RequestAdditionalTime(100);
				}
				_serviceRunner.OnStart(_startArgs);
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// Only logs; any exception from the logger is swallowed so that the handler itself does
		/// not throw.
		/// </summary>
		private void ServiceAppDomainException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				Logger.Exception((Exception)e.ExceptionObject, "Unhandled exception in service. Terminating = {0}", e.IsTerminating );
			}
			catch (Exception ex)
			{
			}
		}

		public void ConsoleStop()
		{
			try
			{
				// Same teardown as StopImpl but without waiting for a start task, since
				// ConsoleStart runs synchronously.
				IStoppableService stoppable = _serviceRunner as IStoppableService;
				if (stoppable != null)
				{
					stoppable.OnStop();
				}
			}
			catch (Exception ex)
			{
			}

			try
			{
				IDisposable disposable = _serviceRunner as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}

				_serviceRunner = null;
				if (_appDomain != null)
				{
					// Unloading the domain also discards the service assembly that was loaded into
					// it.
					AppDomain.Unload(_appDomain);
				}
			}
			catch (Exception ex)
			{
			}

		}

		protected override void OnStop()
		{
			StopImpl();
			base.OnStop();
		}

		private void StopImpl()
		{
			if (_onStartTask != null)
			{
				// Waits for a pending async start to finish, so a stop issued during startup can
				// still find the runner.
				try
				{
					_onStartTask.Wait();
				}
				catch (AggregateException)
				{
				}
			}

			try
			{
				// Stop and dispose sit in separate try blocks, so a failing OnStop still lets
				// Dispose and the unload run.
				IStoppableService stoppable = _serviceRunner as IStoppableService;
				if (stoppable != null)
				{
					stoppable.OnStop();
				}
			}
			catch (Exception ex)
			{
			}

			try
			{
				IDisposable disposable = _serviceRunner as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}

				_serviceRunner = null;
				if (_appDomain != null)
				{
					AppDomain.Unload(_appDomain);
				}
			}
			catch (Exception ex)
			{
			}
		}

		private static AppDomain CreateAppDomain(string serviceName)
		{
			// The child domain copies the current evidence, application base and configuration
			// file, so it resolves the same assemblies and settings as the host.
			Evidence evidence = new Evidence(AppDomain.CurrentDomain.Evidence);
			AppDomainSetup currentSetup = AppDomain.CurrentDomain.SetupInformation;
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationName = serviceName;
			// The string "false" turns shadow copying off; the CachePath below names where shadow
			// copies would go.
			setup.ShadowCopyFiles = "false";

			// #6035 - place Shadow Copy cache into the temporary directory
			string shadowCopyCacheDir =
				Path.Combine(Environment.ExpandEnvironmentVariables("%TEMP%"), @"Elderen\AmsAgent\Cache");
			setup.CachePath = shadowCopyCacheDir;

			setup.ApplicationBase = currentSetup.ApplicationBase;
			setup.ConfigurationFile = currentSetup.ConfigurationFile;
			setup.PrivateBinPath = currentSetup.ApplicationBase;
			AppDomain appDomain = AppDomain.CreateDomain(serviceName, evidence, setup);
			// Loads the entry assembly into the new domain so that the ServiceCreator type can be
			// found there.
			AssemblyName assemblyName = AssemblyName.GetAssemblyName(System.Reflection.Assembly.GetEntryAssembly().Location);
			appDomain.Load(assemblyName);
			return appDomain;
		}

		public void RecycleService()
		{
			// The stop fully finishes, including unloading the old domain, before a new domain and
			// runner are built with the saved start arguments.
			StopImpl();
			StartImpl(false);
		}
	}

	public class ServiceCreator : MarshalByRefObject
	{
		private IService _service;

		public ServiceCreator(string serviceName, string assemblyName, string typeName)
		{
			// Loads the assembly into the current domain, which is the new domain when this runs
			// through CreateInstanceAndUnwrap, before Activator resolves the type by assembly and
			// type name.
			AssemblyName assemblyName2 = new AssemblyName(assemblyName);
			AppDomain.CurrentDomain.Load(assemblyName2);
			// The cast throws InvalidCastException if the created type does not implement
			// IService.
			_service = (IService)Activator.CreateInstance(assemblyName, typeName).Unwrap();
		}

		public IService Service => _service;
	}
}
