/*
 * Holds the parts of Windows well-known security identifiers as constants: relative identifiers
 * (RIDs) that become a SID's subauthorities, and six-byte identifier authorities that form its
 * top-level issuer. A SID string reads S-1-authority-subauthorities, so SECURITY_NT_AUTHORITY,
 * whose last byte is 5, followed by SECURITY_LOCAL_SYSTEM_RID 0x12 gives S-1-5-18. Many RIDs share
 * a number, because a RID means something only together with its authority and any RIDs before it.
 */
namespace Elderen.Security {
    using Elderen.Win32;

    /// <summary>
    /// Constants are typed ulong, though every value here fits in 32 bits, the size of one SID
    /// subauthority.
    /// </summary>
    public class Sids {
        /// <summary>
        /// Zero under the null authority gives the null SID S-1-0-0; the same zero under the world
        /// authority gives Everyone, S-1-1-0, and under the local authority S-1-2-0.
        /// </summary>
        internal const ulong SECURITY_NULL_RID = (0x00000000L);
        internal const ulong SECURITY_WORLD_RID = (0x00000000L);
        internal const ulong SECURITY_LOCAL_RID = (0x00000000L);
        internal const ulong SECURITY_LOCAL_LOGON_RID = (0x00000001L);
        /// <summary>
        /// Creator SIDs use authority 3: owner 0, group 1, owner server 2, group server 3 and owner
        /// rights 4, so owner rights is S-1-3-4.
        /// </summary>
        internal const ulong SECURITY_CREATOR_OWNER_RID = (0x00000000L);
        internal const ulong SECURITY_CREATOR_GROUP_RID = (0x00000001L);
        internal const ulong SECURITY_CREATOR_OWNER_SERVER_RID = (0x00000002L);
        internal const ulong SECURITY_CREATOR_GROUP_SERVER_RID = (0x00000003L);
        internal const ulong SECURITY_CREATOR_OWNER_RIGHTS_RID = (0x00000004L);
        // S-1-5 NT Authority SIDs.
        internal const ulong SECURITY_DIALUP_RID = (0x00000001L);
        /// <summary>
        /// These RIDs follow the NT authority directly: network 2 gives S-1-5-2 and interactive 4
        /// gives S-1-5-4.
        /// </summary>
        internal const ulong SECURITY_NETWORK_RID = (0x00000002L);
        internal const ulong SECURITY_BATCH_RID = (0x00000003L);
        internal const ulong SECURITY_INTERACTIVE_RID = (0x00000004L);
        /// <summary>
        /// A logon SID has three subauthorities, this RID plus two values for the session, as
        /// S-1-5-5-X-Y, which is the count stated on the next line.
        /// </summary>
        internal const ulong SECURITY_LOGON_IDS_RID = (0x00000005L);
        internal const ulong SECURITY_LOGON_IDS_RID_COUNT = (0x00000003L);
        internal const ulong SECURITY_SERVICE_RID = (0x00000006L);
        internal const ulong SECURITY_ANONYMOUS_LOGON_RID = (0x00000007L);
        internal const ulong SECURITY_PROXY_RID = (0x00000008L);
        internal const ulong SECURITY_ENTERPRISE_CONTROLLERS_RID = (0x00000009L);
        /// <summary>
        /// Alias of the enterprise controllers RID, so both names give S-1-5-9.
        /// </summary>
        internal const ulong SECURITY_SERVER_LOGON_RID = SECURITY_ENTERPRISE_CONTROLLERS_RID;
        internal const ulong SECURITY_PRINCIPAL_SELF_RID = (0x0000000AL);
        internal const ulong SECURITY_AUTHENTICATED_USER_RID = (0x0000000BL);
        internal const ulong SECURITY_RESTRICTED_CODE_RID = (0x0000000CL);
        internal const ulong SECURITY_TERMINAL_SERVER_RID = (0x0000000DL);
        internal const ulong SECURITY_REMOTE_LOGON_RID = (0x0000000EL);
        internal const ulong SECURITY_THIS_ORGANIZATION_RID = (0x0000000FL);
        /// <summary>
        /// 0x11 is 17 and 0x12 is 18, giving S-1-5-17 and S-1-5-18; local service and network
        /// service follow as S-1-5-19 and S-1-5-20.
        /// </summary>
        internal const ulong SECURITY_IUSER_RID = (0x00000011L);
        internal const ulong SECURITY_LOCAL_SYSTEM_RID = (0x00000012L);
        internal const ulong SECURITY_LOCAL_SERVICE_RID = (0x00000013L);
        internal const ulong SECURITY_NETWORK_SERVICE_RID = (0x00000014L);
        /// <summary>
        /// 0x15 is 21: domain and machine SIDs start with S-1-5-21 and carry three more non-unique
        /// subauthorities, the count given below, before any account RID.
        /// </summary>
        internal const ulong SECURITY_NT_NON_UNIQUE = (0x00000015L);
        internal const ulong SECURITY_NT_NON_UNIQUE_SUB_AUTH_COUNT = (0x00000003L);
        internal const ulong SECURITY_ENTERPRISE_READONLY_CONTROLLERS_RID = (0x00000016L);
        /// <summary>
        /// 0x20 is 32, the built-in domain; the DOMAIN_ALIAS RIDs further down are appended to it,
        /// as in S-1-5-32-544.
        /// </summary>
        internal const ulong SECURITY_BUILTIN_DOMAIN_RID = (0x00000020L);
        internal const ulong SECURITY_WRITE_RESTRICTED_CODE_RID = (0x00000021L);
        /// <summary>
        /// 0x1F2 is 498 and, like the account RIDs that follow, is appended to a domain SID.
        /// </summary>
        internal const ulong DOMAIN_GROUP_RID_ENTERPRISE_READONLY_DOMAIN_CONTROLLERS = (0x000001F2L);

