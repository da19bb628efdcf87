/*
 * Supplies fixed identifiers and serializable client item contracts for the agent. The Constants
 * classes expose GUIDs as static Guid properties that build a new Guid on every read. Many are
 * backed by a const string of the same value, because a string, unlike a Guid, can be a
 * compile-time constant in attribute arguments and switch labels. The ClientItems classes are data
 * contracts built on BaseClientItemContract, whose setters store the value first and then call
 * NotifyPropertyChanged with the property name. BaseClientItemContract also renders a compact
 * legacy XML element through GetLegacyClientXml: subclasses choose the element name with
 * LegacyClientItemNodeName and add content in OnGetLegacyClientXml.
 */
using System;
using System.Xml.Serialization;
using Elderen.Serialization;
using System.Runtime.Serialization;
using System.CodeDom.Compiler;
using System.Windows.Input;
using System.ServiceModel;
using System.Xml;
using System.IO;
using Elderen.Security.Cryptography.XmlSigning;
using System.Xml.Schema;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Elderen.Collections.ObjectModel;
using System.Collections.ObjectModel;
using System.Xml.XPath;
using Elderen.Xml;

namespace Elderen.Data.Contracts.Agent
{
    namespace Constants
    {
        /// <summary>
        /// Key identifiers kept apart from the type identifiers in ResourceTypes. Members with both
        /// a string and a Guid form, such as KnownAs and KnownAsId, derive the Guid from the
        /// string, so the two can never drift apart.
        /// </summary>
        public class ResourceTypeKeys
        {
            public const string KnownAs = "20b52e06-a9a0-4599-93fd-98d7e51dd42b";

            public const string CompanyKnownAs = "c1a973c5-7fb8-460e-af74-481f1103ff8c";

            /// <summary>
            /// A static readonly field rather than a property, so it is parsed once when the class
            /// is initialised and then reused. It holds the same value as the ForeignSystem
            /// constant below, and a change to either must be made to both.
            /// </summary>
            public static readonly Guid ForeignSystemId = new Guid("5a67e5cd-33dd-4da7-9576-24d25a96a809");

            public const string ForeignSystem = "5a67e5cd-33dd-4da7-9576-24d25a96a809";

            /// <summary>
            /// Like every property in these classes, this getter parses its literal again on each
            /// access. Guid is a struct returned by value, so callers cannot change the stored
            /// identifier through the result.
            /// </summary>
            public static Guid ObjectIdentifier
            {
                get { return new Guid("edb434fc-f301-4055-8e71-9b05ba2e1270"); }
            }

            public static Guid Computer_NameDomain
            {
                get { return new Guid("d1470b6d-be7e-4bfc-9733-2c8db11095ec"); }
            }

            public static Guid Hash
            {
                get { return new Guid("2244C832-3C51-4b26-9F8B-B2DFFF449D9F"); }
            }

            public static Guid MimeKey
            {
                get { return new Guid("f3f75d7d-fb74-4326-9eaa-f0473d681652"); }
            }

            public static Guid FileExtensionKey
            {
                get { return new Guid("0fe8fb08-a0eb-4a67-b126-31eb15455579"); }
            }

            public static Guid GlobalAccountDetails_Sid
            {
                get { return new Guid("c08cf591-e38f-4bfc-8da9-dd199d13cc9e"); }
            }

            public static Guid GlobalAccountDetails_DomainRid
            {
                get { return new Guid("61911df6-0d19-4ac9-9915-fd54138839c3"); }
            }

            public static Guid GlobalDomainDetails_Sid
            {
                get { return new Guid("d5ce79d1-8550-48f9-8220-582a83d9790d"); }
            }

            public static Guid WebServiceIdentity_Int
            {
                get { return new Guid("2ef8dad8-8fde-402e-abb1-625a65622b98"); }
            }
            
            public static Guid WebServiceIdentity_Guid
            {
                get { return new Guid("1fb6bec1-8566-4d65-b382-3aa421d0ea7e"); }
            }

            public static Guid ComComponent_ClassID
            {
                get { return new Guid("6b95ad6e-2591-4ba1-8aa7-762d1895e52c"); }
            }

            public static Guid NamespaceId
            {
                get { return new Guid("d0291877-d635-4b9f-beea-cfabadc8f927"); }
            }

            public static Guid WindowsPrivilege
            {
                get { return new Guid("2b828ff4-91f9-40f8-afd4-d5aaf465dff2"); }
            }

            public static Guid WellKnownPricipal_Sid
            {
                get { return new Guid("9d24b577-4ff3-4d5c-ae05-c84849298bd3"); }
            }

            public static Guid GlobalWindowsUsers_UserIdDomain_Keyed
            {
                get { return new Guid("56c52a06-d2f2-4456-95f1-59db8078c1ad"); }
            }

