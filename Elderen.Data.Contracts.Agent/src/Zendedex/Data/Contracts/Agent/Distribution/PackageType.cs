namespace Zendedex.Data.Contracts.Agent.Distribution {
    using System.Runtime.Serialization;
    
    /// <summary>
    ///The type of an agent distribution package</summary>
    [DataContract(Namespace="http://schemas.elderen.com/dc/Agent/Distribution/")]
    public enum PackageType {
        
        /// <summary>
        ///A Tenant object for agent distribution</summary>
        [EnumMember()]
        Tenant = 0,
        
        /// <summary>
        ///A Target object for agent distribution</summary>
        [EnumMember()]
        Target = 1,
        
        /// <summary>
        ///A Policy object for agent distribution</summary>
        [EnumMember()]
        Policy = 2,
        
        /// <summary>
        ///A Client Item object for agent distribution</summary>
        [EnumMember()]
        Item = 3,
        
        /// <summary>
        ///An Agent object for agent distribution</summary>
        [EnumMember()]
        Agent = 4,
    }
}
