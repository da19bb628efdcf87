namespace Zendedex.Data.Contracts.Agent.Distribution {
    using Zendedex.Data.Contracts.Agent.ClientItems;
    
    
    /// <summary>
    ///A client item package</summary>
    public interface IItemPackage : Zendedex.Data.Contracts.Agent.Distribution.IPackage {
        
        /// <summary>
        ///The ClientItem that is supplied by this distribution package</summary>
        Zendedex.Data.Contracts.Agent.ClientItems.ClientItem2 ClientItem {
            // Unlike the other package kinds, this one carries the item itself rather than a
            // reference.
            get;
        }
    }
}
