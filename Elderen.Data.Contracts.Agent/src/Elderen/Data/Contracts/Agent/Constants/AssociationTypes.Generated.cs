/*
 * Association-type identifiers in three forms. Some are const strings with matching Id properties
 * that parse them on each read. Some are Guid properties built from literals. Two are static
 * readonly fields, parsed once when the class is first initialized.
 */
using System;


namespace Elderen.Data.Contracts.Agent.Constants
{
    public class AssociationTypes
    {
        public const string UsesDataSource = "7eba71fb-50bc-590d-9715-34457fb45913";
        
        
        public const string ResourceTypeScopeCollection = "39bcf4f4-bf8e-520b-b55c-af4a61ddae11";
        
        public const string ResourceTypeSecurityScopeSet = "bccbd5b9-da4a-438c-ac07-2977a2b58efe";
        
        
        public static Guid RoleTrusteeAssociation => new Guid("63468f04-6751-448d-891c-b59906360a27");
        
        public static Guid AccountCredentialAssociation => new Guid("4582adbc-43fa-4783-807a-a3cd7d58992c");
        
        /// <summary>
        /// The Guid parser accepts braces, so ToString() returns this id without braces and in
        /// lowercase: 32dfa87c-08f4-42f0-a222-1679e373e52d.
        /// </summary>
        public static readonly Guid QueryListParameterItemsListDataSourceGuid = new Guid("{32DFA87C-08F4-42F0-A222-1679E373E52D}");

        public static readonly Guid CollectionParentCollection = new Guid("{9AF63E71-1B55-4343-B62A-39F8B2BFA7F0}");
        
        public static Guid UsesDataSourceId => new Guid(UsesDataSource);

        public static Guid ResourceTypeScopeCollectionId => new Guid(ResourceTypeScopeCollection);

        public static Guid ResourceTypeSecurityScopeSetId => new Guid(ResourceTypeSecurityScopeSet);
    }
}
