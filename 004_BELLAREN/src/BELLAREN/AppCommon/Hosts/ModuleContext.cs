using System.Threading;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.AppCommon.Hosts
{
    /// <summary>
    /// The context handed to every module's Start stage.
    /// </summary>
    internal class ModuleContext : IStartupContext
    {
        public ModuleContext(IContainer container, CancellationToken stoppingToken)
        {
            Container = container;
            StoppingToken = stoppingToken;
        }

        public IContainer Container { get; }

        public CancellationToken StoppingToken { get; }
    }
}
