using Microsoft.Extensions.Hosting;

namespace BELLAREN.Infrastructure
{
    /// <summary>
    /// The hosted service that runs the modules' Run stage once the host has started.
    /// </summary>
    public interface IStartupService : IHostedService
    {
    }
}
