using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.IoC;

namespace Queue.Tests
{
    /// <summary>
    /// A role of the test assembly, loaded by the program from its runtime services configuration
    /// (the fixture names this assembly there): it registers the test event's handler and keeps the
    /// container so that tests can reach the program's own gateways. No first-commit type is an
    /// event or an event handler, hence this one.
    /// </summary>
    public class QueueTestRole : StartupModuleBase
    {
        public static IContainer Container { get; private set; }

        public override void Configure(IRegistrationBuilder builder)
        {
            builder.Register<QueueTestEventHandler>().As<QueueTestEventHandler>().As<IEventHandlerBase>();
        }

        public override Task StartAsync(IStartupContext context)
        {
            Container = context.Container;
            return Task.CompletedTask;
        }
    }

    public class QueueTestEvent : EventDtoBase
    {
        public string Text { get; set; }
    }

    public class QueueTestEventHandler : EventHandler<QueueTestEvent>
    {
        public static readonly List<string> Received = new List<string>();

        public override Task<object> InvokeAsync(QueueTestEvent input, Dictionary<string, string> baggage)
        {
            lock (Received)
            {
                Received.Add(input.Text);
            }

            return Task.FromResult<object>(input);
        }
    }
}