        internal const ulong FOREST_USER_RID_MAX = (0x000001F3L);

        // Well-known users.

        internal const ulong DOMAIN_USER_RID_ADMIN = (0x000001F4L);
        /// <summary>
        /// With the administrator RID above at 0x1F4 = 500, guest is 501 and krbtgt is 502; each
        /// follows a domain SID, as in S-1-5-21-a-b-c-501.
        /// </summary>
        internal const ulong DOMAIN_USER_RID_GUEST = (0x000001F5L);
        internal const ulong DOMAIN_USER_RID_KRBTGT = (0x000001F6L);

        /// <summary>
        /// 0x3E7 is 999, so each well-known user RID here lies between 500 and 999.
        /// </summary>
        internal const ulong DOMAIN_USER_RID_MAX = (0x000003E7L);

        // Well-known groups.
        internal const ulong DOMAIN_GROUP_RID_ADMINS = (0x00000200L);
        /// <summary>
        /// Groups start at 0x200 = 512 for domain admins, so users is 513 and guests 514; these
        /// also follow a domain SID.
        /// </summary>
        internal const ulong DOMAIN_GROUP_RID_USERS = (0x00000201L);
        internal const ulong DOMAIN_GROUP_RID_GUESTS = (0x00000202L);
        internal const ulong DOMAIN_GROUP_RID_COMPUTERS = (0x00000203L);
        internal const ulong DOMAIN_GROUP_RID_CONTROLLERS = (0x00000204L);
        internal const ulong DOMAIN_GROUP_RID_CERT_ADMINS = (0x00000205L);
        internal const ulong DOMAIN_GROUP_RID_SCHEMA_ADMINS = (0x00000206L);
        internal const ulong DOMAIN_GROUP_RID_ENTERPRISE_ADMINS = (0x00000207L);
        internal const ulong DOMAIN_GROUP_RID_POLICY_ADMINS = (0x00000208L);
        internal const ulong DOMAIN_GROUP_RID_READONLY_CONTROLLERS = (0x00000209L);

