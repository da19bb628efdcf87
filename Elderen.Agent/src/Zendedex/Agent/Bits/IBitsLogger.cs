/*
 * Three logging levels for BITS code: verbose, informational and exception.
 */
using System;

namespace Zendedex.Agent.Bits
{
    internal interface IBitsLogger
    {
        void WriteVerbose(string message);
        void WriteInfo(string message);
        void WriteException(string message, Exception ex);
    }
}
