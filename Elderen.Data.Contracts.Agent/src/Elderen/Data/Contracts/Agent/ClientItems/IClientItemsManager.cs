/*
 * Defines the managed contract for looking up, refreshing and registering interest in client
 * items, and for setting and reading per-user client password values keyed by user Guid. Lookups
 * return either IClientItem or ClientItem, and each has an overload taking an allowUpdate flag.
 * Refresh overloads narrow by category, then subcategory, and return ClientItem collections.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Runtime.InteropServices;
namespace Elderen.Data.Contracts.Agent.ClientItems {

    public interface IClientItemsManager {
        
        event ClientItemsChangedEventHandler ClientItemsChanged;
        
        IClientItem GetComClientItem(System.Guid itemId);
        
        IClientItem GetComClientItem(System.Guid itemId, bool allowUpdate);
        
        ClientItem GetRawClientItem(System.Guid itemId);
        
        ClientItem GetRawClientItem(System.Guid itemId, bool allowUpdate);
        
        bool RegisterInterest(System.Guid itemId);
        
        bool RegisterInterest(System.Guid itemId, System.Guid typeId, string serverHash);
        
        System.Collections.Generic.ICollection<ClientItem> RefreshClientItems();
        
        System.Collections.Generic.ICollection<ClientItem> RefreshClientItems(System.Guid categoryId);
        
        System.Collections.Generic.ICollection<ClientItem> RefreshClientItems(System.Guid categoryId, System.Guid subCategoryId);
        
        System.Collections.Generic.ICollection<ClientItem> UpdateNeededClientItems();
        
        bool SetEncryptedClientPassword(System.Guid userId, string passwordHash, string encryptedPassword);
        
        string GetClientPasswordHash(System.Guid userId);
        
        string GetEncryptedClientPassword(System.Guid userId);
    }
}
