namespace Elderen.Security.Cryptography
{
    using System.Security.Cryptography;
    /// <summary>
    /// AttributeTypeValue
    /// 
    /// Allows communication with CMS libraries
    /// 
    /// This class does not have a constructor or any text
    /// representation value. It is usually initialized with a byte array followed by an
    /// object.
    /// </summary>
    public class AttributeTypeValue{
        /// <summary>
        /// ObjId
        ///
        /// Represents the object id as a dotted decimal string
        /// </summary>
        private string _objId;
        /// <summary>
        /// ObjId
        ///
        /// Represents the object id as a dotted decimal string
        /// </summary>
        public string ObjId { get { return _objId; } set { _objId = value; } }

        /// <summary>
        /// Value keeps the caller's array reference, not a copy, so changing that array afterwards
        /// changes this attribute. Null is stored without complaint.
        /// </summary>
        private byte[] _value;
        /// <summary>
        /// No check ties Value to ObjId, so either may be set first or left null.
        /// </summary>
        public byte[] Value { get { return _value; } set { _value = value; } }
    }
}
