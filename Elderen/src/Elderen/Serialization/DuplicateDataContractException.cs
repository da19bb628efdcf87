/*
 * Derives from SerializationException, so handlers for that type also catch it. It carries only a
 * message.
 */
using System;
using System.Runtime.Serialization;

namespace Elderen.Serialization
{
    public class DuplicateDataContractException : SerializationException
    {
        public DuplicateDataContractException(string message)
            : base(message)
        {
        }
    }
}
