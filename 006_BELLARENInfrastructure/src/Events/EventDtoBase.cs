/*
 * Concrete IEvent base whose Timestamp can be set publicly, unlike the get-only interface member.
 */
using System;

namespace BELLAREN.Infrastructure.Events
{
    public class EventDtoBase : IEvent
    {
        public DateTime Timestamp { get; set; }
    }
}
