/*
 * Tracks a queued message's UTC timestamps, attempt count and durations alongside its data.
 */
using System;

internal interface IQueuedMessageInfo
{
    DateTime EnqueuedTimeUtc { get; }
    DateTime RenewedTimeUtc { get; }
    DateTime DequeuedTimeUtc { get; }
    int Attempts { get; }
    TimeSpan ProcessingTime { get; }
    TimeSpan TotalTime { get; }
    IMessageData Data { get; }
}
