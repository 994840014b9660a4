/*
 * Turns events into ContextEventMessageDto messages and hands them to a message gateway taken from
 * a registry. Each message carries the serialized body, the event's assembly-qualified type name,
 * identifiers from the current context and command context, a routing key and optional additional
 * data. A single event sent while the context is in a transaction is registered in the transaction
 * log instead of being sent. A batch is always sent straight away, all messages at once.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using System.Linq;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Messaging.Ports;
using BELLAREN.AppCommon.Transactions;
using System.Collections.Generic;

namespace BELLAREN.AppCommon.Events;

// ReSharper disable once InconsistentNaming
internal class EventGateway : IEventGateway
{
    private readonly IClock _clock;
    private readonly ICommandContext _commandContext;
    private readonly IContext _context;
    private IMessageGateway _messageGateway;
    private readonly IMessageGatewayRegistry _messageGatewayRegistry;
    private readonly IMessageRoutingMapper _messageRoutingMapper;
    private readonly IAdditionalDataMessageProvider _additionalDataMessageProvider;
    private readonly ITransactionLog _transactionLog;
    private readonly IMessageFormatterFactory _messageFormatterFactory;

    private static ILogger Logger = LogManager.Get(nameof(EventGateway));

    // ReSharper disable once ConvertToPrimaryConstructor
    public EventGateway(IContext context,
        ICommandContext commandContext,
        IMessageGatewayRegistry messageGatewayRegistry,
        IClock clock,
        IMessageRoutingMapper messageRoutingMapper,
        IAdditionalDataMessageProvider additionalDataMessageProvider,
        ITransactionLog transactionLog,
        IMessageFormatterFactory messageFormatterFactory)
    {
        _messageGatewayRegistry = messageGatewayRegistry;
        _clock = clock;
        _commandContext = commandContext;
        _context = context;
        _messageRoutingMapper = messageRoutingMapper;
        _additionalDataMessageProvider = additionalDataMessageProvider;
        _transactionLog = transactionLog;
        _messageFormatterFactory = messageFormatterFactory;
    }

    private string GetTypeName(IEvent @event)
    {
        return @event.GetType().Name;
    }

    private string GetMessageRoute(IEvent @event)
    {
        var routingKey = _messageRoutingMapper.GetMessageRoutingKey(@event);

        // A null, empty or whitespace key from the mapper becomes an empty string, so a route of "
        // " is sent as "" and Route is never null.
        if (string.IsNullOrWhiteSpace(routingKey))
        {
            routingKey = "";
        }

        return routingKey;
    }

    /// <inheritdoc />
    public Task Send(IEvent @event)
    {
        // The gateway field is filled only while it is null and is shared with the batch overload,
        // so whichever Send runs first fixes the gateway ("Values" or "Batch") for every later
        // call on this instance.
        _messageGateway ??= _messageGatewayRegistry.Get("Values");

        var eventMessageDto = GetContextEventMessageDto(@event);

        if (_context.IsTransaction)
        {
            // Inside a transaction the message goes to the transaction log rather than the
            // gateway, and no trace line is written.
            return _transactionLog.RegisterMessage(eventMessageDto);
        }

        Logger.Trace("[EventGatewayPool]: {0}", eventMessageDto.Json());
        return _messageGateway.Send(eventMessageDto);
    }

    /// <inheritdoc />
    public Task Send(IEnumerable<IEvent> events)
    {
        _messageGateway ??= _messageGatewayRegistry.Get("Batch");
        
        // Messages are built and sent in parallel, and Task.WaitAll blocks a thread-pool thread
        // until all sends finish. Any failed send makes the returned task fault with an
        // AggregateException, and an empty sequence completes at once.
        return Task.Run(() => Task.WaitAll(events.Select(x =>
        {
            var eventMessageDto = GetContextEventMessageDto(x);

            Logger.Trace("[EventGatewayPool]: {0}", eventMessageDto.Json());
            return _messageGateway.Send(eventMessageDto);
        }).ToArray())); 
    }

    private ContextEventMessageDto GetContextEventMessageDto(IEvent @event)
    {
        var type = @event.GetType();
        
        // The formatter is chosen by the event's runtime type, not by the declared IEvent type.
        var formatter = _messageFormatterFactory.GetFormatter(type);
        
        return new ContextEventMessageDto
        {
            Body = formatter.SerializeContextEventMessage(@event).ToArray(),
            EventFullType = type.AssemblyQualifiedName,
            PodmiotId = _context.PodmiotId,
            UzytkownikId = _context.UzytkownikId,
            CommandId = _commandContext.CommandId,
            TransactionId = _commandContext.TransactionId,
            Route = GetMessageRoute(@event),
            AdditionalData = _additionalDataMessageProvider?.Get()
        };
    }
}
