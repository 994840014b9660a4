using System.Collections.Generic;
using BELLAREN.Infrastructure.Migrations.Interceptors;

internal interface IMigrationInterceptorProvider
{
    IReadOnlyList<IMigrationInterceptor> GetInterceptors();
}
