using System;
using BELLAREN.Infrastructure;

/// <summary>
/// The environment of the service (LOCAL, TEST, PRODUCTION), from the host's environment variable
/// (DOTNET_ENVIRONMENT, else ASPNETCORE_ENVIRONMENT); PRODUCTION when none is set.
/// </summary>
internal class BellarenEnvironment : IEnvironment
{
    public string Name =>
        (Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT")
         ?? Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT")
         ?? "PRODUCTION").ToUpperInvariant();
}
