/*
 * Configures an EasyNetQ advanced bus for RabbitMQ asynchronously, using the given configuration
 * file.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using EasyNetQ;

namespace BELLAREN.Infrastructure.Rabbitmq
{
    public interface IRabbitmqConfigurator
    {
        Task ConfigureBus(IAdvancedBus bus, string configFile);
    }
}
