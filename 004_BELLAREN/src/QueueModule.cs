using System.Threading.Tasks;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Utility;

/// <summary>
/// Queue support: the async primitives the persistent message queue needs, and the RabbitMQ module
/// (which connects only when the "rabbitmq" configuration lists connections).
/// </summary>
internal class QueueModule : StartupModuleBase
{
    public override string Name => nameof(QueueModule);

    public override Task RegisterAsync(ISetupRoot setup)
    {
        setup.AddStartupModule<RabbitmqStartupModule>();
        return Task.CompletedTask;
    }

    public override void Configure(IRegistrationBuilder builder)
    {
        builder.Register<AsyncFactory>().As<IAsyncFactory>().Singleton();
    }
}