            /// <summary>
            /// Parses the KnownAs constant instead of repeating the literal. CompanyKnownAsId
            /// follows the same pattern with CompanyKnownAs.
            /// </summary>
            public static Guid KnownAsId
            {
                get { return new Guid(ResourceTypeKeys.KnownAs); }
            }

            public static Guid CompanyKnownAsId
            {
                get { return new Guid(ResourceTypeKeys.CompanyKnownAs); }
            }
        }

        /// <summary>
        /// Subtype identifiers, grouped in one nested class per item kind. The static properties at
        /// the end of this class are Obsolete aliases that forward to those nested classes, so they
        /// return the same values.
        /// </summary>
        public class ClientItemSubTypes
        {
            public class FileFilters
            {
                public const string Dynamic = "bffed348-d357-46a9-b007-cb2b08b85b91";
                public const string Collection = "ad770097-c2d6-4f77-875e-8b5c32cd9c0c";
                public const string ProcessContext = "ad770097-c2d6-4f77-875e-8b5c32cd9c0c";

                /// <summary>
                /// Parses the Dynamic constant, so DynamicId and Dynamic always describe one
                /// identifier.
                /// </summary>
                public static Guid DynamicId
                {
                    get { return new Guid(Dynamic); }
                }

                public static Guid CollectionId
                {
                    get { return new Guid("ad770097-c2d6-4f77-875e-8b5c32cd9c0c"); }
                }

                public static Guid ProcessContextId
                {
                    get { return new Guid("ad770097-c2d6-4f77-875e-8b5c32cd9c0c"); }
                }
            }

            /// <summary>
            /// Each Guid property here parses its sibling constant, for example UserId returns new
            /// Guid(User).
            /// </summary>
            public class WindowsSecurityProvisionedResource
            {
                public const string User = "d4586d3d-6888-4eaa-8e7d-b0de7c4ca651";
                public const string Group = "d2452f1d-3926-4eba-a83f-ef7f3435ca3a";

                public static Guid UserId
                {
                    get { return new Guid(User); }
                }

                public static Guid GroupId
                {
                    get { return new Guid(Group); }
                }
            }

            public class GroupPolicySettings
            {
                /// <summary>
                /// SingleGroupPolicyId below parses this value, so switch labels on the string and
                /// comparisons on the Guid agree.
                /// </summary>
                public const string SingleGroupPolicy = "068adf56-50eb-44a2-b3cf-51d57e977f4d";

                public static Guid SingleGroupPolicyId
                {
                    get { return new Guid(SingleGroupPolicy); }
                }
            }

            public class Policy
            {
                public const string ApplicationControlPolicy = "3b307399-b6ee-4605-9c2c-00e107293ac7";
                /// <summary>
                /// This literal uses uppercase hex digits. Guid parsing ignores case, so
                /// ApplicationControlConfigPolicyId still equals a lowercase rendering of the same
                /// value.
                /// </summary>
                public const string ApplicationControlConfigPolicy = "D2472570-096B-47BB-AF85-953689AF6867";

                public static Guid ApplicationControlPolicyId
                {
                    get { return new Guid(ApplicationControlPolicy); }
                }

                public static Guid ApplicationControlConfigPolicyId
                {
                    get { return new Guid(ApplicationControlConfigPolicy); }
                }

                // The Guid that NetworkFilterPolicyContract carries.
                public const string ApplicationControlNetworkFilter = "329015de-161e-4e1a-8155-297ac207edd4";

                public static Guid ApplicationControlNetworkFilterId
                {
                    get { return new Guid(ApplicationControlNetworkFilter); }
                }
            }

            /// <summary>
            /// Marked Obsolete, so any use raises a compiler warning. Unlike the aliases further
            /// down, it forwards to no nested class and carries its own literal.
            /// </summary>
            [Obsolete("Who uses this? mailto:developer@vendor.example")]
            public static Guid FileFilter_Win32Exe
            {
                get { return new Guid("6fba5c35-b160-4e7e-9955-df065bcc78ff"); }
            }

            [Obsolete("Who uses this? mailto:developer@vendor.example")]
            public static Guid FileFilter_Win32Module
            {
                get { return new Guid("e9b157c1-2473-4b16-8364-34879d8a1613"); }
            }

            /// <summary>
            /// Obsolete alias that returns FileFilters.DynamicId unchanged, so callers moving to
            /// the nested class keep the same value.
            /// </summary>
            [Obsolete("Use Filters const class")]
            public static Guid FileFilter_Dynamic
            {
                get { return FileFilters.DynamicId; }
            }

            [Obsolete("Use Filters const class")]
            public static Guid FileFilter_Collection
            {
                get { return FileFilters.CollectionId; }
            }

            [Obsolete("Use Filters const class")]
            public static Guid FileFilter_ProcessContext
            {
                get { return FileFilters.ProcessContextId; }
            }

