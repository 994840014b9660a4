using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Utility;
using Nito.AsyncEx.Synchronous;

/// <summary>
/// An async-compatible auto-reset event.
/// </summary>
internal sealed class AsyncAutoResetEvent : IAsyncAutoResetEvent
{
    /// <summary>
    /// The object used for mutual exclusion.
    /// </summary>
    private readonly object mutex;

    /// <summary>
    /// The queue of TCSs that other tasks are awaiting.
    /// </summary>
    private readonly ICachedValue<object> queue;

    /// <summary>
    /// Whether this async-compatible auto-reset event is currently set. This member is protected by <see cref="mutex"/>.
    /// </summary>
    private bool set;

    /// <summary>
    /// The Id counter for this class
    /// </summary>
    private int taskId;

    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncAutoResetEvent"/> class.
    /// </summary>
    /// <param name="set">Whether the auto-reset event is initially set or unset.</param>
    /// <param name="queue">The wait queue used to manage waiters.</param>
    internal AsyncAutoResetEvent(bool set, ICachedValue<object> queue)
    {
        // With no queue given, the standard wait queue is used.
        this.queue = queue ?? new AsyncWaitQueue<object>();
        this.set = set;
        mutex = new object();
    }

    /// <summary>
    /// Creates an async-compatible auto-reset event.
    /// </summary>
    /// <param name="set">Whether the auto-reset event is initially set or unset.</param>
    public AsyncAutoResetEvent(bool set)
        : this(set, null)
    {
    }

    /// <summary>
    /// Creates an async-compatible auto-reset event that is initially unset.
    /// </summary>
    public AsyncAutoResetEvent()
        : this(false, null)
    {
    }

    /// <summary>
    /// Gets a number that is incremented for each async operation that is called for debugging purposes.
    /// </summary>
    public int EntryCount
    {
        // Each read returns a new value, so reading this property changes it.
        get { return AtomicCounter<AsyncAutoResetEvent>.GetNewId(ref taskId); }
    }

    /// <summary>
    /// Gets a value indicating whether this event is currently set. This member is seldom used; code using this member has a high possibility of race conditions.
    /// </summary>
    public bool IsSet
    {
        get
        {
            lock (mutex)
            {
                return set;
            }
        }
    }

    #region WaitAsync

    /// <summary>
    /// Asynchronously waits for this event to be set. If the event is set, this method will auto-reset it and return immediately, even if the cancellation token is already signalled. If the wait is canceled, then it will not auto-reset this event.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token used to cancel this wait.</param>
    public Task WaitAsync(CancellationToken cancellationToken)
    {
        // Checking and clearing the flag under the lock lets only one waiter consume a single Set.
        lock (mutex)
        {
            if (set)
            {
                set = false;
                return Task.CompletedTask;
            }
            else
            {
                // The wait is queued while still under the lock, so a Set that runs right after
                // cannot slip between the check and the enqueue.
                return WaitHelpers.Enqueue(queue, mutex, cancellationToken);
            }
        }
    }

    /// <summary>
    /// Asynchronously waits for this event to be set. If the event is set, this method will auto-reset it and return immediately.
    /// </summary>
    public Task WaitAsync()
    {
        return WaitAsync(CancellationToken.None);
    }

    /// <summary>
    /// Synchronously waits for this event to be set. If the event is set, this method will auto-reset it and return immediately, even if the cancellation token is already signalled. If the wait is canceled, then it will not auto-reset this event. This method may block the calling thread.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token used to cancel this wait.</param>
    public void Wait(CancellationToken cancellationToken)
    {
        // Blocks the calling thread. A faulted or canceled wait is rethrown as its own exception,
        // not wrapped.
        WaitAsync(cancellationToken).WaitAndUnwrapException();
    }

    /// <summary>
    /// Synchronously waits for this event to be set. If the event is set, this method will auto-reset it and return immediately. This method may block the calling thread.
    /// </summary>
    public void Wait()
    {
        Wait(CancellationToken.None);
    }

    #endregion

    #region Set

    /// <summary>
    /// Sets the event, atomically completing a task returned by <see cref="WaitAsync()"/>. If the event is already set, this method does nothing.
    /// </summary>
    public void Set()
    {
        // A Set with no one waiting leaves the event set for the next waiter. Otherwise it
        // completes exactly one waiter and the flag stays clear. Repeated Sets with no waiters
        // still leave only one pending signal.
        lock (mutex)
        {
            // For the standard wait queue, HasValue is true when no waiter is queued.
            if (queue.HasValue)
            {
                set = true;
                return;
            }

            queue.SetValue(null);
        }
    }
    #endregion
}