        // well-known aliases

        internal const ulong DOMAIN_ALIAS_RID_ADMINS = (0x00000220L);
        /// <summary>
        /// Aliases start at 0x220 = 544 for administrators, giving S-1-5-32-544, then users
        /// S-1-5-32-545 and guests S-1-5-32-546.
        /// </summary>
        internal const ulong DOMAIN_ALIAS_RID_USERS = (0x00000221L);
        internal const ulong DOMAIN_ALIAS_RID_GUESTS = (0x00000222L);
        internal const ulong DOMAIN_ALIAS_RID_POWER_USERS = (0x00000223L);

        internal const ulong DOMAIN_ALIAS_RID_ACCOUNT_OPS = (0x00000224L);
        internal const ulong DOMAIN_ALIAS_RID_SYSTEM_OPS = (0x00000225L);
        internal const ulong DOMAIN_ALIAS_RID_PRINT_OPS = (0x00000226L);
        internal const ulong DOMAIN_ALIAS_RID_BACKUP_OPS = (0x00000227L);

        /// <summary>
        /// The values go up by one from 0x228 = 552 to 0x232 = 562.
        /// </summary>
        internal const ulong DOMAIN_ALIAS_RID_REPLICATOR = (0x00000228L);
        internal const ulong DOMAIN_ALIAS_RID_RAS_SERVERS = (0x00000229L);
        internal const ulong DOMAIN_ALIAS_RID_PREW2KCOMPACCESS = (0x0000022AL);
        internal const ulong DOMAIN_ALIAS_RID_REMOTE_DESKTOP_USERS = (0x0000022BL);
        internal const ulong DOMAIN_ALIAS_RID_NETWORK_CONFIGURATION_OPS = (0x0000022CL);
        internal const ulong DOMAIN_ALIAS_RID_INCOMING_FOREST_TRUST_BUILDERS = (0x0000022DL);

        internal const ulong DOMAIN_ALIAS_RID_MONITORING_USERS = (0x0000022EL);
        internal const ulong DOMAIN_ALIAS_RID_LOGGING_USERS = (0x0000022FL);
        internal const ulong DOMAIN_ALIAS_RID_AUTHORIZATIONACCESS = (0x00000230L);
        internal const ulong DOMAIN_ALIAS_RID_TS_LICENSE_SERVERS = (0x00000231L);
        internal const ulong DOMAIN_ALIAS_RID_DCOM_USERS = (0x00000232L);
        internal const ulong DOMAIN_ALIAS_RID_IUSERS = (0x00000238L);
        internal const ulong DOMAIN_ALIAS_RID_CRYPTO_OPERATORS = (0x00000239L);
        internal const ulong DOMAIN_ALIAS_RID_CACHEABLE_PRINCIPALS_GROUP = (0x0000023BL);
        internal const ulong DOMAIN_ALIAS_RID_NON_CACHEABLE_PRINCIPALS_GROUP = (0x0000023CL);
        internal const ulong DOMAIN_ALIAS_RID_EVENT_LOG_READERS_GROUP = (0x0000023DL);
        internal const ulong DOMAIN_ALIAS_RID_CERTSVC_DCOM_ACCESS_GROUP = (0x0000023EL);
        /// <summary>
        /// Mandatory label RIDs go under the mandatory label authority, whose last byte is 16:
        /// untrusted is S-1-16-0, low 0x1000 is S-1-16-4096 and medium 0x2000 is S-1-16-8192.
        /// </summary>
        internal const ulong SECURITY_MANDATORY_UNTRUSTED_RID = (0x00000000L);
        internal const ulong SECURITY_MANDATORY_LOW_RID = (0x00001000L);
        internal const ulong SECURITY_MANDATORY_MEDIUM_RID = (0x00002000L);
        /// <summary>
        /// 0x2000 + 0x100 = 0x2100, or 8448, so medium plus falls between medium (8192) and high
        /// (12288).
        /// </summary>
        internal const ulong SECURITY_MANDATORY_MEDIUM_PLUS_RID = (SECURITY_MANDATORY_MEDIUM_RID + 0x100);

