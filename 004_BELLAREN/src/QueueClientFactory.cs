using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Configuration;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Queues;
using BELLAREN.Infrastructure.Rabbitmq;
using Microsoft.Extensions.Configuration;

/// <summary>
/// One initialized RabbitMQ publisher per queue configuration key, built from the "rabbitmq" file in
/// the same way MessagesPipe builds its subscriber.
/// </summary>
internal class QueueClientFactory : IQueueClientFactory
{
    private readonly ConcurrentDictionary<string, Task<IQueuePublisherClient>> publishers = new ConcurrentDictionary<string, Task<IQueuePublisherClient>>();
    private readonly IBellarenConfigurationBuilder builder;
    private readonly IContainerAccess containerAccess;

    public QueueClientFactory(IBellarenConfigurationBuilder builder, IContainerAccess containerAccess)
    {
        this.builder = builder;
        this.containerAccess = containerAccess;
    }

    public Task<IQueuePublisherClient> GetPublisherClient(string key)
    {
        return publishers.GetOrAdd(key, CreatePublisher);
    }

    private async Task<IQueuePublisherClient> CreatePublisher(string key)
    {
        var configSection = builder.Build("rabbitmq");
        var queueConfiguration = configSection.GetSection("RabbitmqQueuesConfigurations").Get<RabbitmqQueueConfiguration[]>()
            ?.FirstOrDefault(x => x.Key?.ToUpper() == key?.ToUpper());
        if (queueConfiguration == null)
        {
            throw new InvalidConfigurationException("Brak konfiguracji kolejki " + key);
        }

        var connection = configSection.GetSection("RabbitmqQueueConnectionConfigurations").Get<RabbitmqQueueConnectionConfiguration[]>()
            ?.FirstOrDefault(x => x.Key?.ToUpper() == queueConfiguration.ConnectionKey?.ToUpper());
        if (connection == null)
        {
            throw new InvalidConfigurationException("Brak konfiguracji połączenia " + queueConfiguration.ConnectionKey + " kolejki " + key);
        }

        connection.Connection = ConfigFileHelper.ResolveBellarenSettingValue(connection.Connection);
        queueConfiguration.Connection = connection;

        var publisher = containerAccess.Container.Resolve<RabbitmqQueuePublisher>();
        await publisher.Initialize(queueConfiguration);
        return publisher;
    }
}
