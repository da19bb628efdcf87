namespace Zendedex.Data.Contracts.Agent.Distribution {
    
    
    /// <summary>
    ///An agent package</summary>
    public interface IAgentPackage : Zendedex.Data.Contracts.Agent.Distribution.IPackage {
        
        /// <summary>
        ///All the targets assigned to this agent</summary>
        System.Collections.Generic.IEnumerable<Zendedex.Data.Contracts.Agent.Distribution.PackageReference> AsignedTargets {
            // References only; callers resolve each target package from its PackageReference.
            get;
        }
    }
}
