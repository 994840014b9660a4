/*
 * Produces the interceptor list in run order, keeping one instance per type with the highest Order
 * first.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using System.Linq;
using System.Collections.Generic;
using BELLAREN.Core.Commands.Interceptors;

#nullable enable

internal class ReceiverInterceptorsMap : ICommandReceiverInterceptorsMap
{
    private readonly IReadOnlyList<ICommandReceiverInterceptor> _interceptors;

    public ReceiverInterceptorsMap(IEnumerable<ICommandReceiverInterceptor> interceptors) =>
        _interceptors = Order(interceptors?.ToList());

    public IReadOnlyList<ICommandReceiverInterceptor> GetOrdered() => _interceptors;

    private static IReadOnlyList<ICommandReceiverInterceptor> Order(List<ICommandReceiverInterceptor>? interceptors)
    {
        // Null or empty input yields an empty list rather than null.
        if (null == interceptors || interceptors.Count == 0)
            return new List<ICommandReceiverInterceptor>();

        return interceptors
            .Select(i => new Pair<string?, ICommandReceiverInterceptor>(i.GetType().FullName?.ToLower(), i))
            .ToLookup(pair => pair.First)
            .Where(group => !string.IsNullOrWhiteSpace(group.Key))
            .Select(group => group.First().Second)
            .OrderByDescending(i => i.Order)
            .ToList();
    }
}