            /// <summary>
            /// Obsolete alias that returns WindowsSecurityProvisionedResource.UserId. The Group
            /// alias below forwards to GroupId in the same way.
            /// </summary>
            [Obsolete("Use WindowsSecurityProvisionedResource const class")]
            public static Guid WindowsSecurityProvisionedResource_User
            {
                get { return WindowsSecurityProvisionedResource.UserId; }
            }

            [Obsolete("Use WindowsSecurityProvisionedResource const class")]
            public static Guid WindowsSecurityProvisionedResource_Group
            {
                get { return WindowsSecurityProvisionedResource.GroupId; }
            }
        }

        /// <summary>
        /// Top-level client item type identifiers, mostly as a String constant paired with a Guid
        /// property that parses it.
        /// </summary>
        public class ClientItemTypes
        {
            public const String FileFilterString = "78c51630-25b6-4222-9c4d-3441a98fc3fc";
            
            /// <summary>
            /// Holds the same value as ApplicationActionString. The
            /// WindowsExecutableApplicationAction and ApplicationAction properties likewise return
            /// equal Guids, so either name identifies the same item type.
            /// </summary>
            public const String WindowsExecutableApplicationActionString = "bfb235fe-e98c-4295-8dbd-089db971947b";

            public const String ApplicationActionString = "bfb235fe-e98c-4295-8dbd-089db971947b";

            public const String WindowsGroupPolicyString = "a1555a42-6cac-4485-a009-d732dcc34a8c";

            /// <summary>
            /// Its Guid form is named WindowsSecurityProvisionedResourceId because a class cannot
            /// declare two members with the same name.
            /// </summary>
            public const String WindowsSecurityProvisionedResource = "5608fb04-77fb-4eb0-94fd-ffd80b6509be";

            public const String AgentGaugeString = "2246226c-75b5-4ac7-bf84-dc98415d20bf";

            public const String AgentPolicy = "84296579-224e-4919-ba98-abf3f3616af9";

            public const String ClientCommand = "b78345f7-e743-404b-ab73-c25b8d410fee";

            public const String GroupPolicySettings = "c9dc04ea-a471-4a5f-94dd-266e4b481c67";

            /// <summary>
            /// Obsolete alias that forwards to FileFilter, so both return the Guid parsed from
            /// FileFilterString.
            /// </summary>
            [Obsolete("Use FileFilter instead")]
            public static Guid WindowsExecutableApplicationFilter { get { return FileFilter; } }

            public static Guid FileFilter
            {
                get { return new Guid(FileFilterString); }
            }

            public static Guid WindowsExecutableApplicationAction
            {
                get { return new Guid("bfb235fe-e98c-4295-8dbd-089db971947b"); }
            }
            
            public static Guid ApplicationAction
            {
                get { return new Guid("bfb235fe-e98c-4295-8dbd-089db971947b"); }
            }

            public static Guid WindowsGroupPolicy
            {
                get { return new Guid(WindowsGroupPolicyString); }
            }

            public static Guid WindowsSecurityProvisionedResourceId
            {
                get { return new Guid(WindowsSecurityProvisionedResource); }
            }

            public static Guid AgentGauge
            {
                get { return new Guid(AgentGaugeString); }
            }

            public static Guid AgentPolicyId
            {
                get { return new Guid(AgentPolicy); }
            }

            public static Guid ClientCommandId
            {
                get { return new Guid(ClientCommand); }
            }

            public static Guid GroupPolicySettingsId
            {
                get { return new Guid(GroupPolicySettings); }
            }
        }

        /// <summary>
        /// Data loading identifiers. Each const string has a Guid property that parses it, for
        /// example Default from DefaultString and WmiDefaultId from WmiDefault.
        /// </summary>
        public class DataLoading
        {
            public const String DefaultString = "03debc44-cce2-4d54-af48-e809cd06771d";
            
            public const String ResourceDiscoveryString = "80b3a7e5-b5eb-4a09-84b9-f2c0d06dcd26";
            
            public const String WmiDefault = "9ce091eb-2c2e-4a98-903b-c7dadf1b82e4";
            
            public const String AcsDefault = "6612a5a2-73f8-45fb-ac40-7bc46a9c82fd";
            
            public const String ApprovalDefault = "a67abf1b-b125-44cb-94bf-98e329e3b559";

            public static Guid Default
            {
                get { return new Guid(DefaultString); }
            }

            public static Guid ResourceDiscovery
            {
                get { return new Guid(ResourceDiscoveryString); }
            }

            public static Guid WmiDefaultId
            {
                get { return new Guid(WmiDefault); }
            }

            public static Guid AcsDefaultId
            {
                get { return new Guid(AcsDefault); }
            }

            public static Guid ApprovalDefaultId
            {
                get { return new Guid(ApprovalDefault); }
            }
        }

