namespace Elderen.Security.Cryptography {

    /// <summary>
    /// AlgorithmIdentifier
    /// 
    /// Allows communication with components such as X509Certificate
    /// It does not have a constructor or any text representation
    /// It is usually initialized with byte arrays followed by objects or with objects followed by
    /// byte arrays through the ObjId and Parameters Setter
    /// </summary>
    public class AlgorithmIdentifier {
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
        /// The setter stores the array reference it is given, without copying, so later changes to
        /// the caller's array show through Parameters. Null is accepted as is.
        /// </summary>
        byte[] _value;
        /// <summary>
        /// Get and set never validate or convert the value. Parameters can be set before or after
        /// ObjId, and neither is checked against the other.
        /// </summary>
        public byte[] Parameters { get { return _value; } set { _value = value; } }

    }
}
