/*
 * Wraps a task so that it fails with TimeoutException if it has not finished within a time span. A
 * one-shot timer and the task's continuation race to complete the same TaskCompletionSource.
 * Whichever calls TrySet first wins, and the other call is ignored. propagate copies the original
 * task's outcome across.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal static class TaskExtensions
{
    public static Task WithTimeout(this Task task, TimeSpan timeSpan)
    {
        // A span of exactly -1 ms equals Timeout.Infinite, so the task is returned as is, as is
        // any task that has already completed.
        var timeoutMs = (int?) timeSpan.TotalMilliseconds;
        if (task.IsCompleted || timeoutMs == Timeout.Infinite)
        {
            return task;
        }

        var taskCompletionSource = new TaskCompletionSource<VoidTaskResult>();

        // A zero span times out at once, without a timer.
        if (timeoutMs == 0)
        {
            taskCompletionSource.SetException(new TimeoutException());
            return taskCompletionSource.Task;
        }

        var timer = new Timer(_ => taskCompletionSource.TrySetException(new TimeoutException()),
                              null,
                              timeoutMs.Value,
                              Timeout.Infinite);

        // The continuation disposes the timer when the task ends, so a finished task stops a
        // pending timeout from firing.
        task.ContinueWith((completedTask, _) =>
                          {
                              timer.Dispose();
                              propagate(completedTask, taskCompletionSource);
                          },
                          state: Tuple.Create(timer, taskCompletionSource),
                          cancellationToken: CancellationToken.None,
                          continuationOptions: TaskContinuationOptions.ExecuteSynchronously,
                          TaskScheduler.Default);
        return taskCompletionSource.Task;
    }

    private static void propagate<T>(Task task, TaskCompletionSource<T> taskCompletionSource)
    {
        // A faulted task passes on its single inner exception unwrapped, or the whole
        // AggregateException if there are several; a completed task that is not a Task<T> sets
        // default.
        switch (task.Status)
        {
            default:
                break;
            case TaskStatus.Faulted when task.Exception != null:
            {
                var exception = (task.Exception!.InnerExceptions.Count == 1)
                    ? task.Exception.InnerExceptions.Single()
                    : task.Exception;
                taskCompletionSource.TrySetException(exception);
                break;
            }
            case TaskStatus.Canceled:
            {
                taskCompletionSource.TrySetCanceled();
                break;
            }
            case TaskStatus.RanToCompletion:
            {
                var resultTask = task! as Task<T>;
                taskCompletionSource.TrySetResult(resultTask != null ? resultTask.Result : default!);
                break;
            }
        }
    }

    private struct VoidTaskResult
    {
    }
}
