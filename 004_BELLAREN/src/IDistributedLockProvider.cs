using Medallion.Threading;
using StackExchange.Redis;

internal interface IDistributedLockProvider
{
    IDistributedLock CreateLock(string lockName, IDatabase database);

    IDistributedSemaphore CreateSemaphore(string lockName, int semaphoreCount, IDatabase database);
}
