/*
 * Collects the XML names used for approval metadata, almost all in one shared URN namespace, so
 * code that reads and writes that metadata uses the same XName values instead of literal strings.
 */
namespace Zendedex.Data.Contracts.Constants
{
    /// <summary>
    /// Each static readonly XName is built once from the "{namespace}local" expanded form; XName
    /// instances are atomized, so comparing a name read from XML against these fields with ==
    /// works.
    /// </summary>
    public static class ApprovalMetadata
    {
        /// <summary>
        /// The three prefixes are plain strings ending in a dot, not XNames, because text is
        /// appended before conversion: FileHashPrefix + "abc" converts to local name "Hash.abc" in
        /// the shared namespace.
        /// </summary>
        public const string FileHashPrefix = "{urn://metadata.elderen.com/}Hash.";
        public const string ParentFileHashPrefix = "{urn://metadata.elderen.com/}ParentHash.";
        public const string SecondaryFileHashPrefix = "{urn://metadata.elderen.com/}SecondaryHash.";
        public static readonly System.Xml.Linq.XName ExceptionMessage = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ExceptionMessage"));
        public static readonly System.Xml.Linq.XName Exception = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}Exception"));
        /// <summary>
        /// The field names differ from the XML names: these two map to the shorter local names
        /// SPApproverId and SPApproverName.
        /// </summary>
        public static readonly System.Xml.Linq.XName SharePointApproverId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}SPApproverId"));
        public static readonly System.Xml.Linq.XName SharePointApproverName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}SPApproverName"));
        /// <summary>
        /// The local name is lowercase "sha1", unlike its capitalized siblings; XML names are
        /// case-sensitive, so it must be matched exactly.
        /// </summary>
        public static readonly System.Xml.Linq.XName Sha1Hash = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}sha1"));
        public static readonly System.Xml.Linq.XName FileId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}FileId"));
        public static readonly System.Xml.Linq.XName PolicyId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}PolicyId"));
        /// <summary>
        /// Stored under local name UserReason, not UserProvidedReason.
        /// </summary>
        public static readonly System.Xml.Linq.XName UserProvidedReason = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}UserReason"));
        public static readonly System.Xml.Linq.XName UserName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}UserName"));
        public static readonly System.Xml.Linq.XName ApprovedDuration = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ApprovedDuration"));
        public static readonly System.Xml.Linq.XName FilePath = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}FilePath"));
        public static readonly System.Xml.Linq.XName AgentId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}AgentId"));
        /// <summary>
        /// The parent and secondary variants use local names ParentSha1 and SecondarySha1, not
        /// ParentSha1Hash or SecondarySha1Hash.
        /// </summary>
        public static readonly System.Xml.Linq.XName ParentSha1Hash = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ParentSha1"));
        public static readonly System.Xml.Linq.XName ParentFileId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ParentFileId"));
        public static readonly System.Xml.Linq.XName SecondarySha1Hash = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}SecondarySha1"));
        public static readonly System.Xml.Linq.XName SecondaryFileId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}SecondaryFileId"));
        public static readonly System.Xml.Linq.XName Commandline = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}Commandline"));
        public static readonly System.Xml.Linq.XName IsEndpointApproval = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}IsEndpointApproval"));
        public static readonly System.Xml.Linq.XName ApproverSid = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ApproverSid"));
        public static readonly System.Xml.Linq.XName ApproverName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ApproverName"));
        /// <summary>
        /// These two use a different namespace ending in "Agent/", so they never match an element
        /// with the same local name in the shared namespace.
        /// </summary>
        public static readonly System.Xml.Linq.XName ApprovalConsumedByProcessId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/Agent/}ConsumedByProcessId"));
        public static readonly System.Xml.Linq.XName ApprovalConsumedByProcessPath = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/Agent/}ConsumedByProcessPath"));
        public static readonly System.Xml.Linq.XName ChallengeV1 = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ChallengeV1"));
        public static readonly System.Xml.Linq.XName UserId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}UserId"));
        public static readonly System.Xml.Linq.XName UserSid = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}UserSid"));
        public static readonly System.Xml.Linq.XName ApprovalId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ApprovalId"));
        public static readonly System.Xml.Linq.XName InitiatorId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}InitiatorId"));
        public static readonly System.Xml.Linq.XName InitiatorName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}InitiatorName"));
        public static readonly System.Xml.Linq.XName InitiatorUserName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}InitiatorUserName"));
        public static readonly System.Xml.Linq.XName ProcessId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ProcessId"));
        public static readonly System.Xml.Linq.XName ProcessName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ProcessName"));
        public static readonly System.Xml.Linq.XName PolicyName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}PolicyName"));
        public static readonly System.Xml.Linq.XName AgentName = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}AgentName"));
        public static readonly System.Xml.Linq.XName ApproverId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}ApproverId"));
        public static readonly System.Xml.Linq.XName TaskInstanceId = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}TaskInstanceId"));
        /// <summary>
        /// One XName whose local name contains dots; it matches only an element or attribute with
        /// that whole local name, not three separate names.
        /// </summary>
        public static readonly System.Xml.Linq.XName SecurityRatingPrefix = ((System.Xml.Linq.XName)("{urn://metadata.elderen.com/}SecurityRatingLevel.SecurityRatingSystemId.SecurityRatingProviderId"));
    }
}
