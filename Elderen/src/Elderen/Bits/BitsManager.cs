using System;
using System.Runtime.InteropServices;

namespace Elderen.Bits
{
	/// <summary>
	/// Creates and lists BITS jobs through the Background Intelligent Transfer Service (Windows
	/// only: creating it elsewhere fails as COM cannot create the manager).
	/// </summary>
	public sealed class BitsManager
	{
		private const int S_OK = 0;

		private readonly IBackgroundCopyManager _manager;

		public BitsManager()
		{
			_manager = (IBackgroundCopyManager)new BackgroundCopyManager();
		}

		public BitsJob CreateJob(string displayName, JobType jobType)
		{
			Guid jobId;
			IBackgroundCopyJob job;
			_manager.CreateJob(displayName, jobType, out jobId, out job);
			return new BitsJob(job);
		}

		public BitsJobs EnumJobs(JobOwner owner)
		{
			IEnumBackgroundCopyJobs jobs;
			_manager.EnumJobs((uint)owner, out jobs);
			try
			{
				var result = new BitsJobs();
				IBackgroundCopyJob job;
				uint fetched;
				while (S_OK == jobs.Next(1, out job, out fetched) && fetched == 1)
				{
					var bitsJob = new BitsJob(job);
					result[bitsJob.JobId] = bitsJob;
				}
				return result;
			}
			finally
			{
				Marshal.ReleaseComObject(jobs);
			}
		}
	}
}
