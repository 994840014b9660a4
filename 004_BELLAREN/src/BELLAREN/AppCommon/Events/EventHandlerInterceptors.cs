/*
 * Holds the ordered event-handler interceptors and a single delegate that the collection builder
 * composes from them. PreHandle and PostHandle call each interceptor in turn, in the same order,
 * awaiting each one before the next. Handle routes the handler call through the composed delegate.
 */
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure;

namespace BELLAREN.AppCommon.Events;

// ReSharper disable once InconsistentNaming
internal class EventHandlerInterceptors : IEventHandlerInterceptors
{
    private readonly IReadOnlyList<IEventHandlerInterceptor> _orderedHandlerInterceptors;

    private readonly IEventHandler _handlerDelegate;

    public EventHandlerInterceptors(IEventHandlerInterceptorsMap eventHandlerInterceptorsMap,ICollectionBuilder<IEventHandlerInterceptor,IEventHandler> interceptorDependencyInterceptorsIntegrator)
    {
        if (eventHandlerInterceptorsMap is null)
        {
            throw new ArgumentNullException($"Nie ustawiono {nameof(eventHandlerInterceptorsMap)}");
        }

        if (interceptorDependencyInterceptorsIntegrator is null)
        {
            throw new ArgumentNullException($"Nie ustawiono {nameof(interceptorDependencyInterceptorsIntegrator)}");
        }

        _orderedHandlerInterceptors = eventHandlerInterceptorsMap.GetOrdered();

        // The chain is built once here, from the same ordered list that PreHandle and PostHandle
        // walk.
        _handlerDelegate = interceptorDependencyInterceptorsIntegrator.Build(_orderedHandlerInterceptors);
    }

    /// <inheritdoc />
    public async Task PreHandle(IContainerScope scope,IEvent @event)
    {
        foreach (var handler in _orderedHandlerInterceptors)
        {
            await handler.PreHandle(scope, @event);
        }
    }

    /// <inheritdoc />
    public Task Handle(IContainerScope scope,IEvent @event, Func<Task> next)
    {
        // If the builder produced no delegate, the handler call runs directly with no wrapping.
        return _handlerDelegate is null ? next() : _handlerDelegate.HandleEventAsync(scope, @event, next);
    }

    /// <inheritdoc />
    public async Task PostHandle(IContainerScope scope,IEvent @event)
    {
        // Post-processing keeps the same order as PreHandle rather than reversing it.
        foreach (var handler in _orderedHandlerInterceptors)
        {
            await handler.PostHandle(scope, @event);
        }
    }
}
