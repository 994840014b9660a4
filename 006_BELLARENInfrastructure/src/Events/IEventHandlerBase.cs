using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Events
{
    /// <summary>
    /// Handler zdarzenia widziany bez typu zdarzenia; InvokeAsync zwraca Task&lt;object&gt;.
    /// </summary>
    public interface IEventHandlerBase
    {
        Task InvokeAsync(IEvent @event, Dictionary<string, string> baggage);
    }
}
