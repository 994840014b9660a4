/*
 * Before a command is handled, fills in the process-wide configured service name from the resolver
 * while that name is still blank.
 */
using System.Threading.Tasks;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;

internal class ServiceNameInterceptor : CommandHandlerInterceptorAbstract
{
    private readonly ICommandServiceNameResolver commandServiceResolver;

    private static ILogger log = LogManager.Get("BELLAREN.AppCommon.Commands.CommandHandlerBootstrapInterceptor");

    public ServiceNameInterceptor(ICommandServiceNameResolver commandServiceResolver) => this.commandServiceResolver = commandServiceResolver;

    public override Task PreHandle(IContainerScope scope, ICommandDto command)
    {
        // The name lives in a static field, so the first command to set it fixes it for all later
        // commands, whatever service they belong to.
        if (string.IsNullOrWhiteSpace(ServiceNameResolver.configuredServiceName))
        {
            ServiceNameResolver.configuredServiceName = this.commandServiceResolver.GetServiceName(command);
        }

        return Task.CompletedTask;
    }
}