        /// <summary>
        /// Resource type identifiers. Only some carry a const string, named with a Str suffix or
        /// with the bare name as in Company and CompanyId. The rest exist only as Guid properties,
        /// so they cannot appear in attribute arguments or switch labels.
        /// </summary>
        public class ResourceTypes
        {
            /// <summary>
            /// ResourceBase and the other properties paired with a constant parse that constant,
            /// keeping the string and Guid forms equal.
            /// </summary>
            public const String ResourceBaseStr = "4e638fc6-0de4-4ea1-aeb9-d5d1e14a124f";
            public static Guid ResourceBase 
            { 
                get { return new Guid(ResourceTypes.ResourceBaseStr); } 
            }

            public const String ComputerStr = "493435f7-3b17-4c4c-b07f-c23e7ab7781f";
            public static Guid Computer 
            {
                get { return new Guid(ResourceTypes.ComputerStr); }
            }

            public static Guid VirtualComputer 
            { 
                get { return new Guid("2c3cb3bb-fee9-48df-804f-90856198b600"); } 
            }

            public static Guid Package 
            { 
                get { return new Guid("dd2cf9c3-00c8-4123-a64f-d351703745ee"); } 
            }

            public static Guid User 
            { 
                get { return new Guid("fd864f19-4437-4a4f-8709-58eb5e3ae0a4"); } 
            }

            public static Guid Domain 
            { 
                get { return new Guid("a84e7954-6cc8-4fed-ad63-1f7f53f5ab7e"); } 
            }

            public static Guid Group 
            { 
                get { return new Guid("1d29a25a-7ac0-4a1b-8bda-dd0545ee1fb0"); } 
            }

            public static Guid DomainUserGroup 
            { 
                get { return new Guid("ad4db636-9036-4d85-9c19-3c970023c483"); } 
            }

            public const String ZendedexOneDomainStr = "8ae60620-19c3-4c3a-bb95-ba016bad72f7";

            public const String ZendedexOneUserStr = "2102a78a-115a-461c-9a9d-7cd3e3eb97cd";
            public static Guid ZendedexOneUser 
            { 
                get { return new Guid(ResourceTypes.ZendedexOneUserStr); } 
            }

            public static Guid LocalUser 
            { 
                get { return new Guid("bde6b2ea-7b88-405f-b8ad-a73517e0e373"); } 
            }

            public static Guid LocalUserGroup 
            {
                get { return new Guid("b762fe78-28f7-47a7-bf05-5d391a39ee0f"); } 
            }

            /// <summary>
            /// The mixed-case literal parses to the same Guid as its lowercase form, so equality
            /// checks are unaffected by the casing here.
            /// </summary>
            public static Guid BuiltinAccount 
            { 
                get { return new Guid("716F8EE2-7173-447c-937F-E9C655FFA336"); } 
            }

            /// <summary>
            /// Returns the same value as WellKnownPrincipal below, so a comparison against either
            /// property matches the same type.
            /// </summary>
            public static Guid WellKnownAccount 
            { 
                get { return new Guid("fdba2f1c-989f-4215-9f30-d84ed0764e51"); } 
            }

            public static Guid EncryptionAlgorithm 
            { 
                get { return new Guid("fb8a37a3-6b26-4ee9-a81b-fae48e3689b9"); } 
            }

            public const String DigitalCertificateStr = "C76FC2A7-85DB-4ecb-A055-8CD0D5FC91FD";
            public static Guid DigitalCertificate 
            {  
                get { return new Guid(ResourceTypes.DigitalCertificateStr); } 
            }

            public static Guid DigitalCertificateIntendedPurpose
            { 
                get { return new Guid("76dca7bc-5b07-413b-85bb-c2117b333c6b"); } 
            }

            public static Guid MimeType
            { 
                get { return new Guid("be884cf6-8890-403f-a944-5569c9c95c2b"); } 
            }

            public static Guid FileExtension 
            { 
                get { return new Guid("f264c782-9cd6-4cb2-87bb-925467ffc4d1"); } 
            }

            public static Guid WebServiceType 
            { 
                get { return new Guid("7dcf9bfc-e2f8-42e4-98a3-bf96ea3bec94"); } 
            }

            public static Guid WebServiceInstance 
            { 
                get { return new Guid("61d0dd78-9e81-4783-970d-48ebdd06a40b"); } 
            }

            public const String SecurityPrincipalStr = "440c3c39-5a9b-403e-a4ca-367ff70ba274";
            public static Guid SecurityPrincipal 
            {
                get { return new Guid(ResourceTypes.SecurityPrincipalStr); } 
            }

            public const String UserCredentialsStr = "4518f158-c256-43cc-a1f2-93812737a72f";
            public static Guid UserCredentials 
            { 
                get { return new Guid(ResourceTypes.UserCredentialsStr); } 
            }

            public static Guid SecurityDescriptor 
            { 
                get { return new Guid("89e0a73c-0a3e-40df-b187-9aa4222d8a44"); } 
            }

