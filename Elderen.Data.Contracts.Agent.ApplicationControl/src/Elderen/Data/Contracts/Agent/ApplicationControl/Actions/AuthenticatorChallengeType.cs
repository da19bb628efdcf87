namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions {
	using Serialization = System.Runtime.Serialization;

	/// <summary>
	/// Type of challenge issued by an authenticator.
	/// </summary>
	[Serialization.DataContract( Namespace = ApplicationControlActionsNamespace.Namespace )]
	public enum AuthenticatorChallengeType {
		/// <summary>
		/// No challenge type set.
		/// </summary>
		[Serialization.EnumMember]
		NotSet = 0,
		/// <summary>
		/// Microsoft Entra ID challenge.
		/// </summary>
		[Serialization.EnumMember]
		MicrosoftEntraId = 1,
	}
}
