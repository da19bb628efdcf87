/*
 * Declares the native surface of the Windows Filtering Platform user-mode API exported by
 * Fwpuclnt.dll: flag and access-right constants, layer and condition identifiers as GUID text,
 * struct layouts that mirror the native records, and extern entry points. A caller opens an engine
 * with FwpmEngineOpen0, passing an FWPM_SESSION0 and an authentication service, then uses the
 * resulting handle for later engine calls. Those calls add providers, sublayers and filters built
 * from these structs, can be bracketed by FwpmTransactionBegin0 and then FwpmTransactionCommit0 or
 * FwpmTransactionAbort0, and enumerate objects through create, enum and destroy handle triples.
 * Memory the engine returns through out pointers is released with FwpmFreeMemory0, and every
 * extern except that one returns a UInt32 status where zero means success.
 */
using System;
using System.Runtime.InteropServices;

namespace Elderen.Wfp.Win32
{
    /// <summary>
    /// Holds only constants, nested interop types and static extern declarations; it has no
    /// instance state, so nothing here needs to be constructed or disposed.
    /// </summary>
    internal class Win32Native
    {
        #region Constants

        /// <summary>
        /// Bits for the flags field of the *_SUBSCRIPTION0 structs: 0x1 asks for notice of
        /// additions and 0x2 of deletions, so 0x3 asks for both.
        /// </summary>
        internal const Int32 FWPM_SUBSCRIPTION_FLAG_NOTIFY_ON_ADD = 0x00000001;

        internal const Int32 FWPM_SUBSCRIPTION_FLAG_NOTIFY_ON_DELETE = 0x00000002;

        /// <summary>
        /// Keyword bits for net event collection, given as the value of the
        /// FWPM_ENGINE_NET_EVENT_MATCH_ANY_KEYWORDS engine option; both together are 0x3.
        /// </summary>
        internal const Int32 FWPM_NET_EVENT_KEYWORD_INBOUND_MCAST = 0x00000001;

        internal const Int32 FWPM_NET_EVENT_KEYWORD_INBOUND_BCAST = 0x00000002;

        /// <summary>
        /// Bits for FWPM_SESSION0.flags; with FWPM_SESSION_FLAG_DYNAMIC the engine deletes the
        /// objects a session added once that session's engine handle is closed.
        /// </summary>
        internal const Int32 FWPM_SESSION_FLAG_DYNAMIC = 0x00000001;

        internal const Int32 FWPM_SESSION_FLAG_RESERVED = 0x10000000;

        /// <summary>
        /// Provider flags go into FWPM_PROVIDER0.flags; the persistent bit keeps the provider
        /// stored across engine restarts, unlike objects added by a dynamic session.
        /// </summary>
        internal const Int32 FWPM_PROVIDER_FLAG_PERSISTENT = 0x00000001;

        internal const Int32 FWPM_PROVIDER_FLAG_DISABLED = 0x00000010;

        internal const Int32 FWPM_PROVIDER_CONTEXT_FLAG_PERSISTENT = 0x00000001;

        internal const Int32 FWPM_SUBLAYER_FLAG_PERSISTENT = 0x00000001;

        /// <summary>
        /// Layer flags are set by the engine and read back from FWPM_LAYER0_.flags; several can be
        /// set at once, for example kernel plus builtin gives 0x3.
        /// </summary>
        internal const Int32 FWPM_LAYER_FLAG_KERNEL = 0x00000001;

        internal const Int32 FWPM_LAYER_FLAG_BUILTIN = 0x00000002;

        internal const Int32 FWPM_LAYER_FLAG_CLASSIFY_MOSTLY = 0x00000004;

        internal const Int32 FWPM_LAYER_FLAG_BUFFERED = 0x00000008;

        /// <summary>
        /// Callout management flags sit in the 0x00010000 to 0x00040000 range and are a different
        /// set from the FWP_CALLOUT_FLAG_* values further down, which use the low bits 0x1 to 0x10;
        /// mixing the two sets produces unrelated bits.
        /// </summary>
        internal const Int32 FWPM_CALLOUT_FLAG_PERSISTENT = 0x00010000;

        internal const Int32 FWPM_CALLOUT_FLAG_USES_PROVIDER_CONTEXT = 0x00020000;

        internal const Int32 FWPM_CALLOUT_FLAG_REGISTERED = 0x00040000;

        /// <summary>
        /// Filter flags are ORed into FWPM_FILTER0.flags; for example PERSISTENT | INDEXED is 0x41.
        /// FWPM_FILTER_FLAG_HAS_PROVIDER_CONTEXT is what makes the engine read providerContextKey
        /// from FWPM_FILTER0_UNION, and FWPM_FILTER_FLAG_NONE leaves every optional behaviour off.
        /// </summary>
        internal const Int32 FWPM_FILTER_FLAG_NONE = 0x00000000;

        internal const Int32 FWPM_FILTER_FLAG_PERSISTENT = 0x00000001;

        internal const Int32 FWPM_FILTER_FLAG_BOOTTIME = 0x00000002;

        internal const Int32 FWPM_FILTER_FLAG_HAS_PROVIDER_CONTEXT = 0x00000004;

        internal const Int32 FWPM_FILTER_FLAG_CLEAR_ACTION_RIGHT = 0x00000008;

        internal const Int32 FWPM_FILTER_FLAG_PERMIT_IF_CALLOUT_UNREGISTERED = 0x00000010;

        internal const Int32 FWPM_FILTER_FLAG_DISABLED = 0x00000020;

        internal const Int32 FWPM_FILTER_FLAG_INDEXED = 0x00000040;

        /// <summary>
        /// Bits for the securityInfo argument of the Get/SetSecurityInfoByKey0 calls, choosing
        /// which parts of a security descriptor are read or written; OWNER | DACL, for instance, is
        /// 0x5.
        /// </summary>
        internal const UInt32 OWNER_SECURITY_INFORMATION = 0x00000001;

        internal const UInt32 GROUP_SECURITY_INFORMATION = 0x00000002;

        internal const UInt32 DACL_SECURITY_INFORMATION = 0x00000004;

        internal const UInt32 SACL_SECURITY_INFORMATION = 0x00000008;

        internal const UInt32 LABEL_SECURITY_INFORMATION = 0x00000010;

        #endregion

        #region Guids

        /// <summary>
        /// Layer and condition keys are kept as GUID text, while the fields that consume them
        /// (layerKey, subLayerKey, fieldKey) are Guid-typed, so each string has to be parsed into a
        /// Guid before it goes into a struct or is passed by ref. Each filtering layer in this
        /// first block is declared together with a _DISCARD counterpart.
        /// </summary>
        internal const String FWPM_LAYER_INBOUND_IPPACKET_V4 = "c86fd1bf-21cd-497e-a0bb-17425c885c58";

        internal const String FWPM_LAYER_INBOUND_IPPACKET_V4_DISCARD = "b5a230d0-a8c0-44f2-916e-991b53ded1f7";

        internal const String FWPM_LAYER_INBOUND_IPPACKET_V6 = "f52032cb-991c-46e7-971d-2601459a91ca";

        internal const String FWPM_LAYER_INBOUND_IPPACKET_V6_DISCARD = "bb24c279-93b4-47a2-83ad-ae1698b50885";

        internal const String FWPM_LAYER_OUTBOUND_IPPACKET_V4 = "1e5c9fae-8a84-4135-a331-950b54229ecd";

        internal const String FWPM_LAYER_OUTBOUND_IPPACKET_V4_DISCARD = "08e4bcb5-b647-48f3-953c-e5ddbd03937e";

        internal const String FWPM_LAYER_OUTBOUND_IPPACKET_V6 = "a3b3ab6b-3564-488c-9117-f34e82142763";

        internal const String FWPM_LAYER_OUTBOUND_IPPACKET_V6_DISCARD = "9513d7c4-a934-49dc-91a7-6ccb80cc02e3";

        internal const String FWPM_LAYER_IPFORWARD_V4 = "a82acc24-4ee1-4ee1-b465-fd1d25cb10a4";

        internal const String FWPM_LAYER_IPFORWARD_V4_DISCARD = "9e9ea773-2fae-4210-8f17-34129ef369eb";

        internal const String FWPM_LAYER_IPFORWARD_V6 = "7b964818-19c7-493a-b71f-832c3684d28c";

        internal const String FWPM_LAYER_IPFORWARD_V6_DISCARD = "31524a5d-1dfe-472f-bb93-518ee945d8a2";

        internal const String FWPM_LAYER_INBOUND_TRANSPORT_V4 = "5926dfc8-e3cf-4426-a283-dc393f5d0f9d";

        internal const String FWPM_LAYER_INBOUND_TRANSPORT_V4_DISCARD = "ac4a9833-f69d-4648-b261-6dc84835ef39";

        internal const String FWPM_LAYER_INBOUND_TRANSPORT_V6 = "634a869f-fc23-4b90-b0c1-bf620a36ae6f";

        internal const String FWPM_LAYER_INBOUND_TRANSPORT_V6_DISCARD = "2a6ff955-3b2b-49d2-9848-ad9d72dcaab7";

        internal const String FWPM_LAYER_OUTBOUND_TRANSPORT_V4 = "09e61aea-d214-46e2-9b21-b26b0b2f28c8";

        internal const String FWPM_LAYER_OUTBOUND_TRANSPORT_V4_DISCARD = "c5f10551-bdb0-43d7-a313-50e211f4d68a";

        internal const String FWPM_LAYER_OUTBOUND_TRANSPORT_V6 = "e1735bde-013f-4655-b351-a49e15762df0";

        internal const String FWPM_LAYER_OUTBOUND_TRANSPORT_V6_DISCARD = "f433df69-ccbd-482e-b9b2-57165658c3b3";

        internal const String FWPM_LAYER_STREAM_V4 = "3b89653c-c170-49e4-b1cd-e0eeeee19a3e";

