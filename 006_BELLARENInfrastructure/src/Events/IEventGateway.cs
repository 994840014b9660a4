using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Events
{
    /// <summary>
    /// Publikuje zdarzenia do innych usług.
    /// </summary>
    public interface IEventGateway
    {
        Task Send(IEvent @event);

        Task Send(IEnumerable<IEvent> events);
    }
}
