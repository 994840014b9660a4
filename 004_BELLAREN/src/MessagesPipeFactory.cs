/*
 * Produces messages pipes by resolving MessagesPipe from the IoC container. The configuration
 * passed in is only logged here and is not handed to the resolved pipe.
 */
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Messaging.Streams;

class MessagesPipeFactory : IMessagesPipeFactory
{
    private readonly IContainerAccess _containerAccess;
    private static ILogger log = LogManager.Get("BELLAREN.Infrastructure.Rabbitmq.RabbitmqMessagesPipeFactory");

    public MessagesPipeFactory(IContainerAccess containerAccess) 
    {
        _containerAccess = containerAccess;
    }

    public IMessagesPipe CreatePipe(IMessagePipeConfiguration config)
    {
        log.Trace("Creating rabbitmq messages pipe configured as {pipeKey}.", config.Key);
        return _containerAccess.Container.Resolve<MessagesPipe>();
    }
}
