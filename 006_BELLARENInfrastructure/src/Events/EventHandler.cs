using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Events
{
    /// <summary>
    /// Wzorzec handlera zdarzenia typu T.
    /// </summary>
    public abstract class EventHandler<T> : IEventHandlerBase, IScope where T : IEvent
    {
        /// <summary>
        /// Zakres kontenera ustawiany przez dyspozytor przed wywołaniem.
        /// </summary>
        public IContainerScope Scope { get; set; }

        public abstract Task<object> InvokeAsync(T input, Dictionary<string, string> baggage);

        Task IEventHandlerBase.InvokeAsync(IEvent @event, Dictionary<string, string> baggage)
        {
            return InvokeAsync((T)@event, baggage);
        }
    }
}
