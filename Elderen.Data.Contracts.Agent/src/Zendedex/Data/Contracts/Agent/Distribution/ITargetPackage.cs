namespace Zendedex.Data.Contracts.Agent.Distribution {
    
    
    /// <summary>
    ///A target package</summary>
    public interface ITargetPackage : Zendedex.Data.Contracts.Agent.Distribution.IPackage {
        
        /// <summary>
        ///All the policies that apply to this target</summary>
        System.Collections.Generic.IEnumerable<Zendedex.Data.Contracts.Agent.Distribution.PackageReference> ApplicablePolicies {
            // References only; resolve each referenced policy package separately.
            get;
        }
    }
}
