/*
 * Async helpers that start an action after a delay, run one action per index in parallel, and
 * retry a failing operation with increasing waits. The non-generic RetryAsync wraps its operation
 * and delegates to RetryAsync2, which holds the retry loop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Utility;

/// <summary>
/// 异步辅助类
/// </summary>
internal static class TaskUtilities
{
    /// <summary>
    /// The default waits between attempts, in milliseconds: the wait before attempt n+1 is entry
    /// n-1, capped at the last entry of one minute.
    /// </summary>
    private static readonly int[] retryableWaits = { 100, 1 * 1000, 2 * 1000, 2 * 1000, 5 * 1000, 5 * 1000, 10 * 1000, 30 * 1000, 1 * 60 * 1000 };

    /// <summary>
    /// 异步方法延时
    /// </summary>
    /// <param name="delay"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static Task RunDelayed(TimeSpan delay, Func<Task> action)
    {
        return Task.Run(() =>
        {
            // A zero or negative delay runs the action immediately, still on the thread pool.
            if (delay.Ticks <= 0)
            {
                return action();
            }
            return Task.Delay(delay).ContinueWith(t => action(), TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
        });
    }


    /// <summary>
    /// 批量运行异步操作
    /// </summary>
    /// <param name="iterations"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public static Task RunAllIndexed(int iterations, Func<int, Task> action)
    {
        // Indices run from 1 to iterations, each on the thread pool; 0 iterations gives an already
        // completed task.
        return Task.WhenAll(Enumerable.Range(1, iterations).Select(i => Task.Run(() => action(i))));
    }

    /// <summary>
    /// 异步重试某个操作
    /// </summary>
    /// <param name="func"></param>
    /// <param name="retryCount"></param>
    /// <param name="retryInterval"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public static Task RetryAsync(Func<Task> func, int retryCount = 5, TimeSpan? retryInterval = null, CancellationToken cancellationToken = default(CancellationToken))
    {
        // A failed or faulted inner task leaves the continuation canceled, so failures reach the
        // retry loop as TaskCanceledException.
        return RetryAsync2<Task>(() => func().ContinueWith(t => Task.CompletedTask, TaskContinuationOptions.OnlyOnRanToCompletion), retryCount, retryInterval, cancellationToken);
    }

    /// <summary>
    /// 异步重试某个操作
    /// </summary>
    /// <param name="func"></param>
    /// <param name="retryCount"></param>
    /// <param name="retryInterval"></param>
    /// <param name="cancellationToken"></param>
    public static async Task<T0> RetryAsync2<T0>(Func<Task<T0>> func, int retryCount = 5, TimeSpan? retryInterval = null, CancellationToken cancellationToken = default(CancellationToken))
    {
        if (func == null)
        {
            throw new ArgumentNullException("action");
        }
        // The attempt counter starts at 1, so retryCount is the total number of attempts, not the
        // number of extra tries.
        int retries = 1;
        int maxRetryAttemptsOrWaitTime = retryCount;

        // The first wait is 100 ms unless a fixed interval is given, and a fixed interval is then
        // used for every wait.
        int currentWait = retryableWaits[0];
        if (retryInterval.HasValue)
        {
            TimeSpan retryValue = retryInterval.Value;
            currentWait = (int)retryValue.TotalMilliseconds;
        }

        while (true)
        {
            try
            {
                return await func().AnyContext();
            }
            catch (Exception)
            {
                // Worked example with retryCount 3 and no interval: attempt 1 fails, wait 100 ms;
                // attempt 2 fails, wait 1000 ms; attempt 3 fails and its exception is rethrown.
                if (retries >= maxRetryAttemptsOrWaitTime) throw;
                // Cancellation during the wait ends the loop with the delay's cancellation
                // exception.
                await Task.Delay(currentWait, cancellationToken).AnyContext();
            }

            if (!retryInterval.HasValue)
                currentWait = retryableWaits[Math.Min(retries, retryableWaits.Length - 1)];

            ++retries;
            // A cancellation requested between attempts stops retrying with TaskCanceledException.
            if (retries > maxRetryAttemptsOrWaitTime || cancellationToken.IsCancellationRequested)
            {
                throw new TaskCanceledException();
            }
        }
    }
}
