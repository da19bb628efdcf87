/*
 * Catalog of fixed data-class Guid identifiers in three forms. Const strings, some suffixed Str,
 * have companion Guid properties that parse them on every read. Other Guid properties are built
 * from literals. Static readonly Guid fields are parsed once during type initialization. The
 * nested classes Basic, AmsBasic and ForeignSystems group further ids under their own names.
 */
using System;

namespace Elderen.Data.Contracts.Agent.Constants
{
    public class DataClasses
    {
        /// <summary>
        /// Const strings can appear in attribute arguments and switch case labels, which a Guid
        /// cannot. Their values are compiled into calling assemblies, so changing one means
        /// rebuilding those callers.
        /// </summary>
        public const string GlobalAccountDetailsStr = "79d97d18-d4ee-49f5-b35d-a894c7dfbcbc";
        public const string SecurityReputationReportsStr = "1b2ca96d-7b47-44da-abea-411f46242148";

        public const string ContentUpdate = "e52c16b9-ad9c-4516-b942-d6a831ec3dde";
        public const string ContentProcessed = "bd80f025-b4d7-47cc-bb48-5c7002090f2f";

        /// <summary>
        /// Inside DataClasses the simple name Uri binds to this constant, so code here that needs
        /// the System.Uri type must qualify it.
        /// </summary>
        public const string Uri = "c8d0f6cf-c779-42fd-aafa-b9bf5f89c9b7";
        public const string KnownAs = "c27b8bd6-c436-4114-9b8d-2afbac8cfefa";

        public const string ForeignSystemStr = "77dfbe3a-be6f-44c1-b95a-84aaf64830ca";

        public const string OpenIDAuthority = "f8fa31aa-405e-4de3-b87e-825e96d4efa1";
        
        public const string SamlIdentityProvider = "e5489b99-e6a0-4f16-b3ff-effcbcc90be2";
        
        /// <summary>
        /// Computed on each read, so a malformed literal would throw FormatException at the point
        /// of access, not when the class loads.
        /// </summary>
        public static Guid AccountDetails => new Guid("4913c773-07e0-49bd-8f5c-77149ba3ccb0");
        
        /// <summary>
        /// Static readonly fields are parsed once when DataClasses is initialized. A parse error
        /// there would surface as a TypeInitializationException the first time any non-const static
        /// member is touched.
        /// </summary>
        public static readonly Guid DocumentVersions = new Guid("903246FA-1C48-4EF3-9095-B44B48B66BD8");
        
        public static Guid GlobalDomainDetails => new Guid("69fec69c-4ed9-4ffc-9976-75d2d1a064bb");
        
        /// <summary>
        /// Built from GlobalAccountDetailsStr, so the string form and the Guid form share one
        /// literal. It is a different id from AccountDetails, which has its own literal.
        /// </summary>
        public static Guid GlobalAccountDetails => new Guid(GlobalAccountDetailsStr);
        
        public static Guid GlobalWindowsUser => new Guid("697620f1-7479-4b6a-bcaa-bdb055081fb4");
        
        /// <summary>
        /// A static readonly field like this one cannot be used where a constant is required, such
        /// as in an attribute argument.
        /// </summary>
        public static readonly Guid Audit = new Guid("57beb323-f925-4689-872f-1bf3aa3f7632");
        
        public static Guid LocalUserDetails => new Guid("5332aafd-7528-4788-bf9d-e280d4d18421");
        
        /// <summary>
        /// Parsing ignores hex case, so this mixed-case literal equals its lowercase spelling, and
        /// ToString() gives c771ae64-f312-4e9e-bf79-4388d65f9128. Compare these values as Guids,
        /// not as text.
        /// </summary>
        public static readonly Guid SecurityRating = new Guid("C771AE64-F312-4e9e-BF79-4388D65F9128");
        
        public static Guid CertificateRaw => new Guid("0577a870-283f-470f-8f9b-15fdab031e96");
        
        public static Guid CertificateDetails => new Guid("b5479b8c-425f-491c-b835-72c5d611fb1e");
        
        /// <summary>
        /// This Hash is a Guid property, unrelated to the nested AlgorithmResources.Hash class.
        /// Inside DataClasses the simple name refers to this property.
        /// </summary>
        public static Guid Hash => new Guid("4d7c8bff-22c3-40f6-8f95-6410ebd4c1d9");
        
        public static Guid ObjectIdentifier => new Guid("0440817f-e9f9-42f2-bfc9-29e4315b17e5");
        
        /// <summary>
        /// The security-descriptor ids from here through SecurityDescriptorTypeMappings are all
        /// static readonly fields. They are fixed at type initialization and shared by every
        /// reader.
        /// </summary>
        public static readonly Guid SecurityDescriptorSDDL = new Guid("6a0107dc-7b46-42a0-b384-d1dc4faccc02");
        
