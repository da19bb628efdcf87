/*
 * Supplies three lazily created CustomTaskScheduler instances, Default, Messaging and High, and is
 * exported to MEF as a singleton. Each pool size is computed from the environment's processor
 * count when its scheduler is first accessed, not at construction. Disposal is passed on to the
 * three lazy wrappers.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Zendedex.Attributes;
using Zendedex.Threading.Tasks;
using Zendedex.Utils;

using Elderen;

namespace Zendedex.Tasks
{
	/// <summary>
	/// This class allows for setting up and enqueuing tasks
	/// to TaskSchedulers configured with a custom number of threads
	/// </summary>
	[Export(typeof(ITaskSchedulerProvider))]
	[ExportClassFactoryType(ExportClassFactoryType.Singleton)]
	public class TaskSchedulerProvider : ITaskSchedulerProvider, IDisposable
	{
        #region Fields and Properties

        protected readonly IEnvironmentProvider _env;

        protected readonly SafeLazy<CustomTaskScheduler> _defaultScheduler;
        protected readonly SafeLazy<CustomTaskScheduler> _messagingScheduler;
        protected readonly SafeLazy<CustomTaskScheduler> _highScheduler;


        public int DefaultThreadCount
		{
			// MinThreadCount plus 8 threads per processor. With 4 processors that is 24 + 32 = 56,
			// and the two 16-per-processor pools get 24 + 64 = 88. CustomTaskScheduler accepts 1
			// to 1024 threads, which these formulas stay within up to 125 processors here and 62
			// for the others.
			get { return MinThreadCount + _env.ProcessorCount * 8; }
		}

		public int MessagingThreadCount
		{
			get { return MinThreadCount + _env.ProcessorCount * 16; }
		}

		public int HighThreadCount
		{
			get { return MinThreadCount + _env.ProcessorCount * 16; }
		}

		public TaskScheduler Default => _defaultScheduler.Value;
        public TaskScheduler Messaging => _messagingScheduler.Value;
        public TaskScheduler High => _highScheduler.Value;

        public int MinThreadCount { get; } = 24;

        #endregion Fields and Properties

        #region ctor and dispose

        public TaskSchedulerProvider(IEnvironmentProvider env)
        {
            this._env = env;

            // The factories capture this and read the count properties when Value is first used,
            // by which time _env has already been assigned.
            this._defaultScheduler = new SafeLazy<CustomTaskScheduler>(() => new CustomTaskScheduler(this.DefaultThreadCount));
            this._messagingScheduler = new SafeLazy<CustomTaskScheduler>(() => new CustomTaskScheduler(this.MessagingThreadCount));
            this._highScheduler = new SafeLazy<CustomTaskScheduler>(() => new CustomTaskScheduler(this.HighThreadCount));
        }


        public void Dispose()
		{
			// Each wrapper gets Dispose whether or not its scheduler was ever created.
			_defaultScheduler.Dispose();
			_highScheduler.Dispose();
			_messagingScheduler.Dispose();
		}
		#endregion ctor and dispose
	}
}
