/*
 * Mutual exclusion that works across await. LockAsync waits on a one-slot semaphore and returns
 * this object, and Dispose releases the slot, so callers write using (await x.LockAsync()).
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Renvedor.MobileApplicationV3.Models
{
    public class AsyncLock : IDisposable
    {
        private SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1, 1);

        public async Task<AsyncLock> LockAsync()
        {
            await _semaphoreSlim.WaitAsync();
            return this;
        }

        public void Dispose()
        {
            _semaphoreSlim.Release();
        }
    }
}
