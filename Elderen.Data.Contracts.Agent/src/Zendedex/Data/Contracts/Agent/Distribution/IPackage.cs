namespace Zendedex.Data.Contracts.Agent.Distribution {
    
    
    /// <summary>
    ///A general package for policies, client items and targets</summary>
    public interface IPackage {
        
        /// <summary>
        ///The reference to this package</summary>
        Zendedex.Data.Contracts.Agent.Distribution.PackageReference Self {
            // Identifies this package; the derived interfaces list their dependencies by the same
            // reference type.
            get;
        }
        
        /// <summary>
        ///The DateTime this package was last modified as a DateTimeOffset</summary>
        System.DateTimeOffset LastModified {
            // DateTimeOffset keeps the offset, so modification times from different zones compare
            // correctly.
            get;
        }
    }
}
