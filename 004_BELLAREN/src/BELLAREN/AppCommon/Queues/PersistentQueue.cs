using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Utility;

namespace BELLAREN.AppCommon.Queues
{
    /// <summary>
    /// Retry and timeout settings of a PersistentQueue.
    /// </summary>
    public class PersistentQueueOptions
    {
        /// <summary>How long after enqueueing an entry may still be retried.</summary>
        public TimeSpan RetryLimit { get; set; } = TimeSpan.FromMinutes(1);

        /// <summary>How many times a failed entry is retried.</summary>
        public int RetryAttempt { get; set; } = 1;

        /// <summary>Delay in seconds before each retry; the last one repeats.</summary>
        public int[] RetryDelays { get; set; } = { 1 };

        /// <summary>How long the handler may work on one entry.</summary>
        public TimeSpan ProcessingTimeout { get; set; } = TimeSpan.FromMinutes(5);
    }

    public class PersistentQueueOptionsBuilder : IOptionsBuilder<PersistentQueueOptions>
    {
        private readonly PersistentQueueOptions options = new PersistentQueueOptions();

        public object Target => options;

        public PersistentQueueOptions Build() => options;

        public PersistentQueueOptionsBuilder RetryLimit(TimeSpan limit)
        {
            options.RetryLimit = limit;
            return this;
        }

        public PersistentQueueOptionsBuilder RetryAttempt(int attempts)
        {
            options.RetryAttempt = attempts;
            return this;
        }

        public PersistentQueueOptionsBuilder RetryDelays(int[] delaysInSeconds)
        {
            options.RetryDelays = delaysInSeconds;
            return this;
        }

        public PersistentQueueOptionsBuilder ProcessingTimeout(TimeSpan timeout)
        {
            options.ProcessingTimeout = timeout;
            return this;
        }
    }

    /// <summary>
    /// Queue kept in process memory: entries are handed one at a time to the worker started with
    /// StartWorkingAsync; a failed or abandoned entry is queued again after its retry delay while
    /// attempts and the retry limit allow, otherwise it is dropped with an error in the log.
    /// </summary>
    public class PersistentQueue<T> : IQueue<T> where T : class
    {
        private static readonly ILogger logger = LogManager.Get("BELLAREN.AppCommon.Queues.PersistentQueue");

        private readonly PersistentQueueOptions options;
        private readonly IClock clock;
        private readonly IAsyncAutoResetEvent enqueued;
        private readonly ConcurrentQueue<Entry> queue = new ConcurrentQueue<Entry>();

        public PersistentQueue(Builder<PersistentQueueOptionsBuilder, PersistentQueueOptions> config, IAsyncFactory asyncFactory, IDataSerializer serializer, IClock clock)
        {
            options = config(new PersistentQueueOptionsBuilder()).Build();
            this.clock = clock;
            enqueued = asyncFactory.CreateAsyncAutoResetEvent();
        }

        public Task<string> EnqueueAsync(T data)
        {
            var entry = new Entry(this, Guid.NewGuid().ToString("N"), data, clock.UtcNow);
            Enqueue(entry);
            return Task.FromResult(entry.Id);
        }

        private void Enqueue(Entry entry)
        {
            queue.Enqueue(entry);
            enqueued.Set();
        }

        public Task StartWorkingAsync(Func<IQueueEntry<T>, CancellationToken, Task> handler, bool autoComplete = false, CancellationToken cancellationToken = default)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            Task.Run(() => WorkLoop(handler, autoComplete, cancellationToken), cancellationToken);
            return Task.CompletedTask;
        }

        private async Task WorkLoop(Func<IQueueEntry<T>, CancellationToken, Task> handler, bool autoComplete, CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                if (!queue.TryDequeue(out var entry))
                {
                    try
                    {
                        await enqueued.WaitAsync(cancellationToken);
                    }
                    catch (OperationCanceledException)
                    {
                        return;
                    }

                    continue;
                }

                entry.Attempts++;
                using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                {
                    timeout.CancelAfter(options.ProcessingTimeout);
                    try
                    {
                        await handler(entry, timeout.Token);
                        if (autoComplete && !entry.IsDone)
                        {
                            await entry.CompleteAsync();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Błąd przetwarzania wpisu kolejki {0} (próba {1})", entry.Id, entry.Attempts);
                    }
                }

                if (!entry.IsDone)
                {
                    await entry.AbandonAsync();
                }
            }
        }

        private void Retry(Entry entry)
        {
            var retries = entry.Attempts;
            if (retries > options.RetryAttempt || clock.UtcNow - entry.EnqueuedTimeUtc > options.RetryLimit)
            {
                logger.Error("Wpis kolejki {0} odrzucony po {1} próbach", entry.Id, entry.Attempts);
                return;
            }

            var delays = options.RetryDelays;
            var seconds = delays == null || delays.Length == 0 ? 0 : delays[Math.Min(retries, delays.Length) - 1];
            entry.Reset();
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ => Enqueue(entry));
        }

        private sealed class Entry : IQueueEntry<T>
        {
            private readonly PersistentQueue<T> owner;

            public Entry(PersistentQueue<T> owner, string id, T value, DateTime enqueuedTimeUtc)
            {
                this.owner = owner;
                Id = id;
                Value = value;
                EnqueuedTimeUtc = enqueuedTimeUtc;
            }

            public string Id { get; }

            public T Value { get; }

            public DateTime EnqueuedTimeUtc { get; }

            public int Attempts { get; set; }

            public bool IsDone { get; private set; }

            public void Reset() => IsDone = false;

            public Task CompleteAsync()
            {
                IsDone = true;
                return Task.CompletedTask;
            }

            public Task AbandonAsync()
            {
                if (!IsDone)
                {
                    IsDone = true;
                    owner.Retry(this);
                }

                return Task.CompletedTask;
            }
        }
    }
}
