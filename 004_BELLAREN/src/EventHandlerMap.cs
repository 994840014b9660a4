using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Events;

/// <summary>
/// Event handlers keyed by event type, using the multi-handler semantics of the base map.
/// </summary>
internal class EventHandlerMap :
    MultiHandlerMap<IEvent>,
    IEventHandlerMap
{
}
