/*
 * Builds RabbitMQ topology from a JSON file through EasyNetQ's advanced bus. ConfigureBus reads
 * the file into ConfiguratorConfig and declares every exchange, then every queue, then the
 * bindings. Bindings come last because they look up the declared objects by name. A blank path
 * does nothing, and a missing or unreadable file only logs a warning and declares nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using EasyNetQ;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Rabbitmq;
using Newtonsoft.Json;
using Topology = EasyNetQ.Topology;

class RabbitmqConfigurator : IRabbitmqConfigurator
{
    private static ILogger log = LogManager.Get("BELLAREN.Infrastructure.Rabbitmq.RabbitmqManagementProvider");

    public async System.Threading.Tasks.Task ConfigureBus(IAdvancedBus bus, string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
            return;
        if (!File.Exists(filePath))
        {
            log.ForContent("filePath", filePath).Warn("Configurator file not found.");
            return;
        }

        // Null means the file could not be read or parsed, which GetConfig has already logged.
        var config = GetConfig(filePath);
        if (config == null)
            return;

        var exchanges = await InitializeExchanges(config, bus);
        var queues = await InitializeQueues(config, bus);
        InitializeBindings(config, exchanges, queues, bus);
    }

    private ConfiguratorConfig GetConfig(string filePath)
    {
        ConfiguratorConfig result;
        try
        {
            using (var file = new StreamReader(filePath))
            {
                result = JsonConvert.DeserializeObject<ConfiguratorConfig>(file.ReadToEnd());
            }
        }
        catch (Exception e)
        {
            log.ForContent("filePath", filePath).Warn(e, "Error While reading Configurator file.");
            return null;
        }

        // A file that is empty or holds only JSON null deserializes to null without throwing.
        if (result == null)
        {
            log.ForContent("filePath", filePath).Warn("Configurator file not loaded correctly.");
            return null;
        }

        return result;
    }

    private async Task<List<Topology.Exchange>> InitializeExchanges(ConfiguratorConfig config, IAdvancedBus bus)
    {
        var result = new List<Topology.Exchange>();
        // Declarations run one at a time in file order. A failure propagates out of ConfigureBus
        // and leaves the later items undeclared.
        foreach (var exchange in config.Exchanges)
        {
            result.Add(await bus.ExchangeDeclareAsync(exchange.Name, exchange.Type, exchange.Durable, exchange.AutoDelete));
        }
        return result;
    }
    private async Task<List<Topology.Queue>> InitializeQueues(ConfiguratorConfig config, IAdvancedBus bus)
    {
        var result = new List<Topology.Queue>();
        foreach (var queue in config.Queues)
        {
            // Only the name is passed, so the other queue settings take EasyNetQ's defaults.
            result.Add(await bus.QueueDeclareAsync(queue.Name));
        }
        return result;
    }

    private void InitializeBindings(ConfiguratorConfig config, List<Topology.Exchange> exchanges, List<Topology.Queue> queues, IAdvancedBus bus)
    {
        foreach (var binding in config.Bindings)
        {
            // Lookups search only the exchanges and queues declared in this run, not ones that
            // already exist on the broker.
            if (exchanges.All(x => x.Name != binding.Source))
            {
                log.ForContent("SourceExchange", binding.Source).Warn("Binding source cannot be found. Skipping this binding.");
                continue;
            }
            // The comparison is case-sensitive, so a value such as "Queue" is skipped too.
            if (binding.DestinationType != "queue")
            {
                log.ForContent("Destination", binding.Destination).ForContent("DestionationType", binding.DestinationType).Warn("Only queue binding destination is supported. Skipping this binding.");
                continue;
            }
            if (queues.All(x => x.Name != binding.Destination))
            {
                log.ForContent("destination", binding.Destination).Warn("Binding destination cannot be found. Skipping this binding.");
                continue;
            }

            // If the file has duplicate names, the first declared match is used.
            var source = exchanges.First(x => x.Name == binding.Source);
            var destination = queues.First(x => x.Name == binding.Destination);

            // Each bind blocks until it finishes, because this method is synchronous.
            bus.BindAsync(source, destination, binding.RoutingKey).GetAwaiter().GetResult();
        }
    }

}