        internal const String FWPM_LAYER_STREAM_V4_DISCARD = "25c4c2c2-25ff-4352-82f9-c54a4a4726dc";

        internal const String FWPM_LAYER_STREAM_V6 = "47c9137a-7ec4-46b3-b6e4-48e926b1eda4";

        internal const String FWPM_LAYER_STREAM_V6_DISCARD = "10a59fc7-b628-4c41-9eb8-cf37d55103cf";

        internal const String FWPM_LAYER_DATAGRAM_DATA_V4 = "3d08bf4e-45f6-4930-a922-417098e20027";

        internal const String FWPM_LAYER_DATAGRAM_DATA_V4_DISCARD = "18e330c6-7248-4e52-aaab-472ed67704fd";

        internal const String FWPM_LAYER_DATAGRAM_DATA_V6 = "fa45fe2f-3cba-4427-87fc-57b9a4b10d00";

        internal const String FWPM_LAYER_DATAGRAM_DATA_V6_DISCARD = "09d1dfe1-9b86-4a42-be9d-8c315b92a5d0";

        internal const String FWPM_LAYER_INBOUND_ICMP_ERROR_V4 = "61499990-3cb6-4e84-b950-53b94b6964f3";

        internal const String FWPM_LAYER_INBOUND_ICMP_ERROR_V4_DISCARD = "a6b17075-ebaf-4053-a4e7-213c8121ede5";

        internal const String FWPM_LAYER_INBOUND_ICMP_ERROR_V6 = "65f9bdff-3b2d-4e5d-b8c6-c720651fe898";

        internal const String FWPM_LAYER_INBOUND_ICMP_ERROR_V6_DISCARD = "a6e7ccc0-08fb-468d-a472-9771d5595e09";

        internal const String FWPM_LAYER_OUTBOUND_ICMP_ERROR_V4 = "41390100-564c-4b32-bc1d-718048354d7c";

        internal const String FWPM_LAYER_OUTBOUND_ICMP_ERROR_V4_DISCARD = "b3598d36-0561-4588-a6bf-e955e3f6264b";

        internal const String FWPM_LAYER_OUTBOUND_ICMP_ERROR_V6 = "7fb03b60-7b8d-4dfa-badd-980176fc4e12";

        internal const String FWPM_LAYER_OUTBOUND_ICMP_ERROR_V6_DISCARD = "65f2e647-8d0c-4f47-b19b-33a4d3f1357c";

        internal const String FWPM_LAYER_ALE_RESOURCE_ASSIGNMENT_V4 = "1247d66d-0b60-4a15-8d44-7155d0f53a0c";

        internal const String FWPM_LAYER_ALE_RESOURCE_ASSIGNMENT_V4_DISCARD = "0b5812a2-c3ff-4eca-b88d-c79e20ac6322";

        internal const String FWPM_LAYER_ALE_RESOURCE_ASSIGNMENT_V6 = "55a650e1-5f0a-4eca-a653-88f53b26aa8c";

        internal const String FWPM_LAYER_ALE_RESOURCE_ASSIGNMENT_V6_DISCARD = "cbc998bb-c51f-4c1a-bb4f-9775fcacab2f";

        internal const String FWPM_LAYER_ALE_AUTH_LISTEN_V4 = "88bb5dad-76d7-4227-9c71-df0a3ed7be7e";

        internal const String FWPM_LAYER_ALE_AUTH_LISTEN_V4_DISCARD = "371dfada-9f26-45fd-b4eb-c29eb212893f";

        internal const String FWPM_LAYER_ALE_AUTH_LISTEN_V6 = "7ac9de24-17dd-4814-b4bd-a9fbc95a321b";

        internal const String FWPM_LAYER_ALE_AUTH_LISTEN_V6_DISCARD = "60703b07-63c8-48e9-ada3-12b1af40a617";

        internal const String FWPM_LAYER_ALE_AUTH_RECV_ACCEPT_V4 = "e1cd9fe7-f4b5-4273-96c0-592e487b8650";

        internal const String FWPM_LAYER_ALE_AUTH_RECV_ACCEPT_V4_DISCARD = "9eeaa99b-bd22-4227-919f-0073c63357b1";

        internal const String FWPM_LAYER_ALE_AUTH_RECV_ACCEPT_V6 = "a3b42c97-9f04-4672-b87e-cee9c483257f";

        internal const String FWPM_LAYER_ALE_AUTH_RECV_ACCEPT_V6_DISCARD = "89455b97-dbe1-453f-a224-13da895af396";

        internal const String FWPM_LAYER_ALE_AUTH_CONNECT_V4 = "c38d57d1-05a7-4c33-904f-7fbceee60e82";

        internal const String FWPM_LAYER_ALE_AUTH_CONNECT_V4_DISCARD = "d632a801-f5ba-4ad6-96e3-607017d9836a";

        internal const String FWPM_LAYER_ALE_AUTH_CONNECT_V6 = "4a72393b-319f-44bc-84c3-ba54dcb3b6b4";

        internal const String FWPM_LAYER_ALE_AUTH_CONNECT_V6_DISCARD = "c97bc3b8-c9a3-4e33-8695-8e17aad4de09";

        internal const String FWPM_LAYER_ALE_FLOW_ESTABLISHED_V4 = "af80470a-5596-4c13-9992-539e6fe57967";

        internal const String FWPM_LAYER_ALE_FLOW_ESTABLISHED_V4_DISCARD = "146ae4a9-a1d2-4d43-a31a-4c42682b8e4f";

        internal const String FWPM_LAYER_ALE_FLOW_ESTABLISHED_V6 = "7021d2b3-dfa4-406e-afeb-6afaf7e70efd";

        internal const String FWPM_LAYER_ALE_FLOW_ESTABLISHED_V6_DISCARD = "46928636-bbca-4b76-941d-0fa7f5d7d372";

        /// <summary>
        /// From the MAC frame layers onward, layers are declared singly, with no _DISCARD companion
        /// in this list.
        /// </summary>
        internal const String FWPM_LAYER_INBOUND_MAC_FRAME_802_3 = "effb7edb-0055-4f9a-a23a-4ff8131ad191";

        internal const String FWPM_LAYER_OUTBOUND_MAC_FRAME_802_3 = "694673bc-d6db-4870-adee-0acdbdb7f4b2";

        internal const String FWPM_LAYER_IPSEC_KM_DEMUX_V4 = "f02b1526-a459-4a51-b9e3-759de52b9d2c";

        internal const String FWPM_LAYER_IPSEC_KM_DEMUX_V6 = "2f755cf6-2fd4-4e88-b3e4-a91bca495235";

        internal const String FWPM_LAYER_IPSEC_V4 = "eda65c74-610d-4bc5-948f-3c4f89556867";

        internal const String FWPM_LAYER_IPSEC_V6 = "13c48442-8d87-4261-9a29-59d2abc348b4";

        internal const String FWPM_LAYER_IKEEXT_V4 = "b14b7bdb-dbbd-473e-bed4-8b4708d4f270";

        internal const String FWPM_LAYER_IKEEXT_V6 = "b64786b3-f687-4eb9-89d2-8ef32acdabe2";

        internal const String FWPM_LAYER_RPC_UM = "75a89dda-95e4-40f3-adc7-7688a9c847e1";

        internal const String FWPM_LAYER_RPC_EPMAP = "9247bc61-eb07-47ee-872c-bfd78bfd1616";

        internal const String FWPM_LAYER_RPC_EP_ADD = "618dffc7-c450-4943-95db-99b4c16a55d4";

        internal const String FWPM_LAYER_RPC_PROXY_CONN = "94a4b50b-ba5c-4f27-907a-229fac0c2a7a";

        internal const String FWPM_LAYER_RPC_PROXY_IF = "f8a38615-e12c-41ac-98df-121ad981aade";

        internal const String FWPM_LAYER_KM_AUTHORIZATION = "4aa226e9-9020-45fb-956a-c0249d841195";

        internal const String FWPM_LAYER_NAME_RESOLUTION_CACHE_V4 = "0c2aa681-905b-4ccd-a467-4dd811d07b7b";

        internal const String FWPM_LAYER_NAME_RESOLUTION_CACHE_V6 = "92d592fa-6b01-434a-9dea-d1e96ea97da9";

        internal const String FWPM_LAYER_ALE_RESOURCE_RELEASE_V4 = "74365cce-ccb0-401a-bfc1-b89934ad7e15";

        internal const String FWPM_LAYER_ALE_RESOURCE_RELEASE_V6 = "f4e5ce80-edcc-4e13-8a2f-b91454bb057b";

        internal const String FWPM_LAYER_ALE_ENDPOINT_CLOSURE_V4 = "b4766427-e2a2-467a-bd7e-dbcd1bd85a09";

        internal const String FWPM_LAYER_ALE_ENDPOINT_CLOSURE_V6 = "bb536ccd-4755-4ba9-9ff7-f9edf8699c7b";

        internal const String FWPM_LAYER_ALE_CONNECT_REDIRECT_V4 = "c6e63c8c-b784-4562-aa7d-0a67cfcaf9a3";

        internal const String FWPM_LAYER_ALE_CONNECT_REDIRECT_V6 = "587e54a7-8046-42ba-a0aa-b716250fc7fd";

        internal const String FWPM_LAYER_ALE_BIND_REDIRECT_V4 = "66978cad-c704-42ac-86ac-7c1a231bd253";

        internal const String FWPM_LAYER_ALE_BIND_REDIRECT_V6 = "bef02c9c-606b-4536-8c26-1c2fc7b631d4";

        internal const String FWPM_LAYER_STREAM_PACKET_V4 = "af52d8ec-cb2d-44e5-ad92-f8dc38d2eb29";

        internal const String FWPM_LAYER_STREAM_PACKET_V6 = "779a8ca3-f099-468f-b5d4-83535c461c02";

