/*
 * Decodes an event message, and if any handlers are mapped for the event, runs it inside a fresh
 * container scope. The scope first receives the message's context values and records the event in
 * its history. The event then passes through three awaited phases in strict order: pre-receive
 * interceptors, the receive chain wrapping the dispatcher, and post-receive interceptors.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Commands;
using BELLAREN.AppCommon.Events;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Add.Messaging;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Messaging;

/// <summary>
/// Event messages carry the assembly qualified name of the IEvent instance type and the serialised
/// IEvent instance. The serialised instance is deserialised, with the formatter named in the message
/// context, into a *new* instance of the type. The event is then dispatched through the receiver interceptors.
/// </summary>
internal class ContextEventMessageHandler : TypedMessageReceiver<ContextEventMessageDto>
{
    #region FIELDS

    private readonly IContainerAccess _containerAccess;
    private readonly IMessageFormatterFactory _messageFormatterFactory;
    private readonly IEventHandlerMap _handlerMap;
    private readonly IEventReceiverInterceptors _receiverInterceptors;

    #endregion // FIELDS
    #region CONSTRUCTORS

    public ContextEventMessageHandler(IMessageFormatterFactory messageFormatterFactory, IContainerAccess containerAccess,
        IEventHandlerMap handlerMap, IEventReceiverInterceptors receiverInterceptors)
            : base()
    {
        _messageFormatterFactory = messageFormatterFactory;
        _containerAccess = containerAccess;
        _handlerMap = handlerMap;
        _receiverInterceptors = receiverInterceptors;
    }

    #endregion // CONSTRUCTORS

    #region METHODS

    protected override async Task HandleMessage(ContextEventMessageDto message, IMessageContext messageContext)
    {
        // Type.GetType returns null for a name it cannot resolve, so an unknown type becomes an
        // explicit error here.
        var messageType = Type.GetType(message.EventFullType);
        if (messageType == null)
            throw new InvalidOperationException("Cannot deserialise message type from: " + message.EventFullType);
        // Abstract and interface types are rejected because they cannot be instantiated by
        // deserialisation.
        if (!typeof(IEvent).IsAssignableFrom(messageType) || messageType.IsAbstract || messageType.IsInterface)
            throw new InvalidOperationException("Message type is not an event type: " + message.EventFullType);

        // The formatter is picked per message from the formatter header, so differently encoded
        // messages can share this receiver.
        var messageFormatter = _messageFormatterFactory.GetFormatter(messageContext.GetValue(MessagingHeader.Formatter));
        var deserialisedEvent = messageFormatter.DeserializeContextEventMessage(message.Body, messageType);
        // The as cast yields null when the formatter returns null or a non-event object; the error
        // then reports the actual runtime type, or nothing when that is null.
        var evt = deserialisedEvent as IEvent;
        if (evt == null)
            throw new InvalidOperationException("Cannot deserialise message from: " +
                                                string.Format(@" Deserialised message type is: {0}", deserialisedEvent?.GetType()));

        // The condition is false both for a null map entry and for an empty one, so an event with
        // no handlers returns before any scope is created.
        if (!(_handlerMap.Get(evt)?.Count > 0))
            return;

        // The scope is disposed when the method ends, after post-receive, so services resolved for
        // this event live across all three phases.
        using var scope = _containerAccess.Container.CreateScope();
        // The context is set before any other resolution, so interceptors and handlers resolved
        // later see this message's values.
        scope.Resolve<IContextProvider>().Set(new ContextCommandMessageDtoContextValuesProvider(message, messageContext));
        scope.Resolve<IActionsScopeHistory>()?.Register(evt);
        var dispatcher = scope.Resolve<IEventDispatcher>();
        var interceptorsTask = _receiverInterceptors.PreReceive(scope, evt);
        await interceptorsTask;
        // Dispatch is passed as a delegate, so the receive chain decides when the handlers run.
        var receiverTask = _receiverInterceptors.Receive(scope, evt, () => dispatcher.Handle(evt));
        await receiverTask;
        // Post-receive runs only if receive completed without throwing.
        var postReceiverTask = _receiverInterceptors.PostReceive(scope, evt);
        await postReceiverTask;
    }

    #endregion // METHODS
}
