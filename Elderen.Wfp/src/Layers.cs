/*
 * Holds a fixed table of named Guid values, grouped by family and by V4 or V6 suffix, so other
 * code can name a layer key instead of writing a literal. Every field is static readonly and gets
 * its value by parsing a string once, when the class is first touched. Nothing here changes
 * afterwards, and callers read the values as Layers.Name with no setup or call order.
 */
using System;

namespace Elderen.Wfp
{
    /// <summary>
    /// Static, so it has no instances. The fields are readonly rather than const because C# cannot
    /// declare a Guid as const. A string that failed to parse would throw FormatException from the
    /// type initializer. That would then appear as TypeInitializationException on the first access
    /// to any field, not only the bad one.
    /// </summary>
    public static class Layers
    {
        /// <summary>
        /// The fourteen families from InboundIppacket through AleFlowEstablished each come as four
        /// fields in a fixed order: V4, V4Discard, V6, V6Discard, which gives 56 fields in this
        /// pattern. Each Discard field is its own Guid and is not derived from its partner, so a
        /// comparison must name it explicitly.
        /// </summary>
        public static readonly Guid
InboundIppacketV4 = new Guid("c86fd1bf-21cd-497e-a0bb-17425c885c58");

        /// <summary>
        /// Guid is a value type, so reading a field yields a copy and == compares all 16 bytes. No
        /// caller can alter the stored value through the field.
        /// </summary>
        public static readonly Guid
        InboundIppacketV4Discard = new Guid("b5a230d0-a8c0-44f2-916e-991b53ded1f7");

        public static readonly Guid
        InboundIppacketV6 = new Guid("f52032cb-991c-46e7-971d-2601459a91ca");

        public static readonly Guid
        InboundIppacketV6Discard = new Guid("bb24c279-93b4-47a2-83ad-ae1698b50885");

        public static readonly Guid
        OutboundIppacketV4 = new Guid("1e5c9fae-8a84-4135-a331-950b54229ecd");

        public static readonly Guid
        OutboundIppacketV4Discard = new Guid("08e4bcb5-b647-48f3-953c-e5ddbd03937e");

        public static readonly Guid
        OutboundIppacketV6 = new Guid("a3b3ab6b-3564-488c-9117-f34e82142763");

        public static readonly Guid
        OutboundIppacketV6Discard = new Guid("9513d7c4-a934-49dc-91a7-6ccb80cc02e3");

        /// <summary>
        /// Ipforward has no Inbound or Outbound prefix, unlike the families on either side, but
        /// keeps the same four-field order.
        /// </summary>
        public static readonly Guid
        IpforwardV4 = new Guid("a82acc24-4ee1-4ee1-b465-fd1d25cb10a4");

        public static readonly Guid
        IpforwardV4Discard = new Guid("9e9ea773-2fae-4210-8f17-34129ef369eb");

        public static readonly Guid
        IpforwardV6 = new Guid("7b964818-19c7-493a-b71f-832c3684d28c");

        public static readonly Guid
        IpforwardV6Discard = new Guid("31524a5d-1dfe-472f-bb93-518ee945d8a2");

        /// <summary>
        /// The Transport families repeat the Ippacket layout, again split into Inbound and Outbound
        /// with a Discard field for each address family.
        /// </summary>
        public static readonly Guid
        InboundTransportV4 = new Guid("5926dfc8-e3cf-4426-a283-dc393f5d0f9d");

        public static readonly Guid
        InboundTransportV4Discard = new Guid("ac4a9833-f69d-4648-b261-6dc84835ef39");

        public static readonly Guid
        InboundTransportV6 = new Guid("634a869f-fc23-4b90-b0c1-bf620a36ae6f");

        public static readonly Guid
        InboundTransportV6Discard = new Guid("2a6ff955-3b2b-49d2-9848-ad9d72dcaab7");

        public static readonly Guid
        OutboundTransportV4 = new Guid("09e61aea-d214-46e2-9b21-b26b0b2f28c8");

        public static readonly Guid
        OutboundTransportV4Discard = new Guid("c5f10551-bdb0-43d7-a313-50e211f4d68a");

        public static readonly Guid
        OutboundTransportV6 = new Guid("e1735bde-013f-4655-b351-a49e15762df0");

        public static readonly Guid
        OutboundTransportV6Discard = new Guid("f433df69-ccbd-482e-b9b2-57165658c3b3");

        /// <summary>
        /// Stream and DatagramData have no direction prefix. StreamPacket further down is a
        /// separate pair with no Discard fields, not part of this group.
        /// </summary>
        public static readonly Guid
        StreamV4 = new Guid("3b89653c-c170-49e4-b1cd-e0eeeee19a3e");

        public static readonly Guid
        StreamV4Discard = new Guid("25c4c2c2-25ff-4352-82f9-c54a4a4726dc");

