namespace Elderen.Bits
{
	/// <summary>
	/// The kind of a BITS job (BG_JOB_TYPE).
	/// </summary>
	public enum JobType
	{
		Download = 0,
		Upload = 1,
		UploadReply = 2,
	}
}