        /// <summary>
        /// Condition keys for FWPM_FILTER_CONDITION0.fieldKey. The condition value's FWP_DATA_TYPE
        /// has to fit the field: a port condition such as FWPM_CONDITION_IP_LOCAL_PORT carries
        /// FWP_UINT16 in uint16, while FWPM_CONDITION_ALE_APP_ID carries a byte blob reached
        /// through intptr.
        /// </summary>
        internal const String FWPM_CONDITION_ALE_USER_ID = "af043a0a-b34d-4f86-979c-c90371af6e66";

        internal const String FWPM_CONDITION_INTERFACE_TYPE = "daf8cd14-e09e-4c93-a5ae-c5c13b73ffca";

        internal const String FWPM_CONDITION_TUNNEL_TYPE = "77a40437-8779-4868-a261-f5a902f1c0cd";

        internal const String FWPM_CONDITION_IP_FORWARD_INTERFACE = "1076b8a5-6323-4c5e-9810-e8d3fc9e6136";

        internal const String FWPM_CONDITION_IP_PROTOCOL = "3971ef2b-623e-4f9a-8cb1-6e79b806b9a7";

        internal const String FWPM_CONDITION_IP_LOCAL_PORT = "0c1ba1af-5765-453f-af22-a8f791ac775b";

        internal const String FWPM_CONDITION_IP_REMOTE_PORT = "c35a604d-d22b-4e1a-91b4-68f674ee674b";

        internal const String FWPM_CONDITION_FLAGS = "632ce23b-5167-435c-86d7-e903684aa80c";

        internal const String FWPM_CONDITION_DIRECTION = "8784c146-ca97-44d6-9fd1-19fb1840cbf7";

        internal const String FWPM_CONDITION_INTERFACE_INDEX = "667fd755-d695-434a-8af5-d3835a1259bc";

        internal const String FWPM_CONDITION_ALE_APP_ID = "d78e1e87-8644-4ea5-9437-d809ecefc971";

        internal const String FWPM_CONDITION_IP_LOCAL_ADDRESS_V4 = "03a629cb-6e52-49f8-9c41-5709633c09cf";

        internal const String FWPM_CONDITION_IP_LOCAL_ADDRESS_V6 = "2381be84-7524-45b3-a05b-1e637d9c7a6a";

        internal const String FWPM_CONDITION_IP_REMOTE_ADDRESS_V4 = "1febb610-3bcc-45e1-bc36-2e067e2cb186";

        internal const String FWPM_CONDITION_IP_REMOTE_ADDRESS_V6 = "246e1d8c-8bee-4018-9b98-31d4582f3361";
        #endregion

        #region Types

        /// <summary>
        /// Mirrors the native action record: the 4-byte type sits at offset 0 and filterType and
        /// calloutKey both start at offset 4, so they share the same 16 bytes and writing one
        /// overwrites the other. type holds an FWP_ACTION_* value, and the callout action types are
        /// the ones that make the engine read calloutKey.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct FWPM_ACTION0
        {
            [FieldOffset(0)]
            internal UInt32 type;

            [FieldOffset(4)]
            internal Guid filterType;

            [FieldOffset(4)]
            internal Guid calloutKey;
        }

        /// <summary>
        /// Native callout record whose fields are private, so managed code obtains its values only
        /// by marshaling native memory into it as a whole; providerKey is a pointer to a Guid
        /// rather than an inline Guid.
        /// </summary>
        internal struct FWPM_CALLOUT0
        {
            private Guid calloutKey;

            private FWPM_DISPLAY_DATA0 displayData;

            private UInt32 flags;

            private IntPtr providerKey;

            private FWP_BYTE_BLOB providerData;

            private Guid applicableLayer;

            private UInt32 calloutId;
        }

        /// <summary>
        /// Change records pair an FWPM_CHANGE_TYPE with the affected object's key and, where the
        /// object has one, its runtime id; the callout, filter, provider, provider-context and
        /// sublayer variants all follow this shape.
        /// </summary>
        internal struct FWPM_CALLOUT_CHANGE0
        {
            private FWPM_CHANGE_TYPE changeType;

            private Guid calloutKey;

            private UInt32 calloutId;
        }

        /// <summary>
        /// Callout enumeration template: providerKey is a Guid pointer, while layerKey is stored
        /// inline.
        /// </summary>
        internal struct FWPM_CALLOUT_ENUM_TEMPLATE0
        {
            private IntPtr providerKey;

            private Guid layerKey;
        }

        /// <summary>
        /// Subscription records share one shape: a pointer to the matching enumeration template,
        /// FWPM_SUBSCRIPTION_FLAG_* bits and the subscribing session's key. The pointer field needs
        /// unsafe compilation, and the template it points to must stay at a fixed address for as
        /// long as native code can read it.
        /// </summary>
        internal struct FWPM_CALLOUT_SUBSCRIPTION0
        {
            private unsafe FWPM_CALLOUT_ENUM_TEMPLATE0* enumTemplate;

            private UInt32 flags;

            private Guid sessionKey;
        }

        /// <summary>
        /// FWPM_CHANGE_ADD is 1 and FWPM_CHANGE_DELETE is 2; the implicit MAX member evaluates to 3
        /// and marks the end of the range rather than a real change, as the MAX members of the
        /// other enums here do.
        /// </summary>
        internal enum FWPM_CHANGE_TYPE
        {
            FWPM_CHANGE_ADD = 1,

            FWPM_CHANGE_DELETE = 2,

            FWPM_CHANGE_TYPE_MAX
        }

        /// <summary>
        /// One classify option pairs an FWP_CLASSIFY_OPTION_TYPE with its value;
        /// FWPM_CLASSIFY_OPTIONS0 then points at numOptions of these laid out back to back, so the
        /// count and the array length must agree.
        /// </summary>
        internal struct FWPM_CLASSIFY_OPTION0
        {
            private FWP_CLASSIFY_OPTION_TYPE type;

            private FWP_VALUE0 value;
        }

        internal struct FWPM_CLASSIFY_OPTIONS0
        {
            private UInt32 numOptions;

            private IntPtr options;
        }

        /// <summary>
        /// Both strings are marshaled as null-terminated UTF-16 pointers. When a struct containing
        /// this one is passed by ref, the marshaler makes native copies only for the duration of
        /// the call; when the enclosing struct is copied into unmanaged memory by hand, those
        /// string copies stay allocated until the caller releases them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct FWPM_DISPLAY_DATA0
        {
            [MarshalAs(UnmanagedType.LPWStr)]
            internal String name;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal String description;
        }

        /// <summary>
        /// Selectors for FwpmEngineGetOption0 and FwpmEngineSetOption0, numbered 0 to 2, with
        /// FWPM_ENGINE_OPTION_MAX as 3.
        /// </summary>
        internal enum FWPM_ENGINE_OPTION
        {
            FWPM_ENGINE_COLLECT_NET_EVENTS = 0,

            FWPM_ENGINE_NET_EVENT_MATCH_ANY_KEYWORDS,

            FWPM_ENGINE_NAME_CACHE,

            FWPM_ENGINE_OPTION_MAX
        }

        /// <summary>
        /// One field of a layer, reached through the field pointer of FWPM_LAYER0_; fieldKey is a
        /// Guid pointer into the same engine-allocated block, so it is only usable until that layer
        /// result is passed to FwpmFreeMemory0.
        /// </summary>
        internal struct FWPM_FIELD0
        {
            private unsafe Guid* fieldKey;

            private FWPM_FIELD_TYPE type;

            private FWP_DATA_TYPE dataType;
        }

        internal enum FWPM_FIELD_TYPE
        {
            FWPM_FIELD_RAW_DATA,

            FWPM_FIELD_IP_ADDRESS,

            FWPM_FIELD_FLAGS,

            FWPM_FIELD_TYPE_MAX
        }

        /// <summary>
        /// Managed mirror of the native filter record passed to FwpmFilterAdd0 and read back from
        /// the get and enum calls. Without a StructLayout attribute a struct still gets sequential
        /// layout, and because it embeds FWPM_DISPLAY_DATA0 strings it is not blittable, so the
        /// marshaler copies it instead of pinning it.
        /// </summary>
        internal struct FWPM_FILTER0
        {
            internal Guid filterKey;

            internal FWPM_DISPLAY_DATA0 displayData;

            internal UInt32 flags;

            /// <summary>
            /// Pointer to the owning provider's Guid, or IntPtr.Zero for no provider; the Guid it
            /// points to must sit in unmanaged or pinned memory for the whole add call.
            /// </summary>
            internal IntPtr providerKey;

            /// <summary>
            /// Optional opaque provider bytes: size is the byte count and data the pointer to them;
            /// both stay zero when nothing is attached.
            /// </summary>
            internal FWP_BYTE_BLOB providerData;

            internal Guid layerKey;

            internal Guid subLayerKey;

            /// <summary>
            /// Weight as a typed value: FWP_EMPTY lets the engine choose, FWP_UINT8 picks a range
            /// from 0 to 15, and an exact FWP_UINT64 weight has no inline member in
            /// FWP_VALUE0_VALUE, so it goes through intptr as a pointer to 8 bytes.
            /// </summary>
            internal FWP_VALUE0 weight;

            /// <summary>
            /// Counts the entries of the contiguous FWPM_FILTER_CONDITION0 array that
            /// filterCondition points to; with a count of 0 the pointer can be IntPtr.Zero and the
            /// filter matches all traffic at its layer.
            /// </summary>
            internal UInt32 numFilterConditions;

            internal IntPtr filterCondition;

            internal FWPM_ACTION0 action;

            /// <summary>
            /// The engine reads this as providerContextKey only when flags include
            /// FWPM_FILTER_FLAG_HAS_PROVIDER_CONTEXT.
            /// </summary>
            internal FWPM_FILTER0_UNION union;

            internal IntPtr reserved;

