using System;
using System.Diagnostics;
using System.Threading;
using Elderen.Agent.ApplicationControl.Utils;
using Elderen.Agent.Logging;
using Elderen.Diagnostics;
using Microsoft.Extensions.Hosting;
using System.Security.Principal;

namespace Elderen.Agent.ApplicationControl.Interop
{
	/// <summary>
	/// Implementation of StartupMonitor.
	/// </summary>
	/// <remarks>
	/// Use .Initialize() to create a new, or fetch an existing singleton StartupMonitor.
	/// Check .IsReady for an indication whether or not the host device has settled to a point
	/// where we can consider "starting" the Application Agent product... which also has a singleton
	/// entry & exit to manage some further initialization chains.
	/// </remarks>
	public sealed class StartupMonitor : IDisposable
	{
		/// <summary>
		/// One monitor per process, created under _lock in Initialize.
		/// </summary>
		private static StartupMonitor _instance;
		private WindowsIdentity _workerThreadIdentity;
		private static readonly object _lock = new object();

		private readonly Thread _workerThread;

		// Ready is the ManualResetEvent exposed by our interface for the AA to wait on.
		// It's set by our internal state machine when we determine that the subsystem is "ready"
		// for AMS to run on. 
		private readonly EventWaitHandle _ready;

		// _terminate tells the worker thread to finish up it's processing and exit.
		private readonly ManualResetEvent _terminate;

		private readonly IApplicationLog _log;
		private readonly IExtendedEnvironment _xe;
		private readonly IStartupMonitorConfig _config;

		TimeSpan _subThresholdSum = TimeSpan.FromSeconds(0);
		Stopwatch _subThresholdCurrentTime;

		public bool IsReady
		{
			get { return _ready.WaitOne(0); }
		}

		/// <summary>
		/// If the resolver path fails the fallback monitor may still be started and stored, yet the
		/// first exception is rethrown, so callers see a failure even when monitoring runs.
		/// </summary>
		public static void Initialize()
		{
			lock(_lock)
			{
				// A later call after any successful start does nothing.
				if (_instance == null)
				{
					try
					{
						if (!AgentResolver.IsInitialized)
						{
							var builder = AgentEnvironment.Initialize();
							var host = builder.Build();

							AgentResolver.Initialize(host.Services, builder.Services);
						}

						var instance = AgentResolver.Current.Resolve<StartupMonitor>();
						instance.Start();

						_instance = instance;
					}
					//rule ignore CheckId:AC0014
					catch (Exception initializeEx)
					{
						Logger.Exception(initializeEx, TraceEventType.Warning, "Failed to Initialize startup monitor, attempting workaround.");
						try
						{
							var log = new ApplicationLog();
							var environment = new ExtendedEnvironment(log);
							var config = new StartupMonitorConfig();

							var instance = new StartupMonitor(log, environment, config);
							instance.Start();

							_instance = instance;
						}
						// rule ignore CheckId:AC0014
						catch(Exception workaroundExcept)
						{
							Logger.Exception(workaroundExcept, "Failed to Initialize startup monitor via workaround.");
						}

						// Kick the can and throw the initial Exception.
						// Should be the root cause of any issues.
						// rule restore
						throw initializeEx;
					}
				}
			}
		}

		public StartupMonitor(IApplicationLog log, IExtendedEnvironment xe, IStartupMonitorConfig config)
		{
			if(log == null)
				throw new ArgumentNullException("log");

			if(xe == null)
				throw new ArgumentNullException("xe");

			if(config == null)
				throw new ArgumentNullException("config");

			_log = log;
			_xe = xe;
			_config = config;
			_workerThreadIdentity = null;

			_workerThread = new Thread(WorkerThreadStart)
			{
				IsBackground = true
			};

			// A named event, so other processes can open it by WaitHandleName; if it already
			// exists this handle opens the existing event and its current state.
			_ready = new EventWaitHandle(false, EventResetMode.ManualReset, _config.WaitHandleName);
			_terminate = new ManualResetEvent(false);
		}

		public void Start()
		{
			// Assign our impersonation identity if one hasn't been assigned already.
			if (_workerThreadIdentity == null)
			{
				try
				{
					// The identity is captured on the starting thread so the worker can
					// impersonate it, as a new thread does not inherit impersonation.
					_workerThreadIdentity = WindowsIdentity.GetCurrent(false);
				}
				// rule ignore CheckId:AC0014
				catch (Exception windowsIdentityGetException)
				{
					if(_workerThreadIdentity != null) 
						_workerThreadIdentity.Dispose();

					_workerThreadIdentity = null;
					_log.Exception(windowsIdentityGetException, @"StartupMonitor.Start() - Called WindowsIdentity.GetCurrent(false).  Exception occurred!");
				}
			}

			_workerThread.Start();
		}

