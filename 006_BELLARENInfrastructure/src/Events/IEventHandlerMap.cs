namespace BELLAREN.Infrastructure.Events
{
    /// <summary>
    /// Mapa zdarzeń na handlery (wiele handlerów na zdarzenie).
    /// </summary>
    public interface IEventHandlerMap : IHandlersMap<IEvent>
    {
    }
}