            /// <summary>
            /// filterId and effectiveWeight are outputs filled in records the engine returns; the
            /// same id is what FwpmFilterAdd0 reports through its out parameter and what
            /// FwpmFilterDeleteById0 and FwpmFilterGetById0 accept.
            /// </summary>
            internal UInt64 filterId;

            internal FWP_VALUE0 effectiveWeight;
        }

        /// <summary>
        /// rawContext (8 bytes) and providerContextKey (16 bytes) overlap at offset 0, so the union
        /// takes the 16-byte size of the larger member, which keeps the fields that follow in
        /// FWPM_FILTER0 at their native offsets.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct FWPM_FILTER0_UNION
        {
            [FieldOffset(0)]
            private UInt64 rawContext;

            [FieldOffset(0)]
            private Guid providerContextKey;
        }

        internal struct FWPM_FILTER_CHANGE0_
        {
            private FWPM_CHANGE_TYPE changeType;

            private Guid filterKey;

            private UInt64 filterId;
        }

        /// <summary>
        /// One filter condition: the field key, how to compare, and the typed value to compare
        /// against; the value's type has to match what the field expects, for example FWP_UINT8
        /// with 6 for TCP under FWPM_CONDITION_IP_PROTOCOL.
        /// </summary>
        internal struct FWPM_FILTER_CONDITION0
        {
            internal Guid fieldKey;

            internal FWP_MATCH_TYPE matchType;

            internal FWP_CONDITION_VALUE0 conditionValue;
        }

        /// <summary>
        /// Selects which filters an enumeration returns. providerKey and calloutKey are Guid
        /// pointers, layerKey picks the layer, enumType chooses fully contained or overlapping
        /// matches against the conditions, flags takes FWP_FILTER_ENUM_FLAG_* bits and actionMask
        /// limits results by action type.
        /// </summary>
        internal struct FWPM_FILTER_ENUM_TEMPLATE0
        {
            internal IntPtr providerKey;

            internal Guid layerKey;

            internal FWP_FILTER_ENUM_TYPE enumType;

            internal UInt32 flags;

            internal IntPtr providerContextTemplate;

            internal UInt32 numFilterConditions;

            internal IntPtr filterCondition;

            internal UInt32 actionMask;

            internal IntPtr calloutKey;
        }

        internal struct FWPM_FILTER_SUBSCRIPTION0
        {
            private unsafe FWPM_FILTER_ENUM_TEMPLATE0* enumTemplate;

            private UInt32 flags;

            private Guid sessionKey;
        }

        /// <summary>
        /// Layer description returned by the layer get and enum calls: numFields counts the
        /// FWPM_FIELD0 records that field points to, and layerId is the 16-bit id that
        /// FwpmLayerGetById0 accepts.
        /// </summary>
        internal struct FWPM_LAYER0_
        {
            private Guid layerKey;

            private FWPM_DISPLAY_DATA0 displayData;

            private UInt32 flags;

            private UInt32 numFields;

            private unsafe FWPM_FIELD0* field;

            private Guid defaultSubLayerKey;

            private UInt16 layerId;
        }

        internal struct FWPM_LAYER_ENUM_TEMPLATE0
        {
            private UInt64 reserved;
        }

        /// <summary>
        /// Per-layer classify counters, reached through the layerStatistics pointer of
        /// FWPM_STATISTICS0.
        /// </summary>
        internal struct FWPM_LAYER_STATISTICS0
        {
            private Guid layerId;

            private UInt32 classifyPermitCount;

            private UInt32 classifyBlockCount;

            private UInt32 classifyVetoCount;

            private UInt32 numCacheEntries;
        }

        /// <summary>
        /// Provider record for FwpmProviderAdd0; flags takes FWPM_PROVIDER_FLAG_* bits and
        /// serviceName is marshaled as a UTF-16 string pointer.
        /// </summary>
        internal struct FWPM_PROVIDER0
        {
            internal Guid providerKey;

            internal FWPM_DISPLAY_DATA0 displayData;

            internal UInt32 flags;

            internal FWP_BYTE_BLOB providerData;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal String serviceName;
        }

        internal struct FWPM_PROVIDER_CHANGE0
        {
            private FWPM_CHANGE_TYPE changeType;

            private Guid providerKey;
        }

        /// <summary>
        /// Provider context record; type decides which pointer in FWPM_PROVIDER_CONTEXT0_UNION is
        /// meaningful, for example FWPM_CLASSIFY_OPTIONS_CONTEXT goes with classifyOptions and
        /// FWPM_GENERAL_CONTEXT with dataBuffer.
        /// </summary>
        internal struct FWPM_PROVIDER_CONTEXT0
        {
            private Guid providerContextKey;

            private FWPM_DISPLAY_DATA0 displayData;

            private UInt32 flags;

            private unsafe Guid* providerKey;

            private FWP_BYTE_BLOB providerData;

            private FWPM_PROVIDER_CONTEXT_TYPE type;

            private FWPM_PROVIDER_CONTEXT0_UNION union;

            private UInt64 providerContextId;
        }

        /// <summary>
        /// Both pointers sit at offset 0, so the union is one pointer wide: 4 bytes in a 32-bit
        /// process, 8 in a 64-bit one.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct FWPM_PROVIDER_CONTEXT0_UNION
        {
            [FieldOffset(0)]
            private unsafe FWP_BYTE_BLOB* dataBuffer;

            [FieldOffset(0)]
            private unsafe FWPM_CLASSIFY_OPTIONS0* classifyOptions;
        }

        internal struct FWPM_PROVIDER_CONTEXT_CHANGE0
        {
            private FWPM_CHANGE_TYPE changeType;

            private Guid providerContextKey;

            private UInt64 providerContextId;
        }

        internal struct FWPM_PROVIDER_CONTEXT_ENUM_TEMPLATE0
        {
            private IntPtr providerKey;

            private FWPM_PROVIDER_CONTEXT_TYPE providerContextType;
        }

        internal struct FWPM_PROVIDER_CONTEXT_SUBSCRIPTION0
        {
            private unsafe FWPM_PROVIDER_CONTEXT_ENUM_TEMPLATE0* enumTemplate;

            private UInt32 flags;

            private Guid sessionKey;
        }

        /// <summary>
        /// Values run from 0 for FWPM_IPSEC_KEYING_CONTEXT to 11 for FWPM_IPSEC_DOSP_CONTEXT, so
        /// FWPM_PROVIDER_CONTEXT_TYPE_MAX is 12.
        /// </summary>
        internal enum FWPM_PROVIDER_CONTEXT_TYPE
        {
            FWPM_IPSEC_KEYING_CONTEXT = 0,

            FWPM_IPSEC_IKE_QM_TRANSPORT_CONTEXT,

            FWPM_IPSEC_IKE_QM_TUNNEL_CONTEXT,

            FWPM_IPSEC_AUTHIP_QM_TRANSPORT_CONTEXT,

            FWPM_IPSEC_AUTHIP_QM_TUNNEL_CONTEXT,

            FWPM_IPSEC_IKE_MM_CONTEXT,

            FWPM_IPSEC_AUTHIP_MM_CONTEXT,

            FWPM_CLASSIFY_OPTIONS_CONTEXT,

            FWPM_GENERAL_CONTEXT,

            FWPM_IPSEC_IKEV2_QM_TUNNEL_CONTEXT,

            FWPM_IPSEC_IKEV2_MM_CONTEXT,

            FWPM_IPSEC_DOSP_CONTEXT,

            FWPM_PROVIDER_CONTEXT_TYPE_MAX
        }

        internal struct FWPM_PROVIDER_ENUM_TEMPLATE0
        {
            private UInt64 reserved;
        }

        /// <summary>
        /// Unlike the other subscription structs its fields are internal, so code in this assembly
        /// can fill it directly; enumTemplate points at a provider template that carries only a
        /// reserved field.
        /// </summary>
        internal struct FWPM_PROVIDER_SUBSCRIPTION0
        {
            internal unsafe FWPM_PROVIDER_ENUM_TEMPLATE0* enumTemplate;

            internal UInt32 flags;

            internal Guid sessionKey;
        }

        /// <summary>
        /// Service states numbered 0 to 3, stopped through running, with MAX as 4.
        /// </summary>
        internal enum FWPM_SERVICE_STATE
        {
            FWPM_SERVICE_STOPPED,

            FWPM_SERVICE_START_PENDING,

            FWPM_SERVICE_STOP_PENDING,

            FWPM_SERVICE_RUNNING,

            FWPM_SERVICE_STATE_MAX
        }

