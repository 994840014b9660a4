using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Utility;

/// <summary>
/// AnyContext: await without returning to the captured synchronization context (ConfigureAwait(false)).
/// </summary>
public static class TaskContextExtensions
{
    public static ConfiguredTaskAwaitable AnyContext(this Task task) => task.ConfigureAwait(false);

    public static ConfiguredTaskAwaitable<T> AnyContext<T>(this Task<T> task) => task.ConfigureAwait(false);

    public static ConfiguredTaskAwaitable<T> AnyContext<T>(this AwaitableDisposable<T> task) where T : IDisposable => task.ConfigureAwait(false);
}
