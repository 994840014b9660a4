/*
 * Turns an event handler interceptor into a chainable handler. Until Consume supplies a successor,
 * the interceptor's next step is the caller's continuation. Afterwards, the next step calls the
 * successor with the same scope, event and continuation, so the last link finally reaches it.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;

internal class EventHandlerInterceptorAdapter : IEventHandler, IConsumer<IEventHandler>
{
	private readonly IEventHandlerInterceptor _interceptor;
	private IEventHandler _next;
	private Func<IContainerScope, IEvent, Func<Task>, Func<Task>> _nextFactory;

	public EventHandlerInterceptorAdapter(IEventHandlerInterceptor interceptor)
	{
		_interceptor = interceptor;
		_nextFactory = (scope, evt, next) => next;
	}

	public Task HandleEventAsync(IContainerScope scope, IEvent evt, Func<Task> next)
	{
		return _interceptor.Handle(scope, evt, _nextFactory(scope, evt, next));
	}

	public void Consume(IEventHandler next)
	{
		_next = next;
		// Swapping the factory makes every later call route through the stored successor.
		_nextFactory = WrapNext;
	}

	private Func<Task> WrapNext(IContainerScope scope, IEvent evt, Func<Task> next)
	{
		return () => _next.HandleEventAsync(scope, evt, next);
	}
}
