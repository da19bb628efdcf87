using System;

namespace Zendedex.Agent.Bits
{
    /// <summary>
    /// Raised by an uploader when its upload was cancelled.
    /// </summary>
    internal class UploadCancelledEventArgs : EventArgs
    {
    }
}