        public static readonly Guid UserDefinedSecurityDescriptorSDDL = new Guid("dd3c9648-b542-4807-9370-5f6d19197d3e");
        
        public static readonly Guid SecurityDescriptorHeader = new Guid("2d75b6c9-1d8b-4ce8-87fd-2db9edafe1ea");
        
        public static readonly Guid SecurityDescriptorSACL = new Guid("9262bea0-0e44-4901-af07-fb6f132058ae");
        
        public static readonly Guid SecurityDescriptorDACL = new Guid("d24bcc4d-d287-4919-a53f-04a9726c5210");
        
        public static readonly Guid SecurityDescriptorTypeFlags = new Guid("21022071-33ca-4f03-ba7e-37960b6cfa90");
        
        public static readonly Guid SecurityDescriptorTypeMappings = new Guid("66b507da-6517-40b2-8e90-76857a165870");
        
        /// <summary>
        /// Names the Guid form of SecurityReputationReportsStr with an Id suffix, whereas
        /// GlobalAccountDetails drops the suffix.
        /// </summary>
        public static Guid SecurityReputationReportsId => new Guid(SecurityReputationReportsStr);
        
        /// <summary>
        /// The password and credential ids below are properties, so each read parses its literal
        /// again and returns an equal, newly created value.
        /// </summary>
        public static Guid UserPasswordDisclosure => new Guid("06a3b203-752f-43c1-baa6-1037c927b5d2");
        
        public static Guid UserAccountPassword => new Guid("c7836ab7-ef16-47e7-80e5-5f641c740bb0");
        
        public static Guid UserAccountPasswordChange => new Guid("4a5d58e2-e10b-4aef-a487-1f77b3f4f9dd");
        
        public static Guid UserAccountPasswordChangeRequest => new Guid("baf91bbb-b721-4657-b77e-dc633fc08a7c");
        
        public static Guid UserCredentials => new Guid("f133c87b-fae6-4c9d-8f20-c7fe52191cc7");
        
        public static Guid SddlAlias => new Guid("d4211d4e-77d3-4892-9eed-f49cd9e673c0");
        
        public static Guid ResourceDiscovery => new Guid("eb88fc23-f104-4628-8696-5ab25aeff49b");
        
        public static Guid ComComponentDetails => new Guid("ebf29b36-300a-4f9e-b58b-bb04860bf360");
        
        public static Guid ComComponentVersions => new Guid("2983f6cc-cb88-44f4-8705-ee8d47f9f25f");
        
        public static Guid ComComponentDownload => new Guid("3838e073-b564-4e8c-ab83-1a5d9cf1d022");
        
        /// <summary>
        /// The web-service ids from here through WebServiceInstanceSynchronisation are static
        /// readonly fields, parsed once at type initialization.
        /// </summary>
        public static readonly Guid WebServiceDetails = new Guid("f71d6448-e538-4a4a-93e7-8eee8798aab5");
        
        public static readonly Guid WebServiceIdentityInt = new Guid("005cdd0a-5a01-42d2-9cd0-451de440f1f0");
        
        public static readonly Guid WebServiceIdentityGuid = new Guid("005cdd0a-5a01-42d2-9cd0-451de440f1f0");
        
        public static readonly Guid WebServiceObjectMappings = new Guid("cd4e6a4d-6132-458b-acd4-b4b7093d1e58");
        
        public static readonly Guid WebServiceObjectKeyMappings = new Guid("cbeb67e3-c894-4ae2-ba5d-3d8bc63fefcf");
        
        public static readonly Guid WebServiceInstanceSettings = new Guid("93e95a6f-9d36-4c79-8218-c8cee3278a7f");
        
        public static readonly Guid WebServiceObjectRelationships = new Guid("36a12e73-cbaa-4a19-831a-2bc276f8cad3");
        
        public static readonly Guid WebServiceSynchronisation = new Guid("93e2a3a4-d8cd-4257-bcf3-5be76a5f79ca");
        
        public static readonly Guid WebServiceInstanceSynchronisation = new Guid("4ebe5264-4770-4ce1-a075-dfb5f685673b");

        public static Guid BuiltinAccountDetails => new Guid("bfbaa55f-ab46-41f2-a997-9e6958ee341e");

        public static Guid NamespaceId => new Guid("7f9c7a5f-bdc5-49a4-bd2b-6bec97a147b3");
        
        public static Guid Flags => new Guid("771f75c3-3ad3-46bf-9cfe-7bb0ea7f1492");

        public static Guid Enums => new Guid("3e18ff98-4904-4fbb-af48-cd24fb549360");

        public static Guid GuidEnums => new Guid("ad1fb5db-04c9-4587-9434-ea8a18810394");

        public static Guid WindowsServiceDetails => new Guid("664d389d-7048-48ef-b187-da3452cd1114");

