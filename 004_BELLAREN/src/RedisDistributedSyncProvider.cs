/*
 * Creates Redis-backed locks and semaphores from Medallion.Threading.Redis over a caller-supplied
 * StackExchange.Redis database, passing null for the options argument.
 */
using Medallion.Threading;
using Medallion.Threading.Redis;
using StackExchange.Redis;
using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
internal class RedisDistributedSyncProvider : IDistributedLockProvider
{
    public IDistributedLock CreateLock(string key, IDatabase database)
    {
        return new Medallion.Threading.Redis.RedisDistributedLock(key, database, null);
    }

    public IDistributedSemaphore CreateSemaphore(string name, int maxCount, IDatabase database)
    {
        return new Medallion.Threading.Redis.RedisDistributedSemaphore(name, maxCount, database, null);
    }
}
