/*
 * Turns an event receiver interceptor into a chainable event interceptor. Until Consume links a
 * successor, the interceptor's continuation is the caller's own. After linking, the continuation
 * invokes the successor with the same scope, event and original continuation, so only the last
 * link calls it directly.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;

internal class EventReceiverInterceptorAdapter : IEventInterceptor, IConsumer<IEventInterceptor>
{
	private readonly IEventReceiverInterceptor _interceptor;
	private IEventInterceptor _next;
	private Func<IContainerScope, IEvent, Func<Task>, Func<Task>> _nextFactory;

	public EventReceiverInterceptorAdapter(IEventReceiverInterceptor interceptor)
	{
		_interceptor = interceptor;
		_nextFactory = (scope, evt, next) => next;
	}

	public Task InterceptEventAsync(IContainerScope scope, IEvent evt, Func<Task> next)
	{
		return _interceptor.Receive(scope, evt, _nextFactory(scope, evt, next));
	}

	public void Consume(IEventInterceptor next)
	{
		_next = next;
		_nextFactory = WrapNext;
	}

	private Func<Task> WrapNext(IContainerScope scope, IEvent evt, Func<Task> next)
	{
		// The lambda reads _next when invoked, not when created.
		return () => _next.InterceptEventAsync(scope, evt, next);
	}
}