        public static Guid WindowsPrivilege => new Guid("d80872ba-3a74-41cd-a22a-b75e52c78831");

        /// <summary>
        /// The DataSource and DataFeed ids are properties built from literals. None has a const
        /// string form, so none can appear in an attribute argument.
        /// </summary>
        public static Guid DataSourceImport => new Guid("7e6ea289-2ac2-4bb4-97b9-a23f8e1d338d");

        public static Guid DataSourceValidation => new Guid("37fcebf9-4ac6-4b95-87eb-35cb737ca463");

        public static Guid DataFeedContent => new Guid("47e25b02-981a-4981-ac9b-405ffd2562a1");

        public static Guid DataFeedSource => new Guid("2d39b20a-56a8-4349-90a4-236035661941");

        public static Guid DataFeedEntity => new Guid("faaaf8a1-758b-4aec-9f51-b0758817602c");

        public static Guid DataFeed => new Guid("c7d4a2e4-0ed3-43fa-881f-b2fc6b9a19b4");

        public static Guid DataFeedEntry => new Guid("a58bac83-fa40-410c-8f26-cdc6c3e4f60a");

        public static Guid GroupPolicyDefinition => new Guid("f6193c10-e804-4e81-a733-a4c41c85acf8");

        public static Guid GroupPolicyDefinitionResources => new Guid("94375129-187a-40ca-b5d6-c533b71f0021");

        public static Guid ApplicationControlAction => new Guid("6e02c5e2-abc9-456f-8d9d-a7c2a61aa4aa");

        public static Guid ApplicationJustifyAction => new Guid("c11abc29-01d2-45db-9eb5-69d246147830");

        public static Guid ApplicationMetering => new Guid("edbeb53a-0dbe-4826-b38d-5c86d4def5c6");

        public static Guid ApplicationVerifier => new Guid("747ba6d6-62b2-4820-ad2d-e85be4cfc9ad");

        public static Guid FileDigitalSignatureRaw => new Guid("0430c012-f592-4ead-b21a-df137beb80f8");

        public static Guid FileDigitalSignature => new Guid("9cc1ea95-84d3-4fbc-bf3d-3d3640659672");

        /// <summary>
        /// The Id properties from here through SamlIdentityProviderId each parse the matching const
        /// string above on every read. For example, ContentUpdateId equals new Guid(ContentUpdate).
        /// </summary>
        public static Guid ContentUpdateId => new Guid(ContentUpdate);

        public static Guid ContentProcessedId => new Guid(ContentProcessed);

        public static Guid UriId => new Guid(Uri);

        public static Guid KnownAsId => new Guid(KnownAs);

        public static Guid ForeignSystemId => new Guid(ForeignSystemStr);

        public static Guid OpenIDAuthorityId => new Guid(OpenIDAuthority);

        public static Guid SamlIdentityProviderId => new Guid(SamlIdentityProvider);

        /// <summary>
        /// Nested, so its ids are reached as DataClasses.Basic.Identification and so on. Each one
        /// is a property parsed on read.
        /// </summary>
        public class Basic
        {
            public static Guid Identification => new Guid("c74002b6-c7b9-47bb-a5d6-3031af73bb8d");
            public static Guid TcpIp => new Guid("37974fb9-e60e-4027-b72d-19e3f088a6a5");
            public static Guid Location => new Guid("c034d157-635e-4cce-a320-20e3c4656a28");
        }

        /// <summary>
        /// Reached as DataClasses.AmsBasic.PrimaryDns and so on. As in Basic, there are no const
        /// string forms, so none of these can be used in attribute arguments.
        /// </summary>
        public class AmsBasic
        {
            public static Guid PrimaryDns => new Guid("9c510e05-4b16-425a-8783-0c73d07fa76c");
            
            public static Guid ComputerSystemProduct => new Guid("12f9992d-24f2-4532-ad65-7d15429c002f");

            public static Guid Win32_ComputerSystem => new Guid("faaf652e-28f2-401d-8396-821064b9081d");
            
            public static Guid ElderenAgent => new Guid("86a1fef9-c0e7-4f1a-8020-797f4d929edd");
            
            public static Guid Win32_OperatingSystem => new Guid("f28d09e3-3df6-4137-ae23-503495f4cbbd");
        }

        /// <summary>
        /// Holds SmpId, SccmId and SccmInstance. These are separate from
        /// DataClasses.ForeignSystemId, which parses ForeignSystemStr.
        /// </summary>
        public class ForeignSystems
        {
            public static Guid SmpId => new Guid("99c60dcd-bdcb-4eea-a4fb-04a8cd235545");

            public static Guid SccmId => new Guid("5ca23511-ae56-4ce9-b836-7515f6af6819");
            
            public static Guid SccmInstance => new Guid("7890857e-bea4-47fe-84bc-421644828b96");
            
        }
    }
}
