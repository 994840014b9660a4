/*
 * Keeps the first interceptor of each concrete runtime type and sorts the survivors by Order,
 * highest first. The result is computed once in the constructor and returned on every call.
 */
using System.Collections.Generic;
using System.Linq;
using BELLAREN.Infrastructure.Migrations.Interceptors;

/// <summary>
/// 保存按顺序排列的组件升级拦截器，每种类型只保留第一个。
/// </summary>
class InterceptorsMap : IMigrationModuleInterceptorsMap
{
    private readonly IReadOnlyList<IMigrationModuleInterceptor> _ordered;

    /// <summary>
    /// 构造函数。
    /// </summary>
    public InterceptorsMap(IReadOnlyList<IMigrationModuleInterceptor> interceptors)
    {
        _ordered = Sort(interceptors?.ToList());
    }

    /// <summary>
    /// 获取已排序的拦截器。
    /// </summary>
    public IReadOnlyList<IMigrationModuleInterceptor> GetOrdered()
    {
        return _ordered;
    }

    private static IReadOnlyList<IMigrationModuleInterceptor> Sort(List<IMigrationModuleInterceptor> interceptors)
    {
        // Null or empty input yields an empty list, never null.
        if (interceptors == null || interceptors.Count == 0)
        {
            return new List<IMigrationModuleInterceptor>();
        }

        // Example: [A (Order 1), B (Order 5), another A (Order 9)] drops the second A, because
        // GroupBy keeps first occurrences, and yields [B, A]. Ties keep arrival order because
        // OrderByDescending is stable.
        return interceptors
            .Select(interceptor => new { First = interceptor.GetType(), Second = interceptor })
            .GroupBy(pair => pair.First)
            .Select(group => group.First().Second)
            .OrderByDescending(interceptor => interceptor.Order)
            .ToList();
    }
}
