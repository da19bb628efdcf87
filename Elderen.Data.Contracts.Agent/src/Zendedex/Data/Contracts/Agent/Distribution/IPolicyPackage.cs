namespace Zendedex.Data.Contracts.Agent.Distribution {
    
    
    /// <summary>
    ///A policy package</summary>
    public interface IPolicyPackage : Zendedex.Data.Contracts.Agent.Distribution.IPackage {
        
        /// <summary>
        ///All the client item packages needed to complete this policy</summary>
        System.Collections.Generic.IEnumerable<Zendedex.Data.Contracts.Agent.Distribution.PackageReference> RequiredClientItems {
            // Resolve and fetch each referenced item package before the policy can be completed.
            get;
        }
    }
}
