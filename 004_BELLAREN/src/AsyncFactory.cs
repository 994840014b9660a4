using System;
using BELLAREN.Infrastructure.Utility;

/// <summary>
/// Creates the async primitives: AsyncAutoResetEvent, and a lock over Nito.AsyncEx's AsyncLock.
/// </summary>
internal class AsyncFactory : IAsyncFactory
{
    public IAsyncLock CreateAsyncLock() => new NitoAsyncLock();

    public IAsyncAutoResetEvent CreateAsyncAutoResetEvent() => new AsyncAutoResetEvent();

    private sealed class NitoAsyncLock : IAsyncLock
    {
        private readonly Nito.AsyncEx.AsyncLock asyncLock = new Nito.AsyncEx.AsyncLock();

        public IDisposable Lock() => asyncLock.Lock();

        public AwaitableDisposable<IDisposable> LockAsync() => new AwaitableDisposable<IDisposable>(asyncLock.LockAsync().AsTask());
    }
}