        public static readonly Guid
        StreamV6 = new Guid("47c9137a-7ec4-46b3-b6e4-48e926b1eda4");

        public static readonly Guid
        StreamV6Discard = new Guid("10a59fc7-b628-4c41-9eb8-cf37d55103cf");

        public static readonly Guid
        DatagramDataV4 = new Guid("3d08bf4e-45f6-4930-a922-417098e20027");

        public static readonly Guid
        DatagramDataV4Discard = new Guid("18e330c6-7248-4e52-aaab-472ed67704fd");

        public static readonly Guid
        DatagramDataV6 = new Guid("fa45fe2f-3cba-4427-87fc-57b9a4b10d00");

        public static readonly Guid
        DatagramDataV6Discard = new Guid("09d1dfe1-9b86-4a42-be9d-8c315b92a5d0");

        /// <summary>
        /// IcmpError returns to the Inbound/Outbound split used by Ippacket and Transport.
        /// </summary>
        public static readonly Guid
        InboundIcmpErrorV4 = new Guid("61499990-3cb6-4e84-b950-53b94b6964f3");

        public static readonly Guid
        InboundIcmpErrorV4Discard = new Guid("a6b17075-ebaf-4053-a4e7-213c8121ede5");

        public static readonly Guid
        InboundIcmpErrorV6 = new Guid("65f9bdff-3b2d-4e5d-b8c6-c720651fe898");

        public static readonly Guid
        InboundIcmpErrorV6Discard = new Guid("a6e7ccc0-08fb-468d-a472-9771d5595e09");

        public static readonly Guid
        OutboundIcmpErrorV4 = new Guid("41390100-564c-4b32-bc1d-718048354d7c");

        public static readonly Guid
        OutboundIcmpErrorV4Discard = new Guid("b3598d36-0561-4588-a6bf-e955e3f6264b");

        public static readonly Guid
        OutboundIcmpErrorV6 = new Guid("7fb03b60-7b8d-4dfa-badd-980176fc4e12");

        public static readonly Guid
        OutboundIcmpErrorV6Discard = new Guid("65f2e647-8d0c-4f47-b19b-33a4d3f1357c");

        /// <summary>
        /// AleResourceAssignment through AleFlowEstablished share the Ale prefix and keep the
        /// four-field pattern. The Ale families defined later come only as V4/V6 pairs.
        /// </summary>
        public static readonly Guid
        AleResourceAssignmentV4 = new Guid("1247d66d-0b60-4a15-8d44-7155d0f53a0c");

        public static readonly Guid
        AleResourceAssignmentV4Discard = new Guid("0b5812a2-c3ff-4eca-b88d-c79e20ac6322");

        public static readonly Guid
        AleResourceAssignmentV6 = new Guid("55a650e1-5f0a-4eca-a653-88f53b26aa8c");

        public static readonly Guid
        AleResourceAssignmentV6Discard = new Guid("cbc998bb-c51f-4c1a-bb4f-9775fcacab2f");

        public static readonly Guid
        AleAuthListenV4 = new Guid("88bb5dad-76d7-4227-9c71-df0a3ed7be7e");

        public static readonly Guid
        AleAuthListenV4Discard = new Guid("371dfada-9f26-45fd-b4eb-c29eb212893f");

        public static readonly Guid
        AleAuthListenV6 = new Guid("7ac9de24-17dd-4814-b4bd-a9fbc95a321b");

        public static readonly Guid
        AleAuthListenV6Discard = new Guid("60703b07-63c8-48e9-ada3-12b1af40a617");

        public static readonly Guid
        AleAuthRecvAcceptV4 = new Guid("e1cd9fe7-f4b5-4273-96c0-592e487b8650");

        public static readonly Guid
        AleAuthRecvAcceptV4Discard = new Guid("9eeaa99b-bd22-4227-919f-0073c63357b1");

        public static readonly Guid
        AleAuthRecvAcceptV6 = new Guid("a3b42c97-9f04-4672-b87e-cee9c483257f");

        public static readonly Guid
        AleAuthRecvAcceptV6Discard = new Guid("89455b97-dbe1-453f-a224-13da895af396");

        public static readonly Guid
        AleAuthConnectV4 = new Guid("c38d57d1-05a7-4c33-904f-7fbceee60e82");

        public static readonly Guid
        AleAuthConnectV4Discard = new Guid("d632a801-f5ba-4ad6-96e3-607017d9836a");

        public static readonly Guid
        AleAuthConnectV6 = new Guid("4a72393b-319f-44bc-84c3-ba54dcb3b6b4");

        public static readonly Guid
        AleAuthConnectV6Discard = new Guid("c97bc3b8-c9a3-4e33-8695-8e17aad4de09");

        public static readonly Guid
        AleFlowEstablishedV4 = new Guid("af80470a-5596-4c13-9992-539e6fe57967");

        public static readonly Guid
        AleFlowEstablishedV4Discard = new Guid("146ae4a9-a1d2-4d43-a31a-4c42682b8e4f");

