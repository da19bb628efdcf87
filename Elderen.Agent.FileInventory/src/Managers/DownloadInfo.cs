/*
 * Holds one download request as a Guid id, source and target strings, an optional SHA-256 string
 * and the request time, all set by the five-argument constructor and readable only through
 * getters.
 */
using System;

namespace Elderen.Agent.FileInventory.Managers
{
	public sealed class DownloadInfo
	{
		#region Public
		public Guid Id
		{
			get
			{
				return _id;
			}
		}

		public string Source
		{
			get
			{
				return _source;
			}
		}

		public string Target
		{
			get
			{
				return _target;
			}
		}

		public string SHA256
		{
			get
			{
				return _sha256;
			}
		}

		public DateTime RequestTime
		{
			get
			{
				return _requestTime;
			}
		}

		/// <summary>
		/// Leaves every field at its default: Guid.Empty, null strings and DateTime.MinValue.
		/// </summary>
		public DownloadInfo()
		{ }

		public DownloadInfo(Guid id, string source, string target, string sha256, DateTime requestTime)
		{
			_id = id;
			_source = source;
			_target = target;
			_sha256 = sha256;
			_requestTime = requestTime;
		}
		#endregion

		#region Private
		private Guid _id;

		private string _source;

		private string _target;

		private string _sha256;

		private DateTime _requestTime;
		#endregion
	}
}
