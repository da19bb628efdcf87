using System;

namespace Zendedex.Agent.Bits
{
    /// <summary>
    /// Raised by an uploader for each fragment it has sent.
    /// </summary>
    internal class FragmentProcessedEventArgs : EventArgs
    {
    }
}
