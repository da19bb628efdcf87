/*
 * Starts, stops and reports a BITS service; also cleans up and retries.
 */
namespace Zendedex.Agent.Bits
{
    internal interface IBitsService
    {
        bool IsStarted { get; }
        void CleanupSuccessfulUploads();
        void Start();
        void Stop();
        void RetryErrors();
    }
}