            public static Guid SecurityDescriptorUserDefined 
            { 
                get { return new Guid("f8a1a9c4-ca0f-4bfb-ab80-8b66e4d88397"); } 
            }

            public static Guid SecurityDescriptorType 
            { 
                get { return new Guid("742460ff-a31c-475a-8dbd-500e294cb99d"); } 
            }

            public static Guid WindowsService 
            { 
                get { return new Guid("192132A6-6C9A-4a29-8431-3688928D9C7A"); } 
            }

            public static Guid WebEventResourceType
            {
                get { return new Guid("e137d93d-7eba-432d-815c-1be70c891484"); }
            }


            public static Guid COMApplication
            {
                get { return new Guid("7542EE72-DF64-4cae-8C66-A35BD72DB9AF"); }
            }

            public static Guid DCOMApplication
            {
                get { return new Guid("D714B077-EFFD-436b-96A6-20D64E1AA01E"); }
            }

            public static Guid SharedFolder
            {
                get { return new Guid("67B8DFD3-0878-45ed-933E-D3ECCE787BA4"); }
            }

            public static Guid COMComponent
            {
                get { return new Guid("baefa6ff-b924-4cc7-8350-5167a0aff3f0"); }
            }

            public static Guid WellKnownPrincipal 
            { 
                get { return new Guid("fdba2f1c-989f-4215-9f30-d84ed0764e51"); } 
            }

            /// <summary>
            /// Same name as ResourceTypeKeys.WindowsPrivilege but a different value, so qualify the
            /// class whenever either is used.
            /// </summary>
            public static Guid WindowsPrivilege
            { 
                get { return new Guid("f807697b-92bb-42a3-8c33-bb229bd7091d"); } 
            }

            public const String FileStr = "018b191b-47ae-4180-9fcd-7f3cea4f1e12";
            /// <summary>
            /// Parses FileStr. SecurityDescriptorTypes.File has the same member name but a
            /// different value.
            /// </summary>
            public static Guid File
            {
                get { return new Guid(ResourceTypes.FileStr); }
            }

            public static Guid GuidEnum 
            { 
                get { return new Guid("5a047a22-a3d6-4455-a9ed-687f4ce8784c"); } 
            }

            public static Guid Enum 
            { 
                get { return new Guid("b29c802d-9a39-4fc5-9bfd-cf371ac025ce"); } 
            }

            public static Guid Flag 
            { 
                get { return new Guid("b3c93b64-16a8-4b4a-b93e-33e00e894d94"); } 
            }

            public static Guid ApplicationRole
            { 
                get { return new Guid("1c70cf1c-5d15-4df8-8c48-63de84559c8c"); } 
            }

            public static Guid ApplicationRoleAdministrators
            { 
                get { return new Guid("2b9653ee-edb8-57f0-b736-92c78a96e9ea"); } 
            }

            public const String ApplicationUser = "61d58260-daf5-4734-8920-89da9686a20a";
            public static Guid ApplicationUserId 
            { 
                get { return new Guid(ResourceTypes.ApplicationUser); } 
            }

            public static Guid Trustee 
            { 
                get { return new Guid("bed70f1c-e57d-4a3e-9c57-a574e4f65f08"); } 
            }
            public static Guid Account 
            { 
                get { return new Guid("1cd73d4f-5314-4153-9f90-f962eb75bb59"); } 
            }
            public static Guid Role 
            { 
                get { return new Guid("8c6ee22e-4d8e-4023-b4e2-bd6e71e55e54"); } 
            }

            public static Guid Credential 
            { 
                get { return new Guid("82f11f33-7d3e-465f-8d45-5623a19f76b2"); } 
            }

            public static Guid WindowsCredential 
            { 
                get { return new Guid("e3e8d360-e2bd-471a-8445-a7ae3f9d74e6"); } 
            }

            public static Guid LdapCredential 
            { 
                get { return new Guid("002c0595-449e-4183-98b6-a20d27fe91f4"); } 
            }

            public static Guid InternalCredential 
            { 
                get { return new Guid("af853b50-fba5-4336-b1b9-8142292e301c"); } 
            }

            public static Guid DataFeedContentList 
            { 
                get { return new Guid("8e828c30-8598-4d0e-8a11-f3e9fd67c35f"); } 
            }

            public static Guid DataFeedContent 
            { 
                get { return new Guid("a1e2f7a2-9650-48a8-afa7-5dff97bebe46"); } 
            }

            public static Guid DataFeedDataSource 
            { 
                get { return new Guid("0c569278-473a-4170-a4e6-d47b80a0e28d"); } 
            }

            public static Guid DataFeed 
            { 
                get { return new Guid("c857038f-ed39-4c0b-b254-e323495a33ac"); } 
            }

            public static Guid DataFeedsList 
            { 
                get { return new Guid("3c508046-5d52-4d08-b2ea-40082e26c774"); } 
            }

