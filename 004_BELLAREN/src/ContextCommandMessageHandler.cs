/*
 * Handles an incoming context command message and runs it through the receiver interceptors in a
 * fresh container scope. It first resolves the command type from the message's type name and
 * checks that the type implements ICommandDto. It then deserializes the body with the formatter
 * named in the message header. Commands with no registered handler are dropped without error.
 * Otherwise the scope is given the message context and history, and PreReceive, Receive and
 * PostReceive are awaited in that order, with Receive wrapping the dispatcher call.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Messaging;
using BELLAREN.Infrastructure.Tracing;
using BELLAREN.AppCommon.CommandGateway.ServiceChannels;
using BELLAREN.Core.Commands.Interceptors;

internal class ContextCommandMessageHandler : TypedMessageReceiver<ContextCommandMessageDto>
{
    private static readonly ITracer Tracer = TraceManager.Get<ContextCommandMessageHandler>();
    private readonly IContainerAccess _container;
    private readonly BELLAREN.Infrastructure.Commands.ICommandHandlerMap _commandHandlerMap;
    private readonly ICommandReceiverInterceptors _commandReceiverInterceptors;
    private readonly IMessageFormatterFactory _messageFormatterFactory;

    public ContextCommandMessageHandler(
        IContainerAccess container,
        BELLAREN.Infrastructure.Commands.ICommandHandlerMap commandHandlerMap,
        ICommandReceiverInterceptors commandReceiverInterceptors,
        IMessageFormatterFactory messageFormatterFactory)
    {
        this._container = container;
        this._commandHandlerMap = commandHandlerMap;
        this._commandReceiverInterceptors = commandReceiverInterceptors;
        this._messageFormatterFactory = messageFormatterFactory;
    }

    protected override async Task HandleMessage(ContextCommandMessageDto dto, IMessageContext context)
    {
        using var span = Tracer.StartSpan("receive");

        // Type.GetType returns null rather than throwing when the name can't be resolved. A name
        // without an assembly qualifier is looked up only in the calling assembly and the core
        // library.
        var messageType = Type.GetType(dto.CommandFullType);
        if (messageType == null)
        {
            throw new InvalidOperationException("Impossible de trouver le type a partir de '" + dto.CommandFullType);
        }

        // The type is checked before the body is deserialized, so the body is never materialized
        // as an unrelated type.
        if (!typeof(ICommandDto).IsAssignableFrom(messageType))
        {
            throw new InvalidOperationException("Le type de message est inconnu. " +
                                                $"Type reçu: '{messageType}' - Type attendu: 'BELLAREN.Infrastructure.Commands.ICommandDto'");
        }

        // The formatter is chosen by the message's content type, so the sender's format must be
        // registered.
        var messageFormat = context.GetValue(BELLAREN.Infrastructure.Add.Messaging.MessagingHeader.Formatter);
        var command = this._messageFormatterFactory.GetFormatter(messageFormat)
            .DeserializeContextEventMessage(dto.Body, messageType);

        // The formatter may still return null or an object of another type, so the result is
        // checked again.
        if (!(command is ICommandDto commandDto))
        {
            throw new InvalidOperationException("Le type de message est inconnu. " +
                                                $"Type reçu: '{command?.GetType()}' - Type attendu: 'BELLAREN.Infrastructure.Commands.ICommandDto'");
        }

        // A missing handler ends processing here, before a scope is created or any interceptor
        // runs.
        if (this._commandHandlerMap.Get(commandDto) == null)
        {
            return;
        }

        // The scope stays alive until the method returns, so it covers all three interceptor
        // stages.
        using var containerScope = this._container.Container.CreateScope();

        // Set context
        containerScope.Resolve<IContextProvider>().Set(new ContextCommandMessageDtoContextValuesProvider(dto, context));
        // The null-conditional call allows the history service to be absent from the scope.
        containerScope.Resolve<IActionsScopeHistory>()?.Register(commandDto);

        // The dispatcher is resolved from the same scope, so it sees the context values set just
        // above.
        var commandDispatcher = containerScope.Resolve<ICommandDispatcher>();

        // process command
        await this._commandReceiverInterceptors.PreReceive(containerScope, commandDto);
        // The dispatcher runs only when the interceptor chain invokes this lambda.
        await this._commandReceiverInterceptors.Receive(containerScope, commandDto, () => commandDispatcher.Handle(commandDto));
        await this._commandReceiverInterceptors.PostReceive(containerScope, commandDto);
    }
}
