using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using BELLAREN.AppCommon.CommandGateway.ServiceChannels;
using BELLAREN.AppCommon.Events;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Messaging.Ports;
using RabbitMQ.Client;
using Xunit;

namespace Queue.Tests
{
    /// <summary>
    /// Queued commands, events and message pipes over the RabbitMQ of .ci/rabbitmq.sh, through the
    /// started program.
    /// </summary>
    [Collection(QueueProgramCollection.Name)]
    public class QueueTests
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        private readonly QueueProgramFixture program;

        public QueueTests(QueueProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public async Task QueuedCommandReachesItsHandlerThroughTheBroker()
        {
            // TestQueryHandler sends TestQuery2 through ICommandGateway; commands-channels maps it to
            // the queue channel, so TestQuery2Handler runs only when the pipe takes it off the queue.
            var response = await program.Client.PostAsync("/test-query",
                new StringContent("{}", Encoding.UTF8, "application/json"));
            Assert.Equal(200, (int)response.StatusCode);

            var handled = await Until(() => QueueProgramFixture.Spans.FirstOrDefault(span =>
                span.DisplayName == "command BellarenTestRole.TestQuery2Handler" && Ancestors(span).Any(parent =>
                    parent.DisplayName == "queue_message bellaren/bellaren.inbox receive")));
            Assert.NotNull(handled);
        }

        [Fact]
        public async Task PublishedEventReachesItsHandler()
        {
            var text = Guid.NewGuid().ToString("N");
            using (var scope = QueueTestRole.Container.CreateScope())
            {
                await scope.Resolve<IEventGateway>().Send(new QueueTestEvent { Text = text, Timestamp = DateTime.Now });
            }

            Assert.True(await Until(() =>
            {
                lock (QueueTestEventHandler.Received) return QueueTestEventHandler.Received.Contains(text);
            }));
        }

        [Fact]
        public async Task JsonEventFromAnotherServiceIsReadByItsContentType()
        {
            // Another service publishes with the JSON formatter and labels the message with its
            // content type; the pipe and the event handler pick the formatter by that label.
            var text = Guid.NewGuid().ToString("N");
            var json = QueueTestRole.Container.Resolve<IMessageFormatterFactory>().GetFormatter("application/json");
            var message = new ContextEventMessageDto
            {
                EventFullType = typeof(QueueTestEvent).AssemblyQualifiedName,
                Body = json.SerializeContextEventMessage(new QueueTestEvent { Text = text }).ToArray(),
                Route = typeof(QueueTestEvent).FullName
            };

            await using var connection = await Connect();
            await using var channel = await connection.CreateChannelAsync();
            await channel.BasicPublishAsync("bellaren", message.Route, false,
                new BasicProperties { ContentType = json.ContentType }, json.SerializeTransportMessage(message));

            Assert.True(await Until(() =>
            {
                lock (QueueTestEventHandler.Received) return QueueTestEventHandler.Received.Contains(text);
            }));
        }

        [Fact]
        public async Task TopologyFileExchangesAndQueuesExistAfterStart()
        {
            using var topology = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "rabbitmq-topology.json")));
            await using var connection = await Connect();
            await using var channel = await connection.CreateChannelAsync();

            // A passive declaration of a missing exchange or queue closes the channel with 404.
            foreach (var exchange in topology.RootElement.GetProperty("Exchanges").EnumerateArray())
                await channel.ExchangeDeclarePassiveAsync(exchange.GetProperty("Name").GetString());
            foreach (var queue in topology.RootElement.GetProperty("Queues").EnumerateArray())
                await channel.QueueDeclarePassiveAsync(queue.GetProperty("Name").GetString());
        }

        [Fact]
        public async Task MessageOfAnUnknownTypeIsDroppedWithALogLine()
        {
            var type = "Queue.Tests.NoSuchCommand" + Guid.NewGuid().ToString("N") + ", Queue.Tests";
            var gateway = QueueTestRole.Container.Resolve<IMessageGatewayRegistry>().Get("infrastructure.messaging");

            await gateway.Send(new ContextCommandMessageDto { CommandFullType = type, Body = new byte[] { 0xc0 }, Route = "unknown" });

            Assert.True(await Until(() => program.Console.Contains(type)));
            await using var connection = await Connect();
            await using var channel = await connection.CreateChannelAsync();
            Assert.True(await Until(() => channel.QueueDeclarePassiveAsync("bellaren.inbox").GetAwaiter().GetResult().MessageCount == 0));
        }

        private static async Task<T> Until<T>(Func<T> probe)
        {
            var deadline = DateTime.UtcNow + Wait;
            while (true)
            {
                var value = probe();
                if (!Equals(value, default(T)) || DateTime.UtcNow > deadline)
                    return value;
                await Task.Delay(100);
            }
        }

        /// <summary>
        /// The recorded spans above <paramref name="span"/>: the program passes the parent as a
        /// context, so the chain is followed by parent span id.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Activity> Ancestors(Activity span)
        {
            var spans = QueueProgramFixture.Spans.ToArray();
            for (var parent = span; parent != null;)
            {
                parent = spans.FirstOrDefault(x => x.SpanId == parent.ParentSpanId && x.TraceId == parent.TraceId);
                if (parent != null)
                    yield return parent;
            }
        }

        private static Task<IConnection> Connect()
        {
            var port = Environment.GetEnvironmentVariable("BELLAREN_RABBITMQ_PORT");
            return new ConnectionFactory
            {
                HostName = "127.0.0.1",
                Port = string.IsNullOrEmpty(port) ? 55672 : int.Parse(port),
                VirtualHost = "bellaren",
                UserName = "bellaren",
                Password = "bellaren"
            }.CreateConnectionAsync();
        }
    }
}
