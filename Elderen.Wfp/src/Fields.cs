using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// Each GUID here is used as a FilterCondition.FieldKey. It must equal the key the filtering
    /// engine defines for that field, so these values cannot be edited or regenerated. IPv4 and
    /// IPv6 addresses have separate keys. A condition must use the key that fits the layer the
    /// filter is added to. Otherwise the engine rejects the filter or the condition never matches.
    /// </summary>
    public static class Fields
    {
        /// <summary>
        /// The user identifier associated with inbound and outbound packets of a connection, inbound fragmented
        /// packets, and inbound and outbound listening sockets.
        /// </summary>
        public static readonly Guid AleUserId = new Guid("af043a0a-b34d-4f86-979c-c90371af6e66");
        /// <summary>
        /// The type of interface over which a connection was made.
        /// </summary>
        public static readonly Guid InterfaceTypeId = new Guid("daf8cd14-e09e-4c93-a5ae-c5c13b73ffca");
        /// <summary>
        /// The type of tunnel over which a connection was made.
        /// </summary>
        public static readonly Guid TunnelTypeId = new Guid("77a40437-8779-4868-a261-f5a902f1c0cd");
        /// <summary>
        /// The index of the source interface when the packet was forwarded, or the index of the interface over which a
        /// packet is sent.
        /// </summary>
        public static readonly Guid IpForwardInterfaceId = new Guid("1076b8a5-6323-4c5e-9810-e8d3fc9e6136");
        /// <summary>
        /// The IP protocol of a packet or connection.
        /// </summary>
        public static readonly Guid IpProtocolId = new Guid("3971ef2b-623e-4f9a-8cb1-6e79b806b9a7");
        /// <summary>
        /// The IP local port of a packet or connection.
        /// </summary>
        public static readonly Guid IpLocalPortId = new Guid("0c1ba1af-5765-453f-af22-a8f791ac775b");
        /// <summary>
        /// The IP remote port of a packet or connection.
        /// </summary>
        public static readonly Guid IpRemotePortId = new Guid("c35a604d-d22b-4e1a-91b4-68f674ee674b");
        /// <summary>
        /// Reserved for future use.
        /// </summary>
        public static readonly Guid FlagsId = new Guid("632ce23b-5167-435c-86d7-e903684aa80c");
        /// <summary>
        /// The traffic direction of a packet or connection.
        /// </summary>
        public static readonly Guid DirectionId = new Guid("8784c146-ca97-44d6-9fd1-19fb1840cbf7");
        /// <summary>
        /// The index of the interface over which the packet or connection is sent or received.
        /// </summary>
        public static readonly Guid InterfaceIndexId = new Guid("667fd755-d695-434a-8af5-d3835a1259bc");
        /// <summary>
        /// The fully-qualified application name of a packet, connection, or listening socket.
        /// </summary>
        public static readonly Guid AleAppId = new Guid("d78e1e87-8644-4ea5-9437-d809ecefc971");
        /// <summary>
        /// The IPv4 local address of a packet or connection.
        /// </summary>
        public static readonly Guid IpLocalAddressV4Id = new Guid("03a629cb-6e52-49f8-9c41-5709633c09cf");
        /// <summary>
        /// The IPv6 local address of a packet or connection.
        /// </summary>
        public static readonly Guid IpLocalAddressV6Id = new Guid("2381be84-7524-45b3-a05b-1e637d9c7a6a");
        /// <summary>
        /// The IPv4 remote address of a packet or connection.
        /// </summary>
        public static readonly Guid IpRemoteAddressV4Id = new Guid("1febb610-3bcc-45e1-bc36-2e067e2cb186");
        /// <summary>
        /// The IPv6 remote address of a packet or connection.
        /// </summary>
        public static readonly Guid IpRemoteAddressV6Id = new Guid("246e1d8c-8bee-4018-9b98-31d4582f3361");
    }
}
