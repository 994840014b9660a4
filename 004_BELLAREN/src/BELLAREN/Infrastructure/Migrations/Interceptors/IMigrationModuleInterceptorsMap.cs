/*
 * Returns the migration module interceptors as an ordered, read-only list.
 */
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Migrations.Interceptors;

public interface IMigrationModuleInterceptorsMap
{
    IReadOnlyList<IMigrationModuleInterceptor> GetOrdered();
}
