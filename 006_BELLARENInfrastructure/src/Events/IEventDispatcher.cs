using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Events
{
    /// <summary>
    /// Przekazuje zdarzenie do jego handlerów w bieżącym procesie.
    /// </summary>
    public interface IEventDispatcher
    {
        Task Handle(IEvent @event, Dictionary<string, string> baggage = null);
    }
}