            public static Guid ConfigPackageFeed 
            { 
                get { return new Guid("fa62eb1d-3088-4628-a90d-1616cb196121"); } 
            }

            public static Guid ConfigurationPackage 
            { 
                get { return new Guid("15f97a9d-2d64-4931-a313-d75ed73e5a95"); } 
            }

            public static Guid GroupPolicyDefinition 
            { 
                get { return new Guid("568c85b5-b285-491f-a729-df0fd43136a1"); } 
            }

            public static Guid WmiClass 
            {  
                get { return new Guid("374fd22e-df18-4013-b57a-780ed3a26155"); } 
            }

            public const String SccmInstanceString = "ab9c80fd-0007-4531-bdd3-8a28c7584a4d";
            public static Guid SccmInstance 
            { 
                get { return new Guid(ResourceTypes.SccmInstanceString); } 
            }

            public const String CloudSMTPInstanceString = "77f8d051-a2cb-4efb-ad9c-9d07f2a700bb";
            public static Guid CloudSMTPInstance 
            { 
                get { return new Guid(ResourceTypes.CloudSMTPInstanceString); } 
            }

            public const String SmpInstanceString = "1a7dda23-c508-448d-88bf-1ca96394a9d2";
            public static Guid SmpInstance 
            { 
                get { return new Guid(ResourceTypes.SmpInstanceString); } 
            }

            public const String AmsInstance = "ed751e45-67be-4943-84ff-9a32179289c2";
            public static Guid AmsInstanceId
            {
                get { return new Guid(ResourceTypes.AmsInstance); }
            }

            public const String Company = "d2cfa253-5266-4e77-adf4-026d997ef7a2";
            public static Guid CompanyId
            {
                get { return new Guid(ResourceTypes.Company); }
            }
            
            public const String SoftwareProduct = "e6bd6efc-e4f7-404c-a027-fab17321247d";
            public static Guid SoftwareProductId
            {
                get { return new Guid(SoftwareProduct); }
            }
            public const String SoftwareProductSmp = "7b314570-02d7-4111-ab39-adaa59047d2d";
            public static Guid SoftwareProductSmpId
            {
                get { return new Guid(SoftwareProductSmp); }
            }

            public const string AzureServiceBus = "3e21a3ef-6a7e-43c0-9836-82f54b50fa70";

            public static Guid AzureServiceBusId
            {
                get { return new Guid(AzureServiceBus);}
            }

            public const String SecurityRatingStr = "ce9eb187-cf7f-41f5-beb8-37dbe95b5d2b";

            public static Guid SecurityRatingId
            {
                get { return new Guid(SecurityRatingStr); }
            }

            public const string SecretServer = "37a345d3-a7c4-41f0-ad2c-c48058ae2ded";

            public static Guid SecretServerId
            {
                get { return new Guid(ResourceTypes.SecretServer); }
            }

            public const string Secret = "b0d3a147-b608-46f4-af11-cfd218ef280f";

            public static Guid SecretId
            {
                get { return new Guid(ResourceTypes.Secret); }
            }

            public const string SamlResource = "e6f3668b-6b63-48f5-af8a-88c46410f519";

            public static Guid SamlResourceId
            {
                get { return new Guid(ResourceTypes.SamlResource); }
            }

            public const string WebhookResource = "6c08fc33-7a74-4617-9bee-1c1ecd3855b6";

            public static Guid WebhookResourceId
            {
                get { return new Guid(ResourceTypes.WebhookResource); }
            }
        }

        /// <summary>
        /// Identifiers for kinds of security descriptor, exposed only as Guid properties with no
        /// string constants.
        /// </summary>
        public class SecurityDescriptorTypes
        {
            public static Guid Generic 
            { 
                get { return new Guid("82903460-8691-454b-9721-5ce243c90c80"); } 
            }

            public static Guid File 
            { 
                get { return new Guid("86a12181-8c7e-435c-9be6-0f4ed37ff810"); } 
            }

            public static Guid Registry 
            { 
                get { return new Guid("b3cd3711-0de0-4f4a-adf4-6d26f3b2b047"); } 
            }

            public static Guid Service 
            { 
                get { return new Guid("542a092b-e6d2-4ab0-a6cf-528d7cb77ed7"); } 
            }

            public static Guid ServiceControlManager 
            { 
                get { return new Guid("49c96e0b-0d1c-42e1-9596-d3cef464c34a"); } 
            }

            public static Guid Volume 
            { 
                get { return new Guid("4e701940-2d4c-4e9e-bbdd-c3fc3041eaa5"); } 
            }

            public static Guid Printer 
            { 
                get { return new Guid("4e30873f-ee96-4555-9b9a-4029552624b6"); } 
            }

            public static Guid Share 
            { 
                get { return new Guid("3425cf1e-9133-4a1d-933d-389827eb76ae"); } 
            }