        internal const ulong SECURITY_MANDATORY_HIGH_RID = (0x00003000L);
        /// <summary>
        /// System is 0x4000 = 16384 and protected process is 0x5000 = 20480, each 0x1000 above the
        /// level before it.
        /// </summary>
        internal const ulong SECURITY_MANDATORY_SYSTEM_RID = (0x00004000L);
        internal const ulong SECURITY_MANDATORY_PROTECTED_PROCESS_RID = (0x00005000L);
        // Universal well-known SIDs
        // ======================== SECURITY_NULL_SID_AUTHORITY =======================
        // well-known-sid-type SECURITY_NULL_SID_AUTHORITY           SECURITY_NULL_RID
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_NULL_SID_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 0 });
        // well-known-sid-type SECURITY_NULL_SID_AUTHORITY           SECURITY_WORLD_SID_AUTHORITY  SECURITY_WORLD_RID
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_WORLD_SID_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY() { Value = new byte[] { 0, 0, 0, 0, 0, 1 } };
        // ======================== SECURITY_LOCAL_SID_AUTHORITY ======================
        // well-known-sid-type SECURITY_LOCAL_SID_AUTHORITY          SECURITY_LOCAL_RID
        // well-known-sid-type SECURITY_LOCAL_SID_AUTHORITY          SECURITY_LOCAL_LOGON_RID
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_LOCAL_SID_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 2 });
        // ======================== SECURITY_CREATOR_SID_AUTHORITY ====================
        // well-known-sid-type SECURITY_CREATOR_SID_AUTHORITY        SECURITY_CREATOR_OWNER_RID
        // well-known-sid-type SECURITY_CREATOR_SID_AUTHORITY        SECURITY_CREATOR_GROUP_RID
        // well-known-sid-type SECURITY_CREATOR_SID_AUTHORITY        SECURITY_CREATOR_OWNER_SERVER_RID
        // well-known-sid-type SECURITY_CREATOR_SID_AUTHORITY        SECURITY_CREATOR_GROUP_SERVER_RID
        // well-known-sid-type SECURITY_CREATOR_SID_AUTHORITY        SECURITY_CREATOR_OWNER_RIGHTS_RID
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_CREATOR_SID_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 3 });
        // ======================== SECURITY_NON_UNIQUE_AUTHORITY ======================
        // well-known-sid-type SECURITY_NON_UNIQUE_AUTHORITY         SECURITY_NT_NON_UNIQUE
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_NON_UNIQUE_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 4 });
        // ======================== SECURITY_RESOURCE_MANAGER_AUTHORITY ===============
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_RESOURCE_MANAGER_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 9 });
        // NT well-known SIDs
        // Win32 Authority = SECURITY_NT_AUTHORITY
        // ==================== SECURITY_NT_AUTHORITY -> Domain IDs ===================
        // well-known-sid-type SECURITY_NT_AUTHORITY                 SECURITY_BUILTIN_DOMAIN_RID
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_NT_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 5 });
        // ========================= SECURITY_MANDATORY_LABEL_AUTHORITY ===============
        internal static readonly Win32Native.SID_IDENTIFIER_AUTHORITY SECURITY_MANDATORY_LABEL_AUTHORITY = new Win32Native.SID_IDENTIFIER_AUTHORITY(new byte[] { 0, 0, 0, 0, 0, 16 });

        /// <summary>
        /// The authority fields above are static readonly six-byte big-endian values whose only
        /// nonzero byte is the last: 0 null, 1 world, 2 local, 3 creator, 4 non-unique, 9 resource
        /// manager, 5 NT and 16 mandatory label. Instances of the class carry no state.
        /// </summary>
        public Sids() { }
    }
}
