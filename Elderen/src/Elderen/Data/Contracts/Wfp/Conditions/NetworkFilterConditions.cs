/*
 * Defines the serializable conditions a network filter can carry: an IPv4 or IPv6 address with an
 * optional prefix length, a source or destination port, a protocol number, or an SDDL string. All
 * of them derive from the abstract NetworkFilterCondition, which is marked DynamicKnownType. The
 * address bases keep a typed IPAddress in code but serialize it as a string through IpAddressValue
 * under the member name IpAddress. Every setter raises PropertyChanged with the public property
 * name, so listeners see one name whichever path changed the value.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Elderen.Serialization;

namespace Elderen.Data.Contracts.Wfp.Conditions
{
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("93058f02-11ff-441e-85a2-fdfa0971cdb7")]
    [DynamicKnownType]
    public abstract class NetworkFilterCondition : BaseContract
    {
    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("2a3cf636-6d01-461a-a11e-d400e1e712b0")]
    public abstract class IpV6AddressCondition : NetworkFilterCondition
    {
        /// <summary>
        /// Parsed address. Null means no address is set.
        /// </summary>
        IPAddress _ipAddress;

        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            set
            {
                if( value != null && value.AddressFamily != AddressFamily.InterNetworkV6 )
                {
                    throw new InvalidOperationException( "Address must be IPV6" );
                }

                _ipAddress = value;
                base.NotifyPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Carries the address as text through serialization in place of the IPAddress object. For
        /// example, ::1 is written and read back as "::1", and null stays null.
        /// </summary>
        [DataMember(Name = "IpAddress")]
        protected internal string IpAddressValue
        {
            get
            {
                if ( _ipAddress == null )
                {
                    return null;
                }

                return _ipAddress.ToString();
            }
            set
            {
                // Null clears the address. Text that IPAddress.Parse cannot read makes it throw
                // FormatException. The notification uses "IpAddress" so that listeners bound to
                // the typed property update.
                _ipAddress = value == null ? null : IPAddress.Parse( value );

                base.NotifyPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Optional prefix length. Null means none, and the value is stored without a range check.
        /// </summary>
        [DataMember]
        public int? PrefixLength
        {
            get { return _prefixLength; }

            set
            {
                _prefixLength = value;
                NotifyPropertyChanged("PrefixLength");
            }
        }

        int? _prefixLength;
    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("b77d04ce-697d-4c2e-893f-139c96acbece")]
    public abstract class IpV4AddressCondition : NetworkFilterCondition
    {

        /// <summary>
        /// Parsed address. Null means no address is set.
        /// </summary>
        IPAddress _ipAddress;

        public IPAddress IpAddress
        {
            get { return _ipAddress; }
            set
            {
                // Rejects any non-null address that is not IPv4. For example, ::1 throws
                // InvalidOperationException, while null clears the value.
                if( value != null && value.AddressFamily != AddressFamily.InterNetwork )
                {
                    throw new InvalidOperationException( "Address must be IPV4" );
                }

                _ipAddress = value;
                base.NotifyPropertyChanged("IpAddress");
            }
        }

        [DataMember(Name="IpAddress")]
        protected internal string IpAddressValue
        {
            get
            {
                if( _ipAddress == null )
                {
                    return null;
                }

                return _ipAddress.ToString();
            }
            set
            {
                // Null clears the address. Unparseable text makes IPAddress.Parse throw
                // FormatException.
                _ipAddress = value == null ? null : IPAddress.Parse(value);
                base.NotifyPropertyChanged("IpAddress");
            }
        }

        /// <summary>
        /// Optional prefix length, stored as given. Null means none.
        /// </summary>
        [DataMember]
        public int? PrefixLength
        {
            get { return _prefixLength; }

            set
            {
                _prefixLength = value;
                NotifyPropertyChanged( "PrefixLength" );
            }
        }

        int? _prefixLength;
    }

    /// <summary>
    /// The concrete address and port conditions add no members. Only their type says whether the
    /// source or the destination side is meant.
    /// </summary>
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("c49ea00a-9704-4e3f-ac72-2ae722a9cde3")]
    public class DestIpV6AddressCondition : IpV6AddressCondition
    {
    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("88c5a445-aff7-45b4-882b-0e4554f5259b")]
    public class DestIpV4AddressCondition : IpV4AddressCondition
    {
    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("3b4aab95-f54f-4c41-95a6-7e39a11cf810")]
    public class SourceIpV6AddressCondition : IpV6AddressCondition
    {
    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("d4612ce0-9d08-4dc0-a639-9b188a7abb54")]
    public class SourceIpV4AddressCondition : IpV4AddressCondition
    {
    }

    /// <summary>
    /// Shared base for the source and destination port conditions. The port is stored as given,
    /// with no range check.
    /// </summary>
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("9cd30813-2245-46cd-86c7-274f31a39e0f")]
    public abstract class PortCondition : NetworkFilterCondition
    {
        int _portNumber;

        [DataMember]
        public int PortNumber
        {
            get { return _portNumber; }
            set
            {
                _portNumber = value;
                base.NotifyPropertyChanged("PortNumber");
            }
        }
    }


    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("283a2d2d-f4cd-40c7-8534-e23dcd12c33b")]
    public class SourcePortCondition : PortCondition
    {

    }

    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("a5a96ca5-bda7-4195-8f22-70e347bd0fe9")]
    public class DestPortCondition : PortCondition
    {
    }

    /// <summary>
    /// Carries a protocol number, stored as given with no range check.
    /// </summary>
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("efd4bb7f-3f17-42f5-a122-a5df3ab29138")]
    public class ProtocolCondition : NetworkFilterCondition
    {
        int _protocolNumber;

        [DataMember]
        public int ProtocolNumber
        {
            get
            {
                return _protocolNumber;
            }
            set
            {
                _protocolNumber = value;
                base.NotifyPropertyChanged("ProtocolNumber");
            }
        }
    }

    /// <summary>
    /// Carries a security descriptor as SDDL text, stored without parsing.
    /// </summary>
    [DataContract(Namespace = "http://schemas.contracts.example/dc/Wfp/Conditions/")]
    [Guid("efd4bb7f-3f17-42f5-a122-a5df3ab29138")]
    public class SecurityDescriptorCondition : NetworkFilterCondition
    {
        string _sddl;

        [DataMember]
        public string Sddl
        {
            get { return _sddl; }
            set { _sddl = value; base.NotifyPropertyChanged("Sddl"); }
        }
    }
}
