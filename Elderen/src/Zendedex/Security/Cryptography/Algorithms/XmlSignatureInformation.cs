using System;
using System.Globalization;
using System.Numerics;
using Zendedex.Annotations;

namespace Zendedex.Security.Cryptography.Algorithms
{
    /// <summary>
    /// Signature algorithm and signing certificate details read from an XML signature.
    /// </summary>
    [Immutable]
    public class XmlSignatureInformation
    {
        public string AlgorithmName { get; }

        public Guid? AlgorithmId { get; }

        public string SigningCertificateIssuer { get; }

        /// <summary>
        /// <remarks>
        /// A serial number is a positive integer assigned by a certificate authority to each certificate.
        /// It must be unique for each certificate issued by a given CA (i.e., the issuer name and serial number
        /// identify a unique certificate). Serial numbers are expected by those who process certificates (such as a CA or
        /// those validating a certification path) to be positive integers. Thus, the serial number shall be a positive integer.
        /// Serial numbers can be expected to contain only the (hexa)numbers 0-9 and the letters A-F.
        /// Serial numbers may be as long as 20 octets.To prevent certificate conflicts, ideally CAs would never issue two conflict or different certificates with the same serial number.
        /// </remarks>
        /// Serial number in hex
        /// </summary>
        public string SigningCertificateSerialNumber { get; }

        /// <summary>
        /// Parses <see cref="SigningCertificateSerialNumber"/> as hexa-decimal into a <see cref="BigInteger"/>. Will prepend "00" before the value to ensure a positive integer (instead of dependent on the left-most hex nibble being &lt;= 7). Returns <see langword="null"/> if <see cref="SigningCertificateSerialNumber"/> is <see langword="null"/> or empty.
        /// </summary>
        public BigInteger? SigningCertificateSerialNumberValue
        {
            get
            {
                if (string.IsNullOrEmpty(SigningCertificateSerialNumber))
                {
                    return default;
                }

                // The leading zeros keep the value positive: "FF" parses as -1, but "00FF" gives
                // 255. Non-hex text throws FormatException.
                return BigInteger.Parse("00" + SigningCertificateSerialNumber, NumberStyles.HexNumber);
            }
        }

        /// <summary>
        /// Values are stored unvalidated; a bad serial number only fails when
        /// SigningCertificateSerialNumberValue is read.
        /// </summary>
        public XmlSignatureInformation(string algorithmName, Guid? algorithmId, string signingCertificateIssuer, string signingCertificateSerialNumber)
        {
            AlgorithmName = algorithmName;
            AlgorithmId = algorithmId;
            SigningCertificateIssuer = signingCertificateIssuer;
            SigningCertificateSerialNumber = signingCertificateSerialNumber;
        }
    }
}
