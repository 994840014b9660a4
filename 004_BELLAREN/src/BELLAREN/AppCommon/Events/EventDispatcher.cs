/*
 * Delivers an event to every handler type registered for it, one after another in map order,
 * inside the container scope given at construction. For each handler it runs interceptor
 * pre-processing, resolves the handler from the scope, and hands it that scope when the handler
 * asks for one. It then calls the handler through the interceptor chain, when there is one, and a
 * tracing span, and afterwards runs post-processing. Failures are logged per handler and
 * swallowed, so one broken handler does not stop the rest.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using BELLAREN.Infrastructure.Tracing;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Exceptions;

namespace BELLAREN.AppCommon.Events;

// ReSharper disable once InconsistentNaming
internal class EventDispatcher : IEventDispatcher
{
    private static readonly ILogger Logger = LogManager.Get(nameof(EventDispatcher));

    private readonly IContainerScope _scope;
    private readonly IEventHandlerMap _eventHandlerMap;
    private readonly IEventHandlerInterceptors _interceptors;

    public EventDispatcher(IContainerScope scope, IEventHandlerMap eventHandlerMap, IEventHandlerInterceptors interceptors)
    {            
        _scope = scope;
        _eventHandlerMap = eventHandlerMap;
        _interceptors = interceptors;
    }

    public async Task Handle(IEvent @event, Dictionary<string, string> baggage)
    {
        var eventHandlerTypes = _eventHandlerMap.Get(@event);

        // A null or empty map result means no handler is interested, so the event is dropped
        // without logging.
        if (eventHandlerTypes is null || eventHandlerTypes.Count <= 0) return;
        
        foreach (var eventHandlerType in eventHandlerTypes)
        {
            // Handlers are awaited one at a time, so they never run concurrently and later
            // handlers see the effects of earlier ones.
            await InvokeHandler(@event, baggage, eventHandlerType);
        }
    }

    private async Task InvokeHandler(IEvent @event, Dictionary<string, string> baggage, Type handlerType)
    {
        try
        {
            await PreHandle(@event);

            var instance = _scope.Resolve(handlerType);

            // A resolved object that is not an IEventHandlerBase is skipped silently, and
            // PostHandle is then not run for it either.
            if (instance is not IEventHandlerBase handler)
            {
                return;
            }
            
            SetScope(handler);

            // With interceptors, the handler call is passed in as the next step, so the
            // interceptor chain decides when it runs.
            await (_interceptors is null ?
                InvokeHandlerInternal(@event, baggage, handlerType, handler) :
                _interceptors.Handle(_scope, @event, () => InvokeHandlerInternal(@event, baggage, handlerType, handler)));

            // This is reached only when the handler and the chain completed without throwing;
            // otherwise post-processing is skipped for this handler.
            await PostHandle(@event);
        }
        catch (BusinessException ex)
        {
            // A business exception that was already logged elsewhere is not logged again; neither
            // catch branch rethrows.
            if (!ex.IsLogged)
            {
                Logger.ForContent("Handler {HandlerType} call failed", handlerType.FullName)
                    .ForObject("Diagnostic", ex.Messages)
                    .Error(ex, "Event handler call failed");
            }
        }
        catch (Exception ex)
        {
            Logger.ForContent("Handler {HandlerType} call failed", handlerType.FullName)
                .Error(ex, "Event handler call failed");
        }
    }

    //sama aplikacja (stanowa) musi ustawić swoj Scope w handlerze
    private void SetScope(IEventHandlerBase handler)
    {
        if (handler is IScope scope)
        {
            scope.Scope = _scope;
        }
    }

    private Task PreHandle(IEvent @event)
    {
        return _interceptors is null ? Task.CompletedTask : _interceptors.PreHandle(_scope, @event);
    }

    private Task PostHandle(IEvent @event)
    {
        return _interceptors is null ? Task.CompletedTask : _interceptors.PostHandle(_scope, @event);
    }

    private static async Task<object> InvokeHandlerInternal(IEvent @event, Dictionary<string, string> baggage, Type handlerType, IEventHandlerBase handler)
    {
        var tracer = TraceManager.Get(handlerType);

        if (!tracer.Enabled)
        {
            return await (Task<object>)handler.InvokeAsync(@event, baggage);
        }

        using var span = tracer.StartSpan(TracingDefaults.Span.Event(handlerType), SpanKind.Internal);
        try
        {
            return await (Task<object>)handler.InvokeAsync(@event, baggage);
        }
        catch (Exception exception)
        {
            // The exception is recorded on the span and rethrown, so the dispatcher's catch blocks
            // still log it; the span is ended in finally on both paths.
            span?.RecordException(exception, true);
            throw;
        }
        finally
        {
            span?.End();
        }
    }
}
