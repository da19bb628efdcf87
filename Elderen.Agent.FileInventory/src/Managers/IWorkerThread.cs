/*
 * Disposable worker contract with Start, and Stop taking a millisecond timeout.
 */
using System;

namespace Elderen.Agent.FileInventory.Managers
{
    public interface IWorkerThread : IDisposable
    {
        void Start();

        void Stop(int timeoutMs);
    }
}
