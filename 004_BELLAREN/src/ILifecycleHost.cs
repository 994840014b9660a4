/*
 * Controls a host's life. It registers module types, starts or runs with optional args and a
 * cancellation token, shuts down and resets, and exposes its IoC container.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

internal interface ILifecycleHost
{
    IContainer GetContainer();
    void RegisterModule(Type moduleType);
    Task StartAsync(string[] args = null, CancellationToken cancellationToken = default);
    Task RunAsync(string[] args = null, CancellationToken cancellationToken = default);
    Task ShutdownAsync(CancellationToken cancellationToken = default);
    void Reset();
}