            public static Guid DCOM 
            { 
                get { return new Guid("b92f9dbe-217b-4862-87cd-8db8589bebb3"); } 
            }

            public static Guid Process 
            { 
                get { return new Guid("334f9fb8-d159-45bd-b538-79f1d4c4840a"); } 
            }

            public static Guid Thread 
            { 
                get { return new Guid("afae9593-5cf3-416a-bcbe-60c41d9f8ada"); } 
            }

            public static Guid Ams 
            { 
                get { return new Guid("dc1f730c-345a-4649-a5aa-06b162101395"); } 
            }
        }
    }

    namespace ClientItems
    {
        /// <summary>
        /// GuidAttribute fixes Type.GUID for this class. The class overrides neither
        /// LegacyClientItemNodeName nor OnGetLegacyClientXml, so GetLegacyClientXml emits a
        /// clientItem element with only itemId and name, and Command and Module do not appear in
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.GuidAttribute("0828617e-169b-4404-8e6a-96e62d396537")]
        [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/ClientItems/")]
        [Serializable]
        public class AgentPowershellCommandContract : BaseClientItemContract
        {
            /// <summary>
            /// Backing field for Command. The setter stores the value before calling
            /// NotifyPropertyChanged, so anything that call triggers reads the new command.
            /// </summary>
            private string _command;
            [DataMember]
            public string Command { 
                get {
                    return _command;
                }
                set {
                    _command = value;
                    this.NotifyPropertyChanged("Command");
                }
            }

            private string _module;
            /// <summary>
            /// A plain data member, so a null Module is still written, because EmitDefaultValue
            /// keeps its default of true.
            /// </summary>
            [DataMember]
            public string Module {
                get {
                    return _module;
                }
                set {
                    _module = value;
                    this.NotifyPropertyChanged("Module");
                }
            }
        }

        /// <summary>
        /// Keeps the script text in one field, exposed twice: Script for callers and ScriptHolder
        /// for serialization.
        /// </summary>
        [System.Runtime.InteropServices.GuidAttribute("cda4331c-d4da-4a89-891f-6534fe4f30d3")]
        [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/ClientItems/")]
        [Serializable]
        public class AgentPowershellScriptContract : BaseClientItemContract
        {
            /// <summary>
            /// Shared by Script and ScriptHolder, so both always show the same text.
            /// </summary>
            private string _script;

            /// <summary>
            /// Left out of the data contract by IgnoreDataMember. Its value reaches serialized
            /// output only through ScriptHolder.
            /// </summary>
            [IgnoreDataMember]
            public string Script
            {
                get{
                    return _script;
                }
                set {
                    _script = value;
                    NotifyPropertyChanged("Script");
                }
            }


            /// <summary>
            /// Serialized under the element name Script, so the output uses the public property's
            /// name while the value passes through CDataWrapper via the casts to and from string.
            /// EmitDefaultValue=false leaves the element out when the getter returns null. The
            /// setter writes _script directly and, unlike Script, raises no change notification, so
            /// deserialization fills the field without one.
            /// </summary>
            [Elderen.Serialization.DataContractAdapterIgnore(), DataMember(EmitDefaultValue = false, Name = "Script")]
            protected internal Elderen.Serialization.CDataWrapper ScriptHolder
            {
                get {
                    return (Elderen.Serialization.CDataWrapper)_script;
                } 
                set {
                    _script = (string)value;
                }
            }


        }


        /// <summary>
        /// Differs from BaseClientItemContract only in the legacy element name. For example,
        /// GetLegacyClientXml writes an applicationAction element carrying itemId and name.
        /// </summary>
        [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/ClientItems/"), System.Runtime.InteropServices.GuidAttribute("1658ff70-c346-41d1-8171-9b52f9bfb64c")]
        [Serializable]
        public class ApplicationActionBaseContract : BaseClientItemContract, IApplicationActionContract
        {
            protected override string LegacyClientItemNodeName
            {
                get { return "applicationAction"; }
            }
        }

        /// <summary>
        /// Like the action base, this changes only the legacy element name, to applicationFilter,
        /// and keeps the empty OnGetLegacyClientXml hook.
        /// </summary>
        [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/ClientItems/"), System.Runtime.InteropServices.GuidAttribute("bdd648af-3694-4c14-8749-ba9fa428019c")]
        [Serializable]
        public class ApplicationFilterBaseContract : BaseClientItemContract, IApplicationFilterContract
        {

            protected override string LegacyClientItemNodeName
            {
                get { return "applicationFilter"; }
            }
        }

        /// <summary>
        /// Common base for client items. It holds the identity in ItemId, an optional Name and an
        /// optional Signature, and implements IKeyedByGuid by exposing ItemId as the key.
        /// </summary>
        [DataContract(Namespace = "http://schemas.vendor.example/dc/Agent/ClientItems/"), System.Runtime.InteropServices.GuidAttribute("05aee414-99b7-4463-ad50-8529fa6f362f")]
        [Serializable]
        public class BaseClientItemContract : BaseContract, IClientItemContract, IKeyedByGuid
        {
            #region xml serialization namespaces

            /// <summary>
            /// Builds a new XmlSerializerNamespaces on each read, mapping five prefixes: arr and
            /// mss from XmlDictionaryGlobals values, plus adc, adca and adcac for this contract
            /// family. Each caller gets its own instance, so adding to it does not affect others.
            /// XmlIgnore keeps the property itself out of XmlSerializer data.
            /// </summary>
            [XmlIgnore, XmlNamespaceDeclarations()]
            public static XmlSerializerNamespaces xmlns {
                get
                {
                    XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
                    namespaces.Add("arr", XmlDictionaryGlobals.SerializationArrayNamespace.Value);
                    namespaces.Add("mss", XmlDictionaryGlobals.SerializationNamespace.Value);
                    namespaces.Add("adc", "http://schemas.vendor.example/dc/");
                    namespaces.Add("adca", "http://schemas.vendor.example/dc/Agent/");
                    namespaces.Add("adcac", "http://schemas.vendor.example/dc/Agent/ClientItems/");
                    return namespaces;
                }
            }
            #endregion


            /// <summary>
            /// Starts as Guid.Empty until a value is assigned.
            /// </summary>
            private Guid _itemId = Guid.Empty;
            /// <summary>
            /// IsRequired=true makes DataContractSerializer reject input that lacks an ItemId
            /// element, instead of leaving it at Guid.Empty.
            /// </summary>
            [DataMember(IsRequired=true)]
            public Guid ItemId {
                get
                {
                    return _itemId;
                }
                set
                {
                    _itemId = value;
                    this.NotifyPropertyChanged("ItemId");
                }
            }


            #region IKeyedByGuid Members
            /// <summary>
            /// Explicit implementation, reachable only through an IKeyedByGuid reference. It reads
            /// ItemId on every call, so assigning a new ItemId also changes the key.
            /// </summary>
            Guid IKeyedByGuid.Key
            {
                get { return this.ItemId; }
            }
            #endregion


            private string _name;
            /// <summary>
            /// Optional on input: a missing element leaves Name null. It is virtual, so subclasses
            /// may override it.
            /// </summary>
            [DataMember(IsRequired=false)]
            public virtual string Name {
                get
                {
                    return _name;
                }
                set
                {
                    _name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }

            private XmlWrapper _signature;
            /// <summary>
            /// EmitDefaultValue=true writes the member even when it is null, as a nil element, so
            /// serialized output always contains a Signature element.
            /// </summary>
            [DataMember(IsRequired=false, EmitDefaultValue=true)]
            public virtual XmlWrapper Signature {
                get 
                {
                    return _signature;
                }
                set
                {
                    _signature = value;
                    this.NotifyPropertyChanged("Signature");
                }
            }

            /// <summary>
            /// Opens one element named by LegacyClientItemNodeName, adds itemId and name
            /// attributes, lets OnGetLegacyClientXml add more, then closes the element and returns
            /// the text. No XML declaration is written, and Formatting.None keeps the result on one
            /// line. For example, an ApplicationFilterBaseContract named Calc yields a single
            /// self-closing applicationFilter element with those two attributes.
            /// </summary>
            public virtual string GetLegacyClientXml()
            {
                using (StringWriter stringWriter = new StringWriter())
                {
                    using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter) { Formatting = Formatting.None })
                    {
                        xmlWriter.WriteStartElement(LegacyClientItemNodeName);
                        // Reads the field directly, in Guid.ToString() form: 32 lowercase hex
                        // digits split by hyphens.
                        xmlWriter.WriteAttributeString("itemId", this._itemId.ToString());
                        xmlWriter.WriteAttributeString("name", this._name);
                        // Runs after both base attributes are written, so an override can still
                        // add attributes before it writes any child element. Once content has been
                        // written, the writer no longer accepts attributes.
                        OnGetLegacyClientXml(xmlWriter);
                        xmlWriter.WriteEndElement();
                        // Pushes any text the XmlTextWriter still buffers into the StringWriter.
                        // Reading the string before this could return incomplete XML.
                        xmlWriter.Flush();
                        return stringWriter.ToString();
                    }
                }
            }

            /// <summary>
            /// Element name used by GetLegacyClientXml. It defaults to clientItem, and the action
            /// and filter bases override it.
            /// </summary>
            protected virtual string LegacyClientItemNodeName
            {
                get {
                    return "clientItem";
                }
            }

            /// <summary>
            /// Empty here, so the base element carries only itemId and name. An override that
            /// called WriteEndElement would close the item element itself, and GetLegacyClientXml's
            /// own WriteEndElement would then fail.
            /// </summary>
            protected virtual void OnGetLegacyClientXml(XmlTextWriter xmlWriter)
            {
            }

        }

    }
}
