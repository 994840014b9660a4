using System;
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure.Migrations.Interceptors;

/// <inheritdoc />
internal class InterceptorCollection : IMigrationInterceptorProvider {
    private readonly IReadOnlyList<IMigrationInterceptor> _interceptors;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="interceptors">Последовательность перехватчиков процесса апгрейда БД.</param>
    public InterceptorCollection(IEnumerable<IMigrationInterceptor>? interceptors) =>
        _interceptors = Sort(interceptors == null
            ? null
            : new List<IMigrationInterceptor>(interceptors));

    /// <inheritdoc />
    public IReadOnlyList<IMigrationInterceptor> GetInterceptors() => _interceptors;

    /// <summary>
    /// Оставить по одному перехватчику каждого типа и упорядочить по убыванию порядка.
    /// </summary>
    /// <param name="interceptors">Перехватчики процесса апгрейда БД.</param>
    /// <returns>Упорядоченный список перехватчиков.</returns>
    private static IReadOnlyList<IMigrationInterceptor> Sort(List<IMigrationInterceptor>? interceptors) {
        // A null or empty input yields an empty list, never null, so callers can iterate without a
        // check.
        if (interceptors == null || interceptors.Count == 0) {
            return new List<IMigrationInterceptor>();
        }

        // Only the first instance of each concrete type is kept, then the result is sorted by
        // Order, highest first. For example, with orders 1, 5, 5 of distinct types, the result is
        // 5, 5, 1.
        return interceptors
            .Select(interceptor => new Pair<Type, IMigrationInterceptor>(interceptor.GetType(), interceptor))
            .GroupBy(pair => pair.First)
            .Select(group => group.First().Second)
            .OrderByDescending(interceptor => interceptor.Order)
            .ToList();
    }
}
