/*
 * Runs RandomizePasswordCommandHandler against one Fake that serves as agent, factories, account
 * lookup and encryption provider, and records what the handler hands to it. The checks follow the
 * data from the account's RID and the generated password, through encryption and the agent's
 * change call, to the event the handler sends. A second test checks that Invoke-LssProvisioning,
 * run with no arguments, fails on ProvisionedUserIds.
 */
using System;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Elderen.Agent.LocalSecurity;
using Elderen.Agent.LocalSecurity.Automation;
using Elderen.Agent.LocalSecurity.Interop;
using Elderen.Agent.LocalSecurity.Services;
using Elderen.Agent.LocalSecurity.Utils;
using Elderen.Agent.Management;
using Elderen.Agent.Security;
using Elderen.Agent.Util;
using Elderen.Data.Contracts.Agent.Events;
using Xunit;

namespace Security.Tests.LocalSecurity
{
	/// <summary>Set-RandomizedPassword's handler; Invoke-LssProvisioning's arguments.</summary>
	public class LocalSecurityCommandTests
	{
		[Fact]
		public void GeneratesThePasswordFromTheChosenClassesAndSendsTheAgentsResponse()
		{
			var fake = new Fake();
			// The same Fake fills five constructor slots. Only the password generator factory is
			// the real one, so the password's characters come from it.
			var handler = new RandomizePasswordCommandHandler(fake, fake, new PasswordGeneratorFactory(), fake, fake, fake);

			// The assertions below tie this call to a 20-character, digits-only password for the
			// account admin.
			handler.RandomizePassword("admin", null, false, 20, false, false, true, false, null, null);

			Assert.Matches("^[0-9]{20}$", fake.Password);
			// 500 is what Fake.GetRid returns for admin, so the handler must have passed its
			// lookup result on.
			Assert.Equal(500, fake.Rid);
			// EncryptSecure prefixes "enc:", so this proves the generated plaintext was encrypted
			// and handed over alongside it.
			Assert.Equal("enc:" + fake.Password, fake.Encrypted);
			var evt = Assert.IsType<XmlEvent>(fake.Sent);
			// The event's XML is exactly the string that AlterLocalUserPasswordViaRid2 returned.
			Assert.Equal("<changed/>", evt.EventXml);
			Assert.Equal(fake.AgentId, evt.AgentId);
		}

		[Fact]
		public void LssProvisioningNeedsUserOrGroupIds()
		{
			// Loads the cmdlet assembly, where the PowerShell stand-in finds the command.
			_ = typeof(ProvisionSecurityEntitiesCommand);
			// No parameters are bound, so the missing ProvisionedUserIds surfaces as an
			// ArgumentNullException that PowerShell wraps in a CmdletInvocationException.
			var ex = Assert.Throws<CmdletInvocationException>(() => PowerShell.Create().AddCommand("Invoke-LssProvisioning").Invoke());
			Assert.Equal("ProvisionedUserIds", Assert.IsType<ArgumentNullException>(ex.InnerException).ParamName);
		}

		/// <summary>
		/// Records the handler's inputs in public fields and returns fixed results. Members the
		/// handler does not need return null, do nothing, or throw NotSupportedException.
		/// </summary>
		private sealed class Fake : ICoreManagementAgent, ILocalSecurityAgentFactory, ILocalSecurityAgent, ILocalSecurityFactory, IUserAccountLookup, IEncryptionProviderFactory, IEncryptionProvider
		{
			public string Password, Encrypted;
			public int Rid;
			public BaseEvent Sent;

			public Guid AgentId { get; } = Guid.NewGuid();
			public X509Certificate2 AgentCertificate => null;
			public X509Certificate2 ServerCertificate => null;
			public void SendEvent(BaseEvent xmlEvent) => Sent = xmlEvent;

			public ILocalSecurityAgent Create() => this;
			/// <summary>
			/// Implemented explicitly because the public Create has the same signature with a
			/// different return type. If the handler calls this one, it throws and the test fails.
			/// </summary>
			ILocalSecurity2 ILocalSecurityFactory.Create() => throw new InvalidOperationException("No change authority was asked for.");
			public IEncryptionProvider Create(Guid id) => this;
			/// <summary>
			/// Any other account name throws, so the handler must pass admin through unchanged.
			/// </summary>
			public int GetRid(string accountName) => accountName == "admin" ? 500 : throw new ArgumentException(accountName);

			public string AlterLocalUserPasswordViaRid2(string agentId, int relativeId, string generatedPassword, string encryptedPassword, string passwordEncryptionProviderItemId, string changeId)
			{
				Rid = relativeId;
				Password = generatedPassword;
				Encrypted = encryptedPassword;
				return "<changed/>";
			}

			public string EncryptSecure(string secret) => "enc:" + secret;
			public bool CanEncrypt => true;
			public bool CanDecrypt => false;
			public Guid EncryptionProviderItemId => Guid.Empty;
			public byte[] Encrypt(byte[] data) => throw new NotSupportedException();
			public byte[] Decrypt(byte[] encrypted) => throw new NotSupportedException();
			public SecureString DecryptSecure(string encrypted) => throw new NotSupportedException();

			public void SendInventory() { }
			public void CycleManagedPasswords() { }
			public void ReprovisionAccounts() { }
			public string BuildLocalUserInventory(string agentId) => null;
			public string BuildComInventory(string agentId) => null;
			public string BuildServiceInventory(string agentId) => null;
			public string BuildSharedFolderInventory(string agentId) => null;
			public string GetProvisionType(int relativeId) => null;
		}
	}
}