        /// <summary>
        /// Session description passed by ref to FwpmEngineOpen0. Callers fill sessionKey,
        /// displayData, flags and txnWaitTimeoutInMSec; processId, sid, username and kernelMode
        /// describe an existing session and are filled by the engine in the records
        /// FwpmSessionEnum0 returns.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct FWPM_SESSION0
        {
            internal Guid sessionKey;

            internal FWPM_DISPLAY_DATA0 displayData;

            internal UInt32 flags;

            /// <summary>
            /// How long, in milliseconds, FwpmTransactionBegin0 on this session waits to obtain a
            /// transaction before failing.
            /// </summary>
            internal UInt32 txnWaitTimeoutInMSec;

            internal UInt32 processId;

            internal IntPtr sid;

            [MarshalAs(UnmanagedType.LPWStr)]
            internal String username;

            /// <summary>
            /// Marshaled as a 4-byte Win32 BOOL rather than a 1-byte bool, so the record keeps its
            /// native size.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)]
            internal Boolean kernelMode;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct FWPM_SESSION_ENUM_TEMPLATE0
        {
            internal UInt64 reserved;
        }

        /// <summary>
        /// Engine-wide statistics: numLayerStatistics counts the FWPM_LAYER_STATISTICS0 entries at
        /// layerStatistics, followed by allowed, blocked and active connection counters split by
        /// direction and IP version.
        /// </summary>
        internal struct FWPM_STATISTICS0
        {
            private UInt32 numLayerStatistics;

            private unsafe FWPM_LAYER_STATISTICS0* layerStatistics;

            private UInt32 inboundAllowedConnectionsV4;

            private UInt32 inboundBlockedConnectionsV4;

            private UInt32 outboundAllowedConnectionsV4;

            private UInt32 outboundBlockedConnectionsV4;

            private UInt32 inboundAllowedConnectionsV6;

            private UInt32 inboundBlockedConnectionsV6;

            private UInt32 outboundAllowedConnectionsV6;

            private UInt32 outboundBlockedConnectionsV6;

            private UInt32 inboundActiveConnectionsV4;

            private UInt32 outboundActiveConnectionsV4;

            private UInt32 inboundActiveConnectionsV6;

            private UInt32 outboundActiveConnectionsV6;
        }

        /// <summary>
        /// Sublayer record for FwpmSubLayerAdd0; weight is a 16-bit priority where, within a layer,
        /// a sublayer with higher weight is evaluated before one with lower weight, and providerKey
        /// is a Guid pointer or IntPtr.Zero.
        /// </summary>
        internal struct FWPM_SUBLAYER0
        {
            internal Guid subLayerKey;

            internal FWPM_DISPLAY_DATA0 displayData;

            internal UInt32 flags;

            internal IntPtr providerKey;

            internal FWP_BYTE_BLOB providerData;

            internal UInt16 weight;
        }

        internal struct FWPM_SUBLAYER_CHANGE0
        {
            private FWPM_CHANGE_TYPE changeType;

            private Guid subLayerKey;
        }

        internal struct FWPM_SUBLAYER_ENUM_TEMPLATE0
        {
            internal IntPtr providerKey;
        }

        internal struct FWPM_SUBLAYER_SUBSCRIPTION0
        {
            private unsafe FWPM_SUBLAYER_ENUM_TEMPLATE0* enumTemplate;

            private UInt32 flags;

            private Guid sessionKey;
        }

        /// <summary>
        /// Address family codes: FWP_AF_INET is 0, INET6 1, ETHER 2 and NONE 3.
        /// </summary>
        internal enum FWP_AF
        {
            FWP_AF_INET,

            FWP_AF_INET6,

            FWP_AF_ETHER,

            FWP_AF_NONE
        }

        /// <summary>
        /// Fixed-size inline byte arrays: ByValArray makes the marshaler copy exactly SizeConst
        /// bytes into the struct body instead of a pointer, 16 for IPv6 addresses here and 6 for
        /// MAC addresses below.
        /// </summary>
        internal struct FWP_BYTE_ARRAY16
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = FWP_V6_ADDR_SIZE)]
            private Byte[] byteArray16;
        }

        internal struct FWP_BYTE_ARRAY6
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = FWP_BYTE_ARRAY6_SIZE)]
            private Byte[] byteArray6;
        }

        /// <summary>
        /// Length-prefixed opaque bytes: size is the byte count and data points to them; the struct
        /// only refers to the bytes, so whoever allocated data keeps it alive for the call and
        /// frees it afterwards.
        /// </summary>
        internal struct FWP_BYTE_BLOB
        {
            public UInt32 size;

            public IntPtr data;
        }

        internal enum FWP_CLASSIFY_OPTION_TYPE
        {
            FWP_CLASSIFY_OPTION_MULTICAST_STATE,

            FWP_CLASSIFY_OPTION_LOOSE_SOURCE_MAPPING,

            FWP_CLASSIFY_OPTION_UNICAST_LIFETIME,

            FWP_CLASSIFY_OPTION_MCAST_BCAST_LIFETIME,

            FWP_CLASSIFY_OPTION_SECURE_SOCKET_SECURITY_FLAGS,

            FWP_CLASSIFY_OPTION_SECURE_SOCKET_AUTHIP_MM_POLICY_KEY,

            FWP_CLASSIFY_OPTION_SECURE_SOCKET_AUTHIP_QM_POLICY_KEY,

            FWP_CLASSIFY_OPTION_MAX
        }

        /// <summary>
        /// Typed condition value: type selects which member of the union below the engine reads.
        /// </summary>
        internal struct FWP_CONDITION_VALUE0
        {
            internal FWP_DATA_TYPE type;

            internal FWP_CONDITION_VALUE0_VALUE value;
        }

        /// <summary>
        /// Every member sits at offset 0 and intptr is the widest, so the union is pointer-sized: 4
        /// bytes in 32-bit processes, 8 in 64-bit ones. Types with no inline member here, such as
        /// FWP_UINT64, FWP_BYTE_BLOB_TYPE, FWP_SID or FWP_V4_ADDR_MASK, travel as a pointer in
        /// intptr to memory that must stay valid during the call.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        internal struct FWP_CONDITION_VALUE0_VALUE
        {
            [FieldOffset(0)]
            internal Byte uint8;

            [FieldOffset(0)]
            internal UInt16 uint16;

            [FieldOffset(0)]
            internal UInt32 uint32;

            [FieldOffset(0)]
            internal SByte int8;

            [FieldOffset(0)]
            internal Int16 int16;

            [FieldOffset(0)]
            internal Int32 int32;

            [FieldOffset(0)]
            internal Single float32;

            [FieldOffset(0)]
            internal IntPtr intptr;
        }

        /// <summary>
        /// Data type tags for FWP_VALUE0 and FWP_CONDITION_VALUE0; the single-value types run from
        /// FWP_EMPTY = 0 to FWP_BYTE_ARRAY6_TYPE = 18.
        /// </summary>
        internal enum FWP_DATA_TYPE
        {
            FWP_EMPTY = 0,

            FWP_UINT8,

            FWP_UINT16,

            FWP_UINT32,

            FWP_UINT64,

            FWP_INT8,

            FWP_INT16,

            FWP_INT32,

            FWP_INT64,

            FWP_FLOAT,

            FWP_DOUBLE,

            FWP_BYTE_ARRAY16_TYPE,

            FWP_BYTE_BLOB_TYPE,

            FWP_SID,

            FWP_SECURITY_DESCRIPTOR_TYPE,

            FWP_TOKEN_INFORMATION_TYPE,

            FWP_TOKEN_ACCESS_INFORMATION_TYPE,

            FWP_UNICODE_STRING_TYPE,

            FWP_BYTE_ARRAY6_TYPE,

            /// <summary>
            /// FWP_SINGLE_DATA_TYPE_MAX is fixed at 0xFF, so the condition-only types that follow
            /// get 0x100 for FWP_V4_ADDR_MASK, 0x101 for FWP_V6_ADDR_MASK and 0x102 for
            /// FWP_RANGE_TYPE; adding a member above 0xFF would shift the single-value tags but not
            /// these.
            /// </summary>
            FWP_SINGLE_DATA_TYPE_MAX = 0xFF,
            FWP_V4_ADDR_MASK,

            FWP_V6_ADDR_MASK,

            FWP_RANGE_TYPE,

            FWP_DATA_TYPE_MAX
        }

        /// <summary>
        /// FWP_DIRECTION_OUTBOUND is 0 and INBOUND is 1, the numbering that
        /// FWPM_CONDITION_DIRECTION conditions compare against.
        /// </summary>
        internal enum FWP_DIRECTION
        {
            FWP_DIRECTION_OUTBOUND,

            FWP_DIRECTION_INBOUND,

            FWP_DIRECTION_MAX
        }

        /// <summary>
        /// SNAP_W_OUI_ZERO is set to 3 explicitly, so the value 2 belongs to no member of this
        /// enum.
        /// </summary>
        internal enum FWP_ETHER_ENCAP_METHOD
        {
            FWP_ETHER_ENCAP_METHOD_ETHER_V2,

            FWP_ETHER_ENCAP_METHOD_SNAP,

            FWP_ETHER_ENCAP_METHOD_SNAP_W_OUI_ZERO = 3
        }

        /// <summary>
        /// FULLY_CONTAINED returns filters whose conditions lie entirely within the template's
        /// conditions, OVERLAPPING those whose conditions intersect them.
        /// </summary>
        internal enum FWP_FILTER_ENUM_TYPE
        {
            FWP_FILTER_ENUM_FULLY_CONTAINED,

            FWP_FILTER_ENUM_OVERLAPPING,

            FWP_FILTER_ENUM_TYPE_MAX
        }

        /// <summary>
        /// V4 is 0, V6 is 1 and NONE is 2.
        /// </summary>
        internal enum FWP_IP_VERSION
        {
            FWP_IP_VERSION_V4,

            FWP_IP_VERSION_V6,

            FWP_IP_VERSION_NONE,

            FWP_IP_VERSION_MAX
        }

        /// <summary>
        /// Comparison operators numbered from FWP_MATCH_EQUAL = 0 to FWP_MATCH_NOT_EQUAL = 10.
        /// FWP_MATCH_RANGE expects an FWP_RANGE_TYPE value, and the FLAGS_* operators work on bit
        /// masks such as the FWP_CONDITION_FLAG_* values.
        /// </summary>
        internal enum FWP_MATCH_TYPE
        {
            FWP_MATCH_EQUAL,

            FWP_MATCH_GREATER,

            FWP_MATCH_LESS,

            FWP_MATCH_GREATER_OR_EQUAL,

            FWP_MATCH_LESS_OR_EQUAL,

            FWP_MATCH_RANGE,

            FWP_MATCH_FLAGS_ALL_SET,

            FWP_MATCH_FLAGS_ANY_SET,

            FWP_MATCH_FLAGS_NONE_SET,

            FWP_MATCH_EQUAL_CASE_INSENSITIVE,

            FWP_MATCH_NOT_EQUAL,

            FWP_MATCH_TYPE_MAX
        }

        /// <summary>
        /// Low and high bounds for FWP_MATCH_RANGE, reached through a pointer in the condition
        /// value's intptr because the union has no inline room for two values.
        /// </summary>
        internal struct FWP_RANGE0
        {
            private FWP_VALUE0 valueLow;

            private FWP_VALUE0 valueHigh;
        }

        /// <summary>
        /// IPv4 address and mask as two 32-bit words, referenced by pointer from a condition value
        /// tagged FWP_V4_ADDR_MASK.
        /// </summary>
        internal struct FWP_V4_ADDR_AND_MASK
        {
            private UInt32 addr;

            private UInt32 mask;
        }

        /// <summary>
        /// IPv6 prefix: 16 inline address bytes plus a prefix length in bits, so a /64 network has
        /// prefixLength 64.
        /// </summary>
        internal struct FWP_V6_ADDR_AND_MASK
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = FWP_V6_ADDR_SIZE)]
            private Byte[] addr;

            private Byte prefixLength;
        }

        /// <summary>
        /// General typed value used for filter weights and engine options; the type tag decides
        /// which union member the engine reads, so the two are set together.
        /// </summary>
        internal struct FWP_VALUE0
        {
            internal FWP_DATA_TYPE type;

            internal FWP_VALUE0_VALUE value;
        }

        [StructLayout(LayoutKind.Explicit)]
        internal struct FWP_VALUE0_VALUE
        {
            [FieldOffset(0)]
            internal Byte uint8;

            [FieldOffset(0)]
            internal UInt16 uint16;

            [FieldOffset(0)]
            internal UInt32 uint32;

            [FieldOffset(0)]
            internal SByte int8;

            [FieldOffset(0)]
            internal Int16 int16;

            [FieldOffset(0)]
            internal Int32 int32;

            [FieldOffset(0)]
            internal Single float32;

            [FieldOffset(0)]
            internal IntPtr intptr;
        }
        #endregion

        #region Constants

        /// <summary>
        /// Standard access rights shared by Windows securable objects; STANDARD_RIGHTS_READ, WRITE
        /// and EXECUTE all equal READ_CONTROL, 0x20000.
        /// </summary>
        internal const UInt64 DELETE = 0x00010000;

        internal const UInt64 READ_CONTROL = 0x00020000;

        internal const UInt64 WRITE_DAC = 0x00040000;

        internal const UInt64 WRITE_OWNER = 0x00080000;

        internal const UInt64 SYNCHRONIZE = 0x00100000;

        internal const UInt64 STANDARD_RIGHTS_REQUIRED = 0x000F0000;

        internal const UInt64 STANDARD_RIGHTS_READ = READ_CONTROL;

        internal const UInt64 STANDARD_RIGHTS_WRITE = READ_CONTROL;

        internal const UInt64 STANDARD_RIGHTS_EXECUTE = READ_CONTROL;

        internal const UInt64 STANDARD_RIGHTS_ALL = 0x001F0000;

        internal const UInt64 SPECIFIC_RIGHTS_ALL = 0xFFFF;

        /// <summary>
        /// Engine-specific access bits, one per bit from 0x1 to 0x400, which the generic masks
        /// below combine.
        /// </summary>
        internal const UInt64 FWPM_ACTRL_ADD = 0x0000000000000001;

        internal const UInt64 FWPM_ACTRL_ADD_LINK = 0x0000000000000002;

        internal const UInt64 FWPM_ACTRL_BEGIN_READ_TXN = 0x0000000000000004;

        internal const UInt64 FWPM_ACTRL_BEGIN_WRITE_TXN = 0x0000000000000008;

        internal const UInt64 FWPM_ACTRL_CLASSIFY = 0x0000000000000010;

        internal const UInt64 FWPM_ACTRL_ENUM = 0x0000000000000020;

        internal const UInt64 FWPM_ACTRL_OPEN = 0x0000000000000040;

        internal const UInt64 FWPM_ACTRL_READ = 0x0000000000000080;

        internal const UInt64 FWPM_ACTRL_READ_STATS = 0x0000000000000100;

        internal const UInt64 FWPM_ACTRL_SUBSCRIBE = 0x0000000000000200;

        internal const UInt64 FWPM_ACTRL_WRITE = 0x0000000000000400;

        /// <summary>
        /// Generic rights assembled from the bits above: READ is 0x201D4, EXECUTE 0x20220, WRITE
        /// 0x3040B, and ALL is 0xF07FF, that is STANDARD_RIGHTS_REQUIRED plus every FWPM_ACTRL_*
        /// bit.
        /// </summary>
        internal const UInt64 FWPM_GENERIC_READ = (STANDARD_RIGHTS_READ | FWPM_ACTRL_BEGIN_READ_TXN | FWPM_ACTRL_CLASSIFY | FWPM_ACTRL_OPEN | FWPM_ACTRL_READ | FWPM_ACTRL_READ_STATS);

        internal const UInt64 FWPM_GENERIC_EXECUTE = (STANDARD_RIGHTS_EXECUTE | FWPM_ACTRL_ENUM | FWPM_ACTRL_SUBSCRIBE);

        internal const UInt64 FWPM_GENERIC_WRITE = (STANDARD_RIGHTS_WRITE | DELETE | FWPM_ACTRL_ADD | FWPM_ACTRL_ADD_LINK | FWPM_ACTRL_BEGIN_WRITE_TXN | FWPM_ACTRL_WRITE);

        internal const UInt64 FWPM_GENERIC_ALL = (STANDARD_RIGHTS_REQUIRED | FWPM_ACTRL_ADD | FWPM_ACTRL_ADD_LINK | FWPM_ACTRL_BEGIN_READ_TXN | FWPM_ACTRL_BEGIN_WRITE_TXN | FWPM_ACTRL_CLASSIFY | FWPM_ACTRL_ENUM | FWPM_ACTRL_OPEN | FWPM_ACTRL_READ | FWPM_ACTRL_READ_STATS | FWPM_ACTRL_SUBSCRIBE | FWPM_ACTRL_WRITE);

        /// <summary>
        /// Flag for FwpmTransactionBegin0: passing it opens a read-only transaction, passing 0 a
        /// read-write one.
        /// </summary>
        internal const Int32 FWPM_TXN_READ_ONLY = 0x00000001;

        /// <summary>
        /// Array sizes used by the ByValArray fields: 6 bytes for FWP_BYTE_ARRAY6 and 16 for the
        /// IPv6 structures.
        /// </summary>
        internal const Int32 FWP_BYTE_ARRAY6_SIZE = 6;

        internal const Int32 FWP_V6_ADDR_SIZE = 16;

        internal const Int32 FWP_ACTRL_MATCH_FILTER = 1;

        /// <summary>
        /// Values carried in an FWPM_CLASSIFY_OPTION0 for the multicast-state and
        /// loose-source-mapping option types.
        /// </summary>
        internal const Int32 FWP_OPTION_VALUE_ALLOW_MULTICAST_STATE = 0;

        internal const Int32 FWP_OPTION_VALUE_DENY_MULTICAST_STATE = 1;

        internal const Int32 FWP_OPTION_VALUE_ALLOW_GLOBAL_MULTICAST_STATE = 2;

        internal const Int32 FWP_OPTION_VALUE_DISABLE_LOOSE_SOURCE = 0;

        internal const Int32 FWP_OPTION_VALUE_ENABLE_LOOSE_SOURCE = 1;

        /// <summary>
        /// Action types combine TERMINATING 0x1000, NON_TERMINATING 0x2000 and CALLOUT 0x4000 with
        /// a small code: BLOCK is 0x1001, PERMIT 0x1002, CALLOUT_TERMINATING 0x5003,
        /// CALLOUT_INSPECTION 0x6004, CALLOUT_UNKNOWN 0x4005 and CONTINUE 0x2006, while NONE and
        /// NONE_NO_MATCH carry no flag bits. They are Int32 while FWPM_ACTION0.type is UInt32; as
        /// positive constants they convert without a cast.
        /// </summary>
        internal const Int32 FWP_ACTION_FLAG_TERMINATING = 0x00001000;

        internal const Int32 FWP_ACTION_FLAG_NON_TERMINATING = 0x00002000;

        internal const Int32 FWP_ACTION_FLAG_CALLOUT = 0x00004000;

        internal const Int32 FWP_ACTION_BLOCK = (FWP_ACTION_FLAG_TERMINATING | 0x00000001);

        internal const Int32 FWP_ACTION_PERMIT = (FWP_ACTION_FLAG_TERMINATING | 0x00000002);

        internal const Int32 FWP_ACTION_CALLOUT_TERMINATING = (FWP_ACTION_FLAG_CALLOUT | FWP_ACTION_FLAG_TERMINATING | 0x00000003);

        internal const Int32 FWP_ACTION_CALLOUT_INSPECTION = (FWP_ACTION_FLAG_CALLOUT | FWP_ACTION_FLAG_NON_TERMINATING | 0x00000004);

        internal const Int32 FWP_ACTION_CALLOUT_UNKNOWN = (FWP_ACTION_FLAG_CALLOUT | 0x00000005);

        internal const Int32 FWP_ACTION_CONTINUE = (FWP_ACTION_FLAG_NON_TERMINATING | 0x00000006);

        internal const Int32 FWP_ACTION_NONE = 0x00000007;

        internal const Int32 FWP_ACTION_NONE_NO_MATCH = 0x00000008;

        /// <summary>
        /// Bits tested by conditions on FWPM_CONDITION_FLAGS, used with FWP_MATCH_FLAGS_ALL_SET,
        /// ANY_SET or NONE_SET; for example LOOPBACK | IPSEC_SECURED is 0x3.
        /// </summary>
        internal const Int32 FWP_CONDITION_FLAG_IS_LOOPBACK = 0x00000001;

        internal const Int32 FWP_CONDITION_FLAG_IS_IPSEC_SECURED = 0x00000002;

        internal const Int32 FWP_CONDITION_FLAG_IS_REAUTHORIZE = 0x00000004;

        internal const Int32 FWP_CONDITION_FLAG_IS_WILDCARD_BIND = 0x00000008;

        internal const Int32 FWP_CONDITION_FLAG_IS_RAW_ENDPOINT = 0x00000010;

        internal const Int32 FWP_CONDITION_FLAG_IS_FRAGMENT = 0x00000020;

        internal const Int32 FWP_CONDITION_FLAG_IS_FRAGMENT_GROUP = 0x00000040;

        internal const Int32 FWP_CONDITION_FLAG_IS_IPSEC_NATT_RECLASSIFY = 0x00000080;

        internal const Int32 FWP_CONDITION_FLAG_REQUIRES_ALE_CLASSIFY = 0x00000100;

        internal const Int32 FWP_CONDITION_FLAG_IS_IMPLICIT_BIND = 0x00000200;

        internal const Int32 FWP_CONDITION_FLAG_IS_REASSEMBLED = 0x00000400;

        internal const Int32 FWP_CONDITION_FLAG_IS_NAME_APP_SPECIFIED = 0x00004000;

        internal const Int32 FWP_CONDITION_FLAG_IS_PROMISCUOUS = 0x00008000;

        internal const Int32 FWP_CONDITION_FLAG_IS_AUTH_FW = 0x00010000;

        internal const Int32 FWP_CONDITION_FLAG_IS_RECLASSIFY = 0x00020000;

        internal const Int32 FWP_CONDITION_FLAG_IS_OUTBOUND_PASS_THRU = 0x00040000;

        internal const Int32 FWP_CONDITION_FLAG_IS_INBOUND_PASS_THRU = 0x00080000;

        internal const Int32 FWP_CONDITION_FLAG_IS_CONNECTION_REDIRECTED = 0x00100000;

        internal const Int32 FWP_CONDITION_FLAG_IS_PROXY_CONNECTION = 0x00200000;

        internal const Int32 FWP_CONDITION_FLAG_IS_APPCONTAINER_LOOPBACK = 0x00400000;

        internal const Int32 FWP_CONDITION_FLAG_IS_NON_APPCONTAINER_LOOPBACK = 0x00800000;

        internal const Int32 FWP_CONDITION_FLAG_IS_RESERVED = 0x01000000;

        internal const Int32 FWP_CONDITION_FLAG_IS_HONORING_POLICY_AUTHORIZE = 0x02000000;

        /// <summary>
        /// Reason bits describing why a reauthorization classify happened; several can be set at
        /// once, for example POLICY_CHANGE | PROFILE_CROSSING is 0x9.
        /// </summary>
        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_POLICY_CHANGE = 0x00000001;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_NEW_ARRIVAL_INTERFACE = 0x00000002;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_NEW_NEXTHOP_INTERFACE = 0x00000004;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_PROFILE_CROSSING = 0x00000008;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_CLASSIFY_COMPLETION = 0x00000010;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_IPSEC_PROPERTIES_CHANGED = 0x00000020;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_MID_STREAM_INSPECTION = 0x00000040;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_SOCKET_PROPERTY_CHANGED = 0x00000080;

        internal const Int32 FWP_CONDITION_REAUTHORIZE_REASON_NEW_INBOUND_MCAST_BCAST_PACKET = 0x00000100;

        /// <summary>
        /// Socket property bits, one per flag from 0x1 to 0x4.
        /// </summary>
        internal const Int32 FWP_CONDITION_SOCKET_PROPERTY_FLAG_IS_SYSTEM_PORT_RPC = 0x00000001;

        internal const Int32 FWP_CONDITION_SOCKET_PROPERTY_FLAG_ALLOW_EDGE_TRAFFIC = 0x00000002;

        internal const Int32 FWP_CONDITION_SOCKET_PROPERTY_FLAG_DENY_EDGE_TRAFFIC = 0x00000004;

        /// <summary>
        /// Bits for FWPM_FILTER_ENUM_TEMPLATE0.flags. FWP_FILTER_ENUM_VALID_FLAGS combines only
        /// BEST_TERMINATING_MATCH and SORTED, giving 0x3, so the BOOTTIME and INCLUDE_DISABLED bits
        /// from 0x4 to 0x10 fall outside it.
        /// </summary>
        internal const Int32 FWP_FILTER_ENUM_FLAG_BEST_TERMINATING_MATCH = 0x00000001;

        internal const Int32 FWP_FILTER_ENUM_FLAG_SORTED = 0x00000002;

        internal const Int32 FWP_FILTER_ENUM_FLAG_BOOTTIME_ONLY = 0x00000004;

        internal const Int32 FWP_FILTER_ENUM_FLAG_INCLUDE_BOOTTIME = 0x00000008;

        internal const Int32 FWP_FILTER_ENUM_FLAG_INCLUDE_DISABLED = 0x00000010;

        internal const Int32 FWP_FILTER_ENUM_VALID_FLAGS = (FWP_FILTER_ENUM_FLAG_BEST_TERMINATING_MATCH | FWP_FILTER_ENUM_FLAG_SORTED);

        /// <summary>
        /// Low-bit callout flags, a separate set from the FWPM_CALLOUT_FLAG_* values declared
        /// earlier.
        /// </summary>
        internal const Int32 FWP_CALLOUT_FLAG_CONDITIONAL_ON_FLOW = 0x00000001;

        internal const Int32 FWP_CALLOUT_FLAG_ALLOW_OFFLOAD = 0x00000002;

        internal const Int32 FWP_CALLOUT_FLAG_ENABLE_COMMIT_ADD_NOTIFY = 0x00000004;

        internal const Int32 FWP_CALLOUT_FLAG_ALLOW_MID_STREAM_INSPECTION = 0x00000008;

        internal const Int32 FWP_CALLOUT_FLAG_ALLOW_RECLASSIFY = 0x00000010;
        #endregion

        #region Rpc Constants
        /// <summary>
        /// Authentication service identifiers for the authnService argument of FwpmEngineOpen0;
        /// they are identifiers, not bits, so exactly one is passed, for example RPC_C_AUTHN_WINNT,
        /// which is 10.
        /// </summary>
        internal const UInt32 RPC_C_AUTHN_NONE = 0x00000000;

        internal const UInt32 RPC_C_AUTHN_DCE_PRIVATE = 0x00000001;

        internal const UInt32 RPC_C_AUTHN_DCE_PUBLIC = 0x00000002;

        internal const UInt32 RPC_C_AUTHN_DEC_PUBLIC = 0x00000004;

        internal const UInt32 RPC_C_AUTHN_GSS_NEGOTIATE = 0x00000009;

        internal const UInt32 RPC_C_AUTHN_WINNT = 0x0000000A;

        internal const UInt32 RPC_C_AUTHN_GSS_SCHANNEL = 0x0000000E;

        internal const UInt32 RPC_C_AUTHN_GSS_KERBEROS = 0x00000010;

        internal const UInt32 RPC_C_AUTHN_DPA = 0x00000011;

        internal const UInt32 RPC_C_AUTHN_MSN = 0x00000012;

        internal const UInt32 RPC_C_AUTHN_DIGEST = 0x00000015;

        internal const UInt32 RPC_C_AUTHN_KERNEL = 0x00000014;

        internal const UInt32 RPC_C_AUTHN_NEGO_EXTENDER = 0x0000001E;

        internal const UInt32 RPC_C_AUTHN_PKU2U = 0x0000001F;

        internal const UInt32 RPC_C_AUTHN_LIVE_SSP = 0x00000020;

        internal const UInt32 RPC_C_AUTHN_LIVEXP_SSP = 0x00000023;

        internal const UInt32 RPC_C_AUTHN_MSONLINE = 0x00000052;

        internal const UInt32 RPC_C_AUTHN_MQ = 0x00000064;

        /// <summary>
        /// The all-ones UInt32, which leaves the choice of authentication service to RPC.
        /// </summary>
        internal const UInt32 RPC_C_AUTHN_DEFAULT = 0xFFFFFFFF;
        #endregion

        #region Structures

        /// <summary>
        /// Explicit credentials for FwpmEngineOpen0. User, Domain and Password are unmanaged string
        /// pointers the caller allocates and frees, each paired with a length field, and Flags
        /// tells how the strings are encoded; the IntPtr overload of FwpmEngineOpen0 takes
        /// IntPtr.Zero instead when no identity is supplied.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SEC_WINNT_AUTH_IDENTITY_W
        {
            public IntPtr User;

            public UInt32 UserLength;

            public IntPtr Domain;

            public UInt32 DomainLength;

            public IntPtr Password;

            public UInt32 PasswordLength;

            public UInt32 Flags;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Pointer overload: the caller has already copied an FWPM_FILTER0 into unmanaged memory,
        /// for example with Marshal.StructureToPtr, and afterwards releases the nested display
        /// strings with Marshal.DestroyStructure before freeing the block. sd may be IntPtr.Zero,
        /// and on success id receives the runtime filter id.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterAdd0(
            [In] SafeEngineHandle engineHandle,
            IntPtr filter,
            IntPtr sd,
            out UInt64 id
        );

        /// <summary>
        /// By-ref overload: the marshaler builds the native copy, strings included, and frees it
        /// when the call returns, but memory reached through IntPtr fields such as filterCondition
        /// or providerKey is outside its reach and must stay valid until the call returns.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterAdd0(
            [In] SafeEngineHandle engineHandle,
            [In] ref FWPM_FILTER0 filter,
            IntPtr sd,
            out UInt64 id
        );

        /// <summary>
        /// Deletes by the 64-bit runtime id that FwpmFilterAdd0 reported, whereas
        /// FwpmFilterDeleteByKey0 below takes the filter's Guid key by ref.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterDeleteById0(
            [In] SafeEngineHandle engineHandle,
            [In] UInt64 id
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterDeleteByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key
        );

        /// <summary>
        /// On success filter points to an engine-allocated FWPM_FILTER0; the caller copies what it
        /// needs, for example with Marshal.PtrToStructure, then passes the pointer to
        /// FwpmFreeMemory0.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterGetById0(
            [In] SafeEngineHandle engineHandle,
            [In]UInt64 id,
            out IntPtr filter
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterGetByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key,
            out IntPtr filter
        );

        /// <summary>
        /// Starts a filter enumeration. The template is passed by ref, so this declaration always
        /// supplies one; the returned handle feeds FwpmFilterEnum0 and is closed with
        /// FwpmFilterDestroyEnumHandle0 on the same engine handle.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterCreateEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] ref FWPM_FILTER_ENUM_TEMPLATE0 enumTemplate,
            out IntPtr enumHandle
        );

        /// <summary>
        /// Returns up to numEntriesRequested results: entries points to an array of
        /// numEntriesReturned pointers, each to one FWPM_FILTER0, and the whole array is freed with
        /// one FwpmFreeMemory0 call on entries. Looping until fewer than requested come back walks
        /// the full set; 10 requested and 3 returned marks the last batch.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterEnum0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle,
            [In] UInt32 numEntriesRequested,
            out IntPtr entries,
            out UInt32 numEntriesReturned
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterDestroyEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle
        );

        /// <summary>
        /// securityInfo selects parts with the *_SECURITY_INFORMATION bits, and key is a pointer to
        /// the filter's Guid. The sid, dacl and sacl outputs point into the block returned in
        /// securityDescriptor, so they are only usable until that block is passed to
        /// FwpmFreeMemory0.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterGetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            ref IntPtr sidOwner,
            ref IntPtr sidGroup,
            ref IntPtr dacl,
            ref IntPtr sacl,
            out IntPtr securityDescriptor
        );

        /// <summary>
        /// Writes only the parts named in securityInfo, so the pointers for parts not selected can
        /// be IntPtr.Zero.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmFilterSetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            [In] IntPtr sidOwner,
            [In] IntPtr sidGroup,
            [In] IntPtr dacl,
            [In] IntPtr sacl
        );

        /// <summary>
        /// Turns a file path into the application identifier that FWPM_CONDITION_ALE_APP_ID
        /// conditions compare against; it takes no engine handle, so it can run before any session
        /// is open.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmGetAppIdFromFileName0(
            [In] 
            [MarshalAs(UnmanagedType.LPWStr)]String fileName,
            [Out] IntPtr appId
        );

        /// <summary>
        /// Looks up a layer by its 16-bit runtime id, the layerId of FWPM_LAYER0_, while
        /// FwpmLayerGetByKey0 below takes the Guid form; the returned layer is freed with
        /// FwpmFreeMemory0.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerGetById0(
            [In] SafeEngineHandle engineHandle,
            [In] UInt16 id,
            out IntPtr layer
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerGetByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key,
            out IntPtr layer
        );

        /// <summary>
        /// The layer, sublayer and provider enumerations take their template as IntPtr, so
        /// IntPtr.Zero can be passed for no template, unlike the filter and session declarations,
        /// which take theirs by ref.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerCreateEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumTemplate,
            out IntPtr enumHandle
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerEnum0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle,
            [In] UInt32 numEntriesRequested,
            out IntPtr entries,
            out UInt32 numEntriesReturned
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerDestroyEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle
        );

        /// <summary>
        /// Same shape as the filter security calls, applied to the layer whose Guid the key pointer
        /// refers to.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerGetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            ref IntPtr sidOwner,
            ref IntPtr sidGroup,
            ref IntPtr dacl,
            ref IntPtr sacl,
            out IntPtr securityDescriptor
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmLayerSetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            [In] IntPtr sidOwner,
            [In] IntPtr sidGroup,
            [In] IntPtr dacl,
            [In] IntPtr sacl
        );

        /// <summary>
        /// Adds a sublayer described by FWPM_SUBLAYER0; sd may be IntPtr.Zero, and inside a
        /// transaction the sublayer becomes visible to others only when the transaction commits.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerAdd0(
            [In] SafeEngineHandle engineHandle,
            [In] ref FWPM_SUBLAYER0 subLayer,
            [In] IntPtr sd
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerDeleteByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key
        );

        /// <summary>
        /// On success subLayer points to an engine-allocated FWPM_SUBLAYER0 that is freed with
        /// FwpmFreeMemory0 after its fields are copied.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerGetByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key,
            out IntPtr subLayer
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerCreateEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            IntPtr enumTemplate,
            out IntPtr enumHandle
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerEnum0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle,
            [In] UInt32 numEntriesRequested,
            out IntPtr entries,
            out UInt32 numEntriesReturned
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerDestroyEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            IntPtr enumHandle
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerGetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            ref IntPtr sidOwner,
            ref IntPtr sidGroup,
            ref IntPtr dacl,
            ref IntPtr sacl,
            out IntPtr securityDescriptor
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSubLayerSetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            [In] IntPtr sidOwner,
            [In] IntPtr sidGroup,
            [In] IntPtr dacl,
            [In] IntPtr sacl
        );

        /// <summary>
        /// Frees memory the engine allocated for an out pointer. It takes the pointer variable by
        /// ref, matching the native pointer-to-pointer parameter, and returns nothing, so there is
        /// no status to check.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern void FwpmFreeMemory0(
            ref IntPtr p
        );

        /// <summary>
        /// Opens an engine session: serverName is null for the local machine, authnService takes an
        /// RPC_C_AUTHN_* value and authIdentity explicit credentials. engineHandle comes back as a
        /// raw IntPtr while the other engine calls take SafeEngineHandle, so the caller wraps it
        /// before use.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmEngineOpen0(
            [In]
            [MarshalAs(UnmanagedType.LPWStr)]String serverName,
            [In] UInt32 authnService,
            [In] ref SEC_WINNT_AUTH_IDENTITY_W authIdentity,
            [In] ref FWPM_SESSION0 session,
            out IntPtr engineHandle
        );

        /// <summary>
        /// Same entry point with authIdentity as IntPtr, which lets IntPtr.Zero be passed when no
        /// explicit credentials are supplied.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmEngineOpen0(
            [In]
            [MarshalAs(UnmanagedType.LPWStr)]String serverName,
            [In] UInt32 authnService,
            [In] IntPtr authIdentity,
            [In] ref FWPM_SESSION0 session,
            out IntPtr engineHandle
        );

        /// <summary>
        /// Takes the raw IntPtr rather than SafeEngineHandle; closing a session opened with
        /// FWPM_SESSION_FLAG_DYNAMIC also removes the objects it added.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmEngineClose0(
            IntPtr engineHandle
        );

        /// <summary>
        /// On success value points to an engine-allocated FWP_VALUE0 holding the option, which is
        /// freed with FwpmFreeMemory0.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmEngineGetOption0(
            [In] SafeEngineHandle engineHandle,
            [In] FWPM_ENGINE_OPTION option,
            out IntPtr value
        );

        /// <summary>
        /// Sets an option from a typed value, for example FWPM_ENGINE_COLLECT_NET_EVENTS with type
        /// FWP_UINT32 and value.uint32 = 1 to turn collection on.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmEngineSetOption0(
            [In] SafeEngineHandle engineHandle,
            [In] FWPM_ENGINE_OPTION option,
            [In] ref FWP_VALUE0 newValue
        );

        /// <summary>
        /// Session enumeration follows the same create, enum and destroy sequence as filters; each
        /// entry points to an FWPM_SESSION0 whose engine-filled fields describe that session.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSessionCreateEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] ref FWPM_SESSION_ENUM_TEMPLATE0 enumTemplate,
            out IntPtr enumHandle
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSessionEnum0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle,
            [In] UInt32 numEntriesRequested,
            out IntPtr entries,
            out UInt32 numEntriesReturned
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmSessionDestroyEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle
        );

        /// <summary>
        /// flags is 0 or FWPM_TXN_READ_ONLY. Changes made on this engine handle after Begin take
        /// effect together at FwpmTransactionCommit0 or are all discarded by FwpmTransactionAbort0,
        /// so one of those two follows every successful Begin.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmTransactionBegin0(
            [In] SafeEngineHandle engineHandle,
            [In] UInt32 flags
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmTransactionCommit0(
            [In] SafeEngineHandle engineHandle
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmTransactionAbort0(
            [In] SafeEngineHandle engineHandle
        );

        /// <summary>
        /// Registers a provider; sd may be IntPtr.Zero. Filters and sublayers refer to it through
        /// their providerKey pointers, so the provider is added before them.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderAdd0(
            [In] SafeEngineHandle engineHandle,
            [In] ref FWPM_PROVIDER0 provider,
            [In] IntPtr sd
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderDeleteByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key
        );

        /// <summary>
        /// On success provider points to an engine-allocated FWPM_PROVIDER0 that is freed with
        /// FwpmFreeMemory0.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderGetByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] ref Guid key,
            out IntPtr provider
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderCreateEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumTemplate,
            out IntPtr enumHandle
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderEnum0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle,
            [In] UInt32 numEntriesRequested,
            out IntPtr entries,
            out UInt32 numEntriesReturned
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderDestroyEnumHandle0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr enumHandle
        );

        /// <summary>
        /// Same shape as the filter security calls, applied to the provider whose Guid the key
        /// pointer refers to.
        /// </summary>
        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderGetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            ref IntPtr sidOwner,
            ref IntPtr sidGroup,
            ref IntPtr dacl,
            ref IntPtr sacl,
            out IntPtr securityDescriptor
        );

        [DllImport("Fwpuclnt.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern UInt32 FwpmProviderSetSecurityInfoByKey0(
            [In] SafeEngineHandle engineHandle,
            [In] IntPtr key,
            [In] UInt32 securityInfo,
            [In] IntPtr sidOwner,
            [In] IntPtr sidGroup,
            [In] IntPtr dacl,
            [In] IntPtr sacl
        );
        #endregion
    }
}
