/*
 * Publishes commands asynchronously through the messaging gateway. Send serializes the command
 * with a formatter chosen for its type and wraps it with the entity and user ids, the command id,
 * the routing key and extra data. It then registers the message in the transaction log when a
 * transaction is active, or else hands it straight to the gateway. Request and response sending is
 * not supported on this channel.
 */
using BELLAREN.AppCommon.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.CommandGateway;
using BELLAREN.Infrastructure.CommandGateway.ServiceChannels;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Ports;
using System;
using System.Threading.Tasks;

internal class MessageQueueChannel : IQueueServiceChannel
{
    #region Atrybuty

    private static ILogger logger = LogManager.Get("BELLAREN.AppCommon.CommandGateway.ServiceChannels.QueueServiceChannel");
    private readonly IClock clock;
    private readonly ICommandContext commandContext;
    private readonly BELLAREN.Infrastructure.IContext context;
    /// <summary>
    /// Resolved lazily on the first Send, then reused for this channel instance.
    /// </summary>
    private IMessageGateway gateway;
    private readonly IMessageGatewayRegistry gatewayRegistry;
    private readonly IMessageRoutingMapper messageRoutingMapper;
    private readonly IAdditionalDataMessageProvider additionalData;
    private readonly BELLAREN.AppCommon.Transactions.ITransactionLog transactionLog;
    private readonly IMessageFormatterFactory messageFormatterFactory;

    #endregion Atrybuty

    #region Konstruktor

    public MessageQueueChannel(
        BELLAREN.Infrastructure.IContext context,
        ICommandContext commandContext,
        IMessageGatewayRegistry gatewayRegistry,
        IClock clock,
        IMessageRoutingMapper messageRoutingMapper,
        IAdditionalDataMessageProvider additionalData,
        BELLAREN.AppCommon.Transactions.ITransactionLog transactionLog,
        IMessageFormatterFactory messageFormatterFactory)
    {
        this.gatewayRegistry = gatewayRegistry;
        this.clock = clock;
        this.commandContext = commandContext;
        this.context = context;
        this.messageRoutingMapper = messageRoutingMapper;
        this.additionalData = additionalData;
        this.transactionLog = transactionLog;
        this.messageFormatterFactory = messageFormatterFactory;
    }

    #endregion Konstruktor

    #region Private

    /// <summary>
    /// A null or whitespace routing key becomes an empty string, so the message always carries a
    /// non-null route.
    /// </summary>
    private string GetRoutingKey(ICommandDto command)
    {
        var key = messageRoutingMapper.GetMessageRoutingKey(command);

        if (string.IsNullOrWhiteSpace(key))
            key = "";

        return key;
    }
    #endregion Private

    #region IServiceChannel

    public ChannelDescriptorType Type => ChannelDescriptorType.Queue;

    public Task Send(ICommandDto command)
    {
        try
        {
            if (gateway == null)
            {
                gateway = gatewayRegistry.Get("infrastructure.messaging");
            }

            var routeKey = GetRoutingKey(command);

            // The runtime type, not the declared one, selects the formatter and names the message.
            var type = command.GetType();

            var formatter = messageFormatterFactory.GetFormatter(type);

            // The assembly-qualified type name stored with the body identifies the exact command
            // type, and AdditionalData stays null when no provider is injected.
            var message = new ContextCommandMessageDto()
            {
                Body = formatter.SerializeContextEventMessage(command).ToArray(),
                CommandFullType = type.AssemblyQualifiedName,
                PodmiotId = context.PodmiotId,
                UzytkownikId = context.UzytkownikId,
                CommandId = commandContext.CommandId,
                Route = routeKey,
                AdditionalData = additionalData?.Get()
            };
            logger.Trace("Do kolejki trafiło polecenie o następującym typie: {0}", new[] { type.FullName });
            // Inside a transaction the message is only recorded in the transaction log instead of
            // being sent now.
            if (context.IsTransaction)
            {
                return transactionLog.RegisterMessage(message);
            }
            else
            {
                return gateway.Send(message);
            }
        }
        catch (Exception e)
        {
            // Only synchronous failures such as lookup or serialization errors land here; faults
            // inside the returned task reach the caller through that task.
            logger.Error(e, "Wystąpił nieoczekiwany błąd przy starcie polecenia : {0}", command.GetType().FullName);
            throw;
        }
    }

    /// <summary>
    /// Always logs and throws NotSupportedException, so callers that need a response must use
    /// another channel type.
    /// </summary>
    public Task<TResponse> SendAndReceive<TResponse>(ICommandDto command)
    {
        logger.Error("Wysłanie polecenia z odpowiedzią poprzez kolejkę jest niedostępnym rozwiązaniem. Polecenie:  {0}", command.GetType().FullName);
        throw new NotSupportedException("Wysłanie polecenia z odpowiedzią poprzez kolejkę jest niedostępnym rozwiązaniem");
    }

    public void Dispose()
    {
    }

    #endregion IServiceChannel
}
