/*
 * An IAction that also exposes a DateTime timestamp.
 */
using System;

namespace BELLAREN.Infrastructure.Events
{
    public interface IEvent : IAction
    {
        DateTime Timestamp { get; }
    }
}
