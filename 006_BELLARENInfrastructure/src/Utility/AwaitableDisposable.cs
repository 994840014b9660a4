/*
 * Struct wrapper around a Task<T> whose result is disposable. It can be awaited directly through
 * GetAwaiter or ConfigureAwait, and turned back into the task with AsTask or implicitly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Utility
{
    public struct AwaitableDisposable<T> where T : IDisposable
    {
        private readonly Task<T> _task;

        /// <summary>
        /// Null is rejected here, but the default struct value skips this constructor and leaves
        /// _task null, so awaiting it throws.
        /// </summary>
        public AwaitableDisposable(Task<T> task)
        {
            if (task == null)
            {
                throw new ArgumentNullException("task");
            }
            _task = task;
        }

        public Task<T> AsTask()
        {
            return _task;
        }

        public static implicit operator Task<T>(AwaitableDisposable<T> source)
        {
            return source.AsTask();
        }

        public TaskAwaiter<T> GetAwaiter()
        {
            return _task.GetAwaiter();
        }

        public ConfiguredTaskAwaitable<T> ConfigureAwait(bool continueOnCapturedContext)
        {
            return _task.ConfigureAwait(continueOnCapturedContext);
        }
    }
}
