using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Queues a wait on an ICachedValue; a cancelable token removes the wait from the queue (under the
/// owner's mutex) and cancels it.
/// </summary>
internal static class WaitHelpers
{
    public static Task<T> Enqueue<T>(ICachedValue<T> queue, object mutex, CancellationToken cancellationToken)
    {
        if (cancellationToken.IsCancellationRequested)
        {
            return Task.FromCanceled<T>(cancellationToken);
        }

        var task = queue.GetValueAsync();
        if (!cancellationToken.CanBeCanceled)
        {
            return task;
        }

        var registration = cancellationToken.Register(() =>
        {
            lock (mutex)
            {
                queue.TryCancel(task, cancellationToken);
            }
        }, useSynchronizationContext: false);
        task.ContinueWith(_ => registration.Dispose(), CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        return task;
    }
}

/// <summary>
/// Process-wide id counter per tag type; never hands out 0.
/// </summary>
internal static class AtomicCounter<TTag>
{
    private static int lastId;

    public static int GetNewId(ref int id)
    {
        int newId;
        do
        {
            newId = Interlocked.Increment(ref lastId);
        }
        while (newId == 0);

        id = newId;
        return newId;
    }
}
