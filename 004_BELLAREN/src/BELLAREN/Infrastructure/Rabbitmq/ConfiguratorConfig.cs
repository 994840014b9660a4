/*
 * Describes the JSON topology file that RabbitmqConfigurator reads: the exchanges, queues and
 * bindings to declare on the bus. The lists start empty, so a section missing from the file
 * declares nothing. Snake_case JSON names are mapped through JsonProperty, and the other
 * properties rely on Newtonsoft's case-insensitive name matching.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELLAREN.Infrastructure.Rabbitmq
{
    public class ConfiguratorConfig
    {
        public List<Exchange> Exchanges { get; set; } = new List<Exchange>();
        public List<Binding> Bindings { get; set; } = new List<Binding>();
        public List<Queue> Queues { get; set; } = new List<Queue>();

        public class Exchange
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public bool Durable { get; set; }
            [JsonProperty("auto_delete")]
            public bool AutoDelete { get; set; }
        }
        public class Binding
        {
            public string Source { get; set; }
            public string Destination { get; set; }
            /// <summary>
            /// The configurator accepts only the exact value "queue" and skips the binding for
            /// anything else.
            /// </summary>
            [JsonProperty("destination_type")]
            public string DestinationType { get; set; }
            [JsonProperty("routing_key")]
            public string RoutingKey { get; set; }
        }
        public class Queue
        {
            public string Name { get; set; }
        }
    }

}
