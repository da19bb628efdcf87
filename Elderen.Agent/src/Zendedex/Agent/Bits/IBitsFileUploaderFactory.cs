using System;
using System.Threading;

namespace Zendedex.Agent.Bits
{
    /// <summary>
    /// Builds the file uploader for sending a file to the BITS service
    /// </summary>
    internal interface IBitsFileUploaderFactory
    {
        /// <summary>
        /// Creates a new BITS file uploader
        /// </summary>
        /// <param name="configuration">BITS configuration</param>
        /// <param name="bitsHttpComm">HTTP helper for BITS</param>
        /// <param name="filePath">Path to the file under BITS monitored folder</param>
        /// <param name="cancellationToken">Used to stop execution</param>
        /// <param name="previousSessionId">last session id if any for a upload failed of the file</param>
        /// <param name="resumeFrom">Position to resume from for a previously failed session</param>
        /// <returns>A new <see cref="IBitsFileUploader"/>, alwasy valid.</returns>
        IBitsFileUploader Create(
            IBitsClientConfiguration configuration,
            IBitsHttpCommunication bitsHttpComm,
            string filePath,
            CancellationToken cancellationToken,
            Guid previousSessionId,
            ulong resumeFrom = 0);
    }
}
