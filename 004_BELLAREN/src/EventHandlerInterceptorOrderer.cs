/*
 * Builds, once in the constructor, a fixed list of event handler interceptors with at most one
 * instance per concrete type, sorted by Order from highest to lowest. GetOrdered hands back that
 * same list on every call, and a null or empty input gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure.Events.Interceptors;

internal class EventHandlerInterceptorOrderer : IEventHandlerInterceptorsMap
{
    private readonly IReadOnlyList<IEventHandlerInterceptor> orderedInterceptors;

    public EventHandlerInterceptorOrderer(IEnumerable<IEventHandlerInterceptor> interceptors)
    {
        this.orderedInterceptors = Map(interceptors != null ? interceptors.ToList() : null);
    }

    public IReadOnlyList<IEventHandlerInterceptor> GetOrdered()
    {
        return this.orderedInterceptors;
    }

    private static IReadOnlyList<IEventHandlerInterceptor> Map(List<IEventHandlerInterceptor> interceptors)
    {
        if (interceptors == null || interceptors.Count == 0)
        {
            return new List<IEventHandlerInterceptor>();
        }

        // Grouping by the lowercased full type name keeps the first instance of each type in input
        // order. Types with no full name are dropped. OrderByDescending is stable, so interceptors
        // with equal Order keep their input order.
        return interceptors
            .Select(n => new {Key = n.GetType().FullName?.ToLower(), Value = n})
            .ToLookup(m => m.Key, n => n.Value)
            .Where(p => !string.IsNullOrWhiteSpace(p.Key))
            .Select(p => p.First())
            .OrderByDescending(j => j.Order)
            .ToList();
    }
}
