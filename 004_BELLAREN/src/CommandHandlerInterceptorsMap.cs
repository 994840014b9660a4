/*
 * Deduplicates and orders the interceptors injected by the container, computing the list once at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Core.Commands.Interceptors;

internal class CommandHandlerInterceptorsMap : ICommandHandlerInterceptorsMap
{
    private readonly IReadOnlyList<ICommandHandlerInterceptor> interceptors;

    public CommandHandlerInterceptorsMap(IEnumerable<ICommandHandlerInterceptor> interceptors)
    {
        this.interceptors = resolve(interceptors?.ToList());
    }

    public IReadOnlyList<ICommandHandlerInterceptor> GetOrdered() => interceptors;

    /// <summary>
    /// Instances are grouped by lowercase full type name and only the first of each group is kept;
    /// unnamed groups are dropped. The rest are sorted by Order, highest first, so Orders 5, 10, 1
    /// become 10, 5, 1. Null or empty input yields an empty list.
    /// </summary>
    private static IReadOnlyList<ICommandHandlerInterceptor> resolve(List<ICommandHandlerInterceptor> interceptors)
        => interceptors == null || interceptors.Count == 0
         ? new List<ICommandHandlerInterceptor>()
         : interceptors.Select(x => new { Name = x.GetType().FullName?.ToLower(), Item = x })
                       .ToLookup(x => x.Name)
                       .Where(x => !string.IsNullOrWhiteSpace(x.Key))
                       .Select(x => x.First().Item)
                       .OrderByDescending(x => x.Order)
                       .ToList();
}
