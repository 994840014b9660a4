/*
 * Lifecycle contract for startup modules: registration, setup and initialization against
 * ISetupRoot, container configuration, and start, run and stop methods. Start and run receive a
 * context that holds the container and a stopping token.
 */
using BELLAREN.Infrastructure.IoC;
using System.Threading;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// Moduł startowy usługi
    /// </summary>
    public interface IStartupModule : System.IDisposable
    {
        string Name { get; }

        /// <summary>
        /// Nullable ordering key; null means no explicit order is given.
        /// </summary>
        int? Order { get; }

        Task RegisterAsync(ISetupRoot setupRoot);

        Task SetupAsync(ISetupRoot setupRoot);

        Task InitializeAsync(ISetupRoot setupRoot);

        void Configure(IRegistrationBuilder builder);

        Task StartAsync(IStartupContext context);

        Task RunAsync(IStartupContext context);

        Task StopAsync();
    }

    public interface IStartupContext
    {
        IContainer Container { get; }

        CancellationToken StoppingToken { get; }
    }
}
