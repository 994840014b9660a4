/*
 * Declares a lock that can be taken synchronously or asynchronously; each call returns a
 * disposable handle.
 */
using System;

namespace BELLAREN.Infrastructure.Utility;

public interface IAsyncLock
{
    IDisposable Lock();
    AwaitableDisposable<IDisposable> LockAsync();
}
