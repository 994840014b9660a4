/*
 * Times of the latest enqueue and dequeue; either one may be null.
 */
using System;

namespace BELLAREN.Infrastructure.Queues
{
    public interface IQueueActivity
    {
        DateTime? LastEnqueueActivity { get; }

        DateTime? LastDequeueActivity { get; }
    }
}
