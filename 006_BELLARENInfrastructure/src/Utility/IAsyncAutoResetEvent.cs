using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Utility;

/// <summary>
/// An auto-reset synchronization event. The asynchronous methods are thread-safe.
/// </summary>
public interface IAsyncAutoResetEvent
{
    /// <summary>
    /// Returns whether the event is set or not.
    /// </summary>
    bool IsSet { get; }

    /// <summary>
    /// Sets the event. Only one (possibly asynchronous) waiter will be let through.
    /// </summary>
    void Set();

    /// <summary>
    /// Blocks until the event is set, then resets it.
    /// </summary>
    void Wait();

    /// <summary>
    /// Blocks until the event is set (or the <paramref name="cancellationToken"/> is cancelled), then resets it. If the <paramref name="cancellationToken"/> is cancelled, then its <see cref="CancellationToken.ThrowIfCancellationRequested"/> method is called.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token used to cancel the event. If this is <see cref="CancellationToken.None"/>, then this method will block until the event is set.</param>
    void Wait(CancellationToken cancellationToken);

    /// <summary>
    /// Asynchronously blocks until the event is set, then resets it.
    /// </summary>
    Task WaitAsync();

    /// <summary>
    /// Asynchronously blocks until the event is set (or the <paramref name="cancellationToken"/> is cancelled), then resets it. If the <paramref name="cancellationToken"/> is cancelled, then its <see cref="CancellationToken.ThrowIfCancellationRequested"/> method is called.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token used to cancel the event. If this is <see cref="CancellationToken.None"/>, then this method will block until the event is set.</param>
    Task WaitAsync(CancellationToken cancellationToken);
}
