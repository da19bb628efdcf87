/*
 * Abstract base class for fake client-item caches. Each method of IClientItemsManager is virtual
 * and throws NotSupportedException, and the ClientItemsChanged event discards every handler. A
 * subclass overrides only what its test calls, so any other call fails the test with that
 * exception.
 */
using System;
using System.Collections.Generic;
using Elderen.Data.Contracts.Agent.ClientItems;

namespace Security.Tests.ClientItems
{
	/// <summary>A client-item cache whose members throw NotSupportedException; a test overrides those it uses.</summary>
	internal abstract class TestClientItemsManager : IClientItemsManager
	{
		/// <summary>Never raised.</summary>
		public virtual event ClientItemsChangedEventHandler ClientItemsChanged { add { } remove { } }
		/// <summary>
		/// Each overload throws on its own, so overriding one overload leaves its sibling still
		/// throwing.
		/// </summary>
		public virtual IClientItem GetComClientItem(Guid itemId) => throw new NotSupportedException();
		public virtual IClientItem GetComClientItem(Guid itemId, bool allowUpdate) => throw new NotSupportedException();
		public virtual ClientItem GetRawClientItem(Guid itemId) => throw new NotSupportedException();
		/// <summary>
		/// Items in InvokeScheduledCommandTests overrides this one and forwards it to the
		/// single-argument version.
		/// </summary>
		public virtual ClientItem GetRawClientItem(Guid itemId, bool allowUpdate) => throw new NotSupportedException();
		public virtual bool RegisterInterest(Guid itemId) => throw new NotSupportedException();
		/// <summary>
		/// This overload with the server hash is separate from the one-argument RegisterInterest
		/// that Items overrides.
		/// </summary>
		public virtual bool RegisterInterest(Guid itemId, Guid typeId, string serverHash) => throw new NotSupportedException();
		public virtual ICollection<ClientItem> RefreshClientItems() => throw new NotSupportedException();
		public virtual ICollection<ClientItem> RefreshClientItems(Guid categoryId) => throw new NotSupportedException();
		public virtual ICollection<ClientItem> RefreshClientItems(Guid categoryId, Guid subCategoryId) => throw new NotSupportedException();
		public virtual ICollection<ClientItem> UpdateNeededClientItems() => throw new NotSupportedException();
		/// <summary>
		/// The password members are never needed by the shown fakes.
		/// </summary>
		public virtual bool SetEncryptedClientPassword(Guid userId, string passwordHash, string encryptedPassword) => throw new NotSupportedException();
		public virtual string GetClientPasswordHash(Guid userId) => throw new NotSupportedException();
		public virtual string GetEncryptedClientPassword(Guid userId) => throw new NotSupportedException();
	}
}
