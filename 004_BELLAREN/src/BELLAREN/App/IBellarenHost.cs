using System;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.App
{
    /// <summary>
    /// A BELLAREN host: the startup modules over the generic host.
    /// </summary>
    public interface IBellarenHost
    {
        IContainer Container { get; }

        void AddModule<TModule>() where TModule : IStartupModule;

        void AddModule(Type moduleType);

        Task RunAsync(string[]? args = null, CancellationToken cancellationToken = default);

        Task StartAsync(string[]? args = null, CancellationToken cancellationToken = default);

        Task StopAsync(CancellationToken cancellationToken = default);
    }
}
