/*
 * Names the instrumented sources: ASP.NET Core, HttpClient and EF Core.
 */
namespace BELLAREN.Infrastructure.Tracing.Options;

public enum TracingSourceTypes
{
    AspNetCore,
    HttpClient,
    EfCore,
}
