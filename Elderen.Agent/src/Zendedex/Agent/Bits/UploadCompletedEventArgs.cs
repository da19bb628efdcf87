using System;

namespace Zendedex.Agent.Bits
{
    /// <summary>
    /// Raised by an uploader once the whole file has been sent.
    /// </summary>
    internal class UploadCompletedEventArgs : EventArgs
    {
    }
}
