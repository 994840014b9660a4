/*
 * Turns optional timeouts into CancellationTokenSources and picks the smaller or larger of two
 * TimeSpans; both nullable overloads reduce to the TimeSpan overload.
 */
using System;
using System.Threading;

namespace BELLAREN.Infrastructure.Utility
{
    public static class TimeSpanExtensions
    {
        public static CancellationTokenSource ToCancellationTokenSource(this TimeSpan timeout)
        {
            if (timeout == TimeSpan.Zero)
            {
                // Build and directly cancel the timeout when a zero timespan is used.
                var cts = new CancellationTokenSource();
                cts.Cancel();
                return cts;
            }
            else if (timeout.Ticks > 0)
            {
                // A positive span schedules cancellation, so 5 seconds cancels the token 5 seconds
                // from now.
                return new CancellationTokenSource(timeout);
            }
            // Negative spans, including Timeout.InfiniteTimeSpan (-1 ms), get a source that never
            // cancels on its own.
            return new CancellationTokenSource();
        }

        public static CancellationTokenSource ToCancellationTokenSource(this TimeSpan? timeout)
        {
            if (timeout.HasValue)
            {
                return ToCancellationTokenSource(timeout.Value);
            }
            // Null means no timeout, so the source cancels only when asked.
            return new CancellationTokenSource();
        }

        public static CancellationTokenSource ToCancellationTokenSource(this TimeSpan? timeout, TimeSpan defaultTimeout)
        {
            // Null with a default of 30 s acts as a 30 s timeout, while an explicit zero still
            // gives an already-cancelled source.
            return ToCancellationTokenSource(timeout ?? defaultTimeout);
        }

        public static TimeSpan Min(this TimeSpan source, TimeSpan other)
        {
            // When the two spans are equal, Min and Max both return source.
            return source.Ticks <= other.Ticks ? source : other;
        }

        public static TimeSpan Max(this TimeSpan source, TimeSpan other)
        {
            return source.Ticks >= other.Ticks ? source : other;
        }
    }
}
