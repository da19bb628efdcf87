using System;

namespace Zendedex.Agent.Bits
{
    /// <summary>
    /// Service to send files to a remote BITS service
    /// </summary>
    internal interface IBitsFileUploader
    {
        /// <summary>
        /// Called to send a single file to remote BITS service
        /// </summary>
        /// <exception cref="System.IO.IOException"></exception>
        /// <exception cref="Zendedex.Agent.Bits.BitsPrecheckException"></exception>
        /// <exception cref="Zendedex.Agent.Bits.BitsCreateSessionException"></exception>
        /// <exception cref="Zendedex.Agent.Bits.BitsFragmentSendException"></exception>
        /// <exception cref="Zendedex.Agent.Bits.BitsSendFragmentException"></exception>
        void UploadFile();

        /// <summary>
        /// This is raised for each fragment uploaded. The fragment size is bounded by
        /// MaximumFragmentSize in the configuration.
        /// </summary>
        event EventHandler<FragmentProcessedEventArgs> FileFragmentUploaded;

        /// <summary>
        /// Cancellation comes from the CancellationToken given when the uploader is created.
        /// </summary>
        event EventHandler<UploadCancelledEventArgs> UploadCancelled;

        /// <summary>
        /// This is raised once the whole file has been sent.
        /// </summary>
        event EventHandler<UploadCompletedEventArgs> UploadCompleted;
    }
}
