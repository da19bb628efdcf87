namespace Elderen.Bits
{
	/// <summary>
	/// Whose jobs BitsManager.EnumJobs lists (0 or BG_JOB_ENUM_ALL_USERS).
	/// </summary>
	public enum JobOwner
	{
		CurrentUser = 0,
		AllUsers = 1,
	}
}
