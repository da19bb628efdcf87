/*
 * Exception thrown by SecureHash.VerifyAuthCode when a code matches neither the current nor the
 * previous time block. It adds no members. Its constructors pass straight to Exception, and
 * [Serializable] with the protected constructor lets it be rebuilt from serialized data.
 */
namespace Elderen.Security {
    using System;
    using System.Runtime.Serialization;
    


    [Serializable()]
    public class SecureHashChallengeValidationFailedExceptionException : Exception {
        public SecureHashChallengeValidationFailedExceptionException()
            : base() {
        }

        public SecureHashChallengeValidationFailedExceptionException(string message)
            : base(message) {
        }

        public SecureHashChallengeValidationFailedExceptionException(string message, Exception inner)
            : base(message, inner) {
        }

        protected SecureHashChallengeValidationFailedExceptionException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) {
        }

    }
}
