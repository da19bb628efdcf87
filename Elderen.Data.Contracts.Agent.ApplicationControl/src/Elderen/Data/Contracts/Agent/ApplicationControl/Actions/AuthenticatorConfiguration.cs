namespace Elderen.Data.Contracts.Agent.ApplicationControl.Actions {
	using System;
	using Serialization = System.Runtime.Serialization;

	using Elderen.Parameters;

	/// <summary>
	/// Authenticator configuration.
	/// Only used with Azure AD MFA at the moment.
	/// </summary>
	[Serialization.DataContract( Namespace = ApplicationControlActionsNamespace.Namespace )]
	public class AuthenticatorConfiguration {
		/// <summary>
		/// The authenticator challenge type.
		/// </summary>
		[Serialization.DataMember]
		public AuthenticatorChallengeType AuthenticatorChallengeType { get; set; }

		/// <summary>
		/// The authority URL to use.
		/// </summary>
		[Serialization.DataMember]
		public string AuthorityUrl { get; set; }

		/// <summary>
		/// The client Id to use.
		/// </summary>
		[Serialization.DataMember]
		public Guid ClientId { get; set; }

		/// <summary>
		/// Timeout for the challenge in seconds.
		/// </summary>
		[Serialization.DataMember]
		public int Timeout { get; set; }

		/// <summary>
		/// Extended properties
		/// </summary>
		[Serialization.DataMember]
		public ParameterValueCollection ExtendedProperties { get; set; }
	}
}
