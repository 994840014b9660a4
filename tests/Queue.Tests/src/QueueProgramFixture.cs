using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Backend.Tests;
using Xunit;

namespace Queue.Tests
{
    /// <summary>
    /// The program with RabbitMQ switched on from the environment, as the README shows: the topology
    /// file declared at start, the pipe on the queue bellaren.inbox, TestRole's TestQuery2 mapped to
    /// the queue channel, and this assembly's role loaded beside TestRole. The broker is the one
    /// .ci/rabbitmq.sh starts (BELLAREN_RABBITMQ). Spans of the program's activity source and its
    /// console output are recorded for the tests.
    /// </summary>
    public class QueueProgramFixture : ProgramFixture
    {
        /// <summary>The name StringTable gives the program's activity source (ActivityTracerProvider).</summary>
        public const string ActivitySourceName = "S26135";

        public static readonly ConcurrentQueue<Activity> Spans = new ConcurrentQueue<Activity>();

        private static ActivityListener listener;

        public QueueProgramFixture() : base(Prepare(), keepConsole: true)
        {
        }

        private static IDictionary<string, string> Prepare()
        {
            listener = new ActivityListener
            {
                ShouldListenTo = source => source.Name == ActivitySourceName,
                Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllDataAndRecorded,
                ActivityStopped = activity => Spans.Enqueue(activity)
            };
            ActivitySource.AddActivityListener(listener);

            var environment = new Dictionary<string, string>
            {
                ["BELLAREN_RabbitmqQueueConnectionConfigurations__0__Configuration"] = Path.Combine(AppContext.BaseDirectory, "rabbitmq-topology.json"),
                ["BELLAREN_pipeSettings__0__Key"] = "inbox",
                ["BELLAREN_pipeSettings__0__ConnectionKey"] = "bellaren.inbox",
                ["BELLAREN_CommandsChannels__0__Command"] = "BellarenTestRole.TestQuery2, BellarenTestRole",
                ["BELLAREN_CommandsChannels__0__Channel"] = "Queue",
                ["BELLAREN_RuntimeServices__ApplicationServices__1__ServiceName"] = "Queue.Tests",
                ["BELLAREN_RuntimeServices__ApplicationServices__1__AssemblyPath"] = "Queue.Tests.dll"
            };
            var connection = Environment.GetEnvironmentVariable("BELLAREN_RABBITMQ");
            if (!string.IsNullOrEmpty(connection))
                environment["BELLAREN_RabbitmqQueueConnectionConfigurations__0__Connection"] = connection;
            return environment;
        }

        public override void Dispose()
        {
            base.Dispose();
            listener.Dispose();
        }
    }

    [CollectionDefinition(Name)]
    public class QueueProgramCollection : ICollectionFixture<QueueProgramFixture>
    {
        public const string Name = "Queue program";
    }
}
