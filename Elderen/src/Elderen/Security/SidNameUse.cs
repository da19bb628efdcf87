namespace Elderen.Security
{
	/// <summary>
	/// The kind of account a SID names (SID_NAME_USE).
	/// </summary>
	public enum SidNameUse
	{
		SidTypeUser = 1,
		SidTypeGroup,
		SidTypeDomain,
		SidTypeAlias,
		SidTypeWellKnownGroup,
		SidTypeDeletedAccount,
		SidTypeInvalid,
		SidTypeUnknown,
		SidTypeComputer,
		SidTypeLabel,
		SidTypeLogonSession
	}
}
