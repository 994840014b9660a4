/*
 * Computes, once at construction, the event receiver interceptor list that GetOrdered returns.
 * Interceptors of the same concrete type are collapsed to the first one seen. The rest are sorted
 * by Order in descending order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure.Events.Interceptors;

internal class OrderedEventReceiverInterceptors : IEventReceiverInterceptorsMap
{
    private readonly IReadOnlyList<IEventReceiverInterceptor> _orderedEventReceiverInterceptors;

    public OrderedEventReceiverInterceptors(IEnumerable<IEventReceiverInterceptor>? interceptors)
    {
        this._orderedEventReceiverInterceptors = GetOrdered(interceptors?.ToList());
    }

    public IReadOnlyList<IEventReceiverInterceptor> GetOrdered()
    {
        return _orderedEventReceiverInterceptors;
    }

    private static IReadOnlyList<IEventReceiverInterceptor> GetOrdered(List<IEventReceiverInterceptor>? interceptors)
    {
        // A null or empty input yields an empty list, never null.
        if (interceptors == null || interceptors.Count == 0)
        {
            return new List<IEventReceiverInterceptor>();
        }

        // The key is the lower-cased full type name, so types whose names differ only by case also
        // collapse, and types without a full name are dropped. Example: A(Order 1), B(Order 5),
        // A(Order 9) gives B, A(Order 1). Ties keep their first-seen order.
        return interceptors
            .Select(interceptor => new
            {
                BaseType = interceptor.GetType().FullName?.ToLower(),
                Interceptor = interceptor
            })
            .ToLookup(x => x.BaseType, x => x)
            .Where(x => !string.IsNullOrWhiteSpace(x.Key))
            .Select(x => x.First().Interceptor)
            .OrderByDescending(x => x.Order)
            .ToList();
    }
}