        public static readonly Guid
        AleFlowEstablishedV6 = new Guid("7021d2b3-dfa4-406e-afeb-6afaf7e70efd");

        public static readonly Guid
        AleFlowEstablishedV6Discard = new Guid("46928636-bbca-4b76-941d-0fa7f5d7d372");

        /// <summary>
        /// No field from here on has a Discard twin. These two MacFrame8023 fields also carry no V4
        /// or V6 suffix, so they are the only direction-split pair without one.
        /// </summary>
        public static readonly Guid
        InboundMacFrame8023 = new Guid("effb7edb-0055-4f9a-a23a-4ff8131ad191");

        public static readonly Guid
        OutboundMacFrame8023 = new Guid("694673bc-d6db-4870-adee-0acdbdb7f4b2");

        /// <summary>
        /// IpsecKmDemux, Ipsec and Ikeext each come as a plain V4/V6 pair.
        /// </summary>
        public static readonly Guid
        IpsecKmDemuxV4 = new Guid("f02b1526-a459-4a51-b9e3-759de52b9d2c");

        public static readonly Guid
        IpsecKmDemuxV6 = new Guid("2f755cf6-2fd4-4e88-b3e4-a91bca495235");

        public static readonly Guid
        IpsecV4 = new Guid("eda65c74-610d-4bc5-948f-3c4f89556867");

        public static readonly Guid
        IpsecV6 = new Guid("13c48442-8d87-4261-9a29-59d2abc348b4");

        public static readonly Guid
        IkeextV4 = new Guid("b14b7bdb-dbbd-473e-bed4-8b4708d4f270");

        public static readonly Guid
        IkeextV6 = new Guid("b64786b3-f687-4eb9-89d2-8ef32acdabe2");

        /// <summary>
        /// The five Rpc fields and KmAuthorization stand alone, with neither an address-family
        /// suffix nor a Discard twin.
        /// </summary>
        public static readonly Guid
        RpcUm = new Guid("75a89dda-95e4-40f3-adc7-7688a9c847e1");

        public static readonly Guid
        RpcEpmap = new Guid("9247bc61-eb07-47ee-872c-bfd78bfd1616");

        public static readonly Guid
        RpcEpAdd = new Guid("618dffc7-c450-4943-95db-99b4c16a55d4");

        public static readonly Guid
        RpcProxyConn = new Guid("94a4b50b-ba5c-4f27-907a-229fac0c2a7a");

        public static readonly Guid
        RpcProxyIf = new Guid("f8a38615-e12c-41ac-98df-121ad981aade");

        public static readonly Guid
        KmAuthorization = new Guid("4aa226e9-9020-45fb-956a-c0249d841195");

        public static readonly Guid
        NameResolutionCacheV4 = new Guid("0c2aa681-905b-4ccd-a467-4dd811d07b7b");

        public static readonly Guid
        NameResolutionCacheV6 = new Guid("92d592fa-6b01-434a-9dea-d1e96ea97da9");

        /// <summary>
        /// AleResourceRelease, AleEndpointClosure, AleConnectRedirect and AleBindRedirect exist
        /// only as V4/V6 pairs. A lookup that pairs each Ale key with a Discard key has no entry
        /// for them.
        /// </summary>
        public static readonly Guid
        AleResourceReleaseV4 = new Guid("74365cce-ccb0-401a-bfc1-b89934ad7e15");

        public static readonly Guid
        AleResourceReleaseV6 = new Guid("f4e5ce80-edcc-4e13-8a2f-b91454bb057b");

        public static readonly Guid
        AleEndpointClosureV4 = new Guid("b4766427-e2a2-467a-bd7e-dbcd1bd85a09");

        public static readonly Guid
        AleEndpointClosureV6 = new Guid("bb536ccd-4755-4ba9-9ff7-f9edf8699c7b");

        public static readonly Guid
        AleConnectRedirectV4 = new Guid("c6e63c8c-b784-4562-aa7d-0a67cfcaf9a3");

        public static readonly Guid
        AleConnectRedirectV6 = new Guid("587e54a7-8046-42ba-a0aa-b716250fc7fd");

        public static readonly Guid
        AleBindRedirectV4 = new Guid("66978cad-c704-42ac-86ac-7c1a231bd253");

        public static readonly Guid
        AleBindRedirectV6 = new Guid("bef02c9c-606b-4536-8c26-1c2fc7b631d4");

        /// <summary>
        /// StreamPacket is distinct from Stream above, and neither of its fields has a Discard
        /// counterpart.
        /// </summary>
        public static readonly Guid
        StreamPacketV4 = new Guid("af52d8ec-cb2d-44e5-ad92-f8dc38d2eb29");

        public static readonly Guid
        StreamPacketV6 = new Guid("779a8ca3-f099-468f-b5d4-83535c461c02");

    }
}