		//rule ignore CheckId:AC0014
		private void WorkerThreadStart()
		{
			try
			{
				_log.Info("Startup monitor processing.");

				// Crux of everything here.
				// Do work in a loop, until we get a terminate signal.
				do {
					try {
						//  If no identity has been provided at construction... just check.
						if (_workerThreadIdentity == null)
						{
							CheckStartupStatus();
						}
						// Otherwise, ensure we impersonate correctly before doing our work.
						else
						{
							WindowsImpersonationContext impersonation = null;
							try
							{
								impersonation = _workerThreadIdentity.Impersonate();
								CheckStartupStatus();
							}
							finally {
								if(impersonation != null)
								{
									impersonation.Undo();
									impersonation.Dispose();
								}
							}
						}
					}
					catch(Exception stateCheckEx)
					{
						_log.Exception(stateCheckEx, "Error during startup monitor thread processing.");
					}
				} while (!_terminate.WaitOne(_config.MonitorCheckIntervalMs));
			}
			catch (Exception queryThreadIdEx)
			{
				_log.Exception(queryThreadIdEx, "Error during startup monitor thread startup.");
			}
			catch { }
		}

		//rule ignore CheckId:AC0014
		void CheckStartupStatus()
		{
			var currentTime = DateTimeOffset.Now;
			// With an unknown boot time MinValue is used, so the timeout test passes at once and
			// readiness is set immediately.
			var bootTime = _xe.LastBootupTime ?? DateTimeOffset.MinValue;

			_log.Verbose(string.Format("StartupMonitor: Boot time is {0}, now is {1}.", bootTime, currentTime));

			var timeoutTime = bootTime.AddSeconds(_config.MaxPostBootSeconds);
			if (currentTime > timeoutTime)
			{
				_log.Info(string.Format("StartupMonitor: Exceeded max post-boot startup time of {0} seconds.", _config.MaxPostBootSeconds));
				CompleteReady();
				return;
			}

			// Each sample with low CPU starts a stopwatch; on the next check its elapsed time,
			// about 500 ms, is added to the sum, so low time is accumulated across separate low
			// periods rather than needing one continuous run.
			var lowCpuTimer = _subThresholdCurrentTime;
			if (lowCpuTimer != null) {
				_subThresholdSum += lowCpuTimer.Elapsed;
				_log.Verbose(string.Format("StartupMonitor: Elapsed sub-threshold CPU time is {0}.", Convert.ToInt32(_subThresholdSum.TotalSeconds)));
			}

			if (_subThresholdSum.TotalSeconds >= _config.RequiredTimeAtLowCPUSeconds)
			{
				_log.Info(string.Format("StartupMonitor: Hit required {0} seconds of <= {1}% CPU.", _config.RequiredTimeAtLowCPUSeconds, _config.LowCPUPercentThreshold));
				CompleteReady();
				return;
			}

			// CurrentCPUUsage is taken as a fraction; 0.25 becomes 25 and still counts as low
			// because the test is inclusive.
			var cpuUsage = Convert.ToInt32(_xe.CurrentCPUUsage * 100f);
			_log.Verbose(string.Format("StartupMonitor: Current CPU usage is {0}%.", cpuUsage));
			if (cpuUsage <= _config.LowCPUPercentThreshold)
			{
				_subThresholdCurrentTime = Stopwatch.StartNew();
			}
			else
			{
				// A high sample discards the running stopwatch so the next interval is not
				// counted, but the sum already gathered is kept.
				_subThresholdCurrentTime = null;
			}
		}

		/// <summary>
		/// Setting terminate here ends the worker loop once readiness is signalled.
		/// </summary>
		void CompleteReady()
		{
			_ready.Set();
			_terminate.Set();
			_log.Info("StartupMonitor: Startup ready signal set.");
		}

		/// <summary>
		/// Join waits for the worker; with the thread never started Join returns at once, and _xe
		/// is disposed even though it was supplied by the caller.
		/// </summary>
		public void Dispose()
		{
			if (_terminate != null) {
				_terminate.Set();
			}

			if (_workerThread != null) {
				_workerThread.Join();
			}

			if (_ready != null) {
				_ready.Dispose();
			}

			if (_terminate != null) {
				_terminate.Dispose();
			}

			_xe.Dispose();
		}
	}
}
