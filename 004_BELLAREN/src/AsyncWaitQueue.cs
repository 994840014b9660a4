using System.Collections.Generic;
using Nito.Collections;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// A queue of asynchronous waits.
/// </summary>
internal sealed class AsyncWaitQueue<T> : ICachedValue<T>
{
    /// <summary>
    /// The queue of TCSs that other tasks are awaiting.
    /// </summary>
    private readonly Deque<TaskCompletionSource<T>> queue = new Deque<TaskCompletionSource<T>>();

    private int Count => queue.Count;

    /// <summary>
    /// True means the queue is empty, not that a value is stored.
    /// </summary>
    bool ICachedValue<T>.HasValue => Count == 0;

    /// <summary>
    /// Enqueues a new asynchronous wait.
    /// </summary>
    /// <returns></returns>
    Task<T> ICachedValue<T>.GetValueAsync()
    {
        // The async task source runs continuations asynchronously, so completing a waiter under
        // the caller's lock never runs waiter code inline.
        var tcs = Nito.AsyncEx.TaskCompletionSourceExtensions.CreateAsyncTaskSource<T>();
        queue.AddToBack(tcs);

        return tcs.Task;
    }

    /// <summary>
    /// Dequeue and complete single asynchronous wait
    /// </summary>
    /// <param name="result">The result for waiter</param>
    void ICachedValue<T>.SetValue(T result)
    {
        // Completes the oldest waiter first. Callers must ensure the queue is not empty before
        // calling this.
        queue.RemoveFromFront().TrySetResult(result);
    }

    /// <summary>
    /// Dequeue and complete all asynchronous wait
    /// </summary>
    /// <param name="result">The result for waiter</param>
    void ICachedValue<T>.SetDefault(T result)
    {
        // TrySetResult skips entries already completed, so completing every waiter cannot throw.
        foreach (var tcs in queue)
        {
            tcs.TrySetResult(result);
        }

        queue.Clear();
    }

    /// <summary>
    /// Attempts to remove an item from the queue, completing it as canceled. This is used by the cancellation token registration to cancel an entry in the queue.
    /// </summary>
    /// <param name="task">The task to cancel.</param>
    /// <param name="cancellationToken">The cancellation token that triggered the cancellation. This may not be the same as the cancellation token that caused the task to enter the queue.</param>
    bool ICachedValue<T>.TryCancel(Task task, CancellationToken cancellationToken)
    {
        // Returns false when the task is no longer queued, for example when Set completed it
        // first. The entry is canceled, then removed.
        for (int i = 0; i != queue.Count; ++i)
        {
            if (queue[i].Task == task)
            {
                queue[i].TrySetCanceled(cancellationToken);
                queue.RemoveAt(i);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Cancel all asynchronous wait
    /// </summary>
    /// <param name="cancellationToken">The cancellation token that triggered the cancellation.</param>
    void ICachedValue<T>.Cancel(CancellationToken cancellationToken)
    {
        // Cancels every waiter, then clears the queue so none of them can be completed later.
        foreach (var tcs in queue)
        {
            tcs.TrySetCanceled(cancellationToken);
        }

        queue.Clear();
    }

    /// <summary>
    /// Provides debug information for <see cref="AsyncWaitQueue{T}"/>.
    /// </summary>
    internal sealed class AsyncWaitQueueDebugView
    {
        /// <summary>
        /// The <see cref="AsyncWaitQueue{T}"/> being debugged.
        /// </summary>
        private readonly AsyncWaitQueue<T> _aware;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncWaitQueueDebugView"/> class.
        /// </summary>
        /// <param name="aware">The <see cref="AsyncWaitQueue{T}"/> to be debugged.</param>
        public AsyncWaitQueueDebugView(AsyncWaitQueue<T> aware)
        {
            _aware = aware;
        }

        /// <summary>
        /// Gets the queue of waiting tasks.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.RootHidden)]
        public Task<T>[] Tasks
        {
            get
            {
                var result = new List<Task<T>>(_aware.queue.Count);
                foreach (var item in _aware.queue)
                {
                    result.Add(item.Task);
                }

                return result.ToArray();
            }
        }
    }
}
