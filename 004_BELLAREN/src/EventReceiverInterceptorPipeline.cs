/*
 * Keeps the receiver interceptors in configured order, along with one chain built from them.
 * PreReceive and PostReceive call each interceptor in turn, awaiting each before starting the
 * next. Receive runs the dispatch delegate through the chain.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Events;
using BELLAREN.Infrastructure.Events.Interceptors;
using BELLAREN.Infrastructure.IoC;

internal class EventReceiverInterceptorPipeline : IEventReceiverInterceptors
{
	private readonly IReadOnlyList<IEventReceiverInterceptor> _interceptors;
	private readonly IEventInterceptor _eventReceiving;

	public EventReceiverInterceptorPipeline(IEventReceiverInterceptorsMap configuration,
		ICollectionBuilder<IEventReceiverInterceptor, IEventInterceptor> chainBuilder)
	{
		if (configuration == null)
			throw new ArgumentNullException(nameof(configuration));
		if (chainBuilder == null)
			throw new ArgumentNullException(nameof(chainBuilder));
		_interceptors = configuration.GetOrdered();
		// The chain is built once from the same ordered list that the pre- and post-receive loops
		// use.
		_eventReceiving = chainBuilder.Build(_interceptors);
	}

	public async Task PreReceive(IContainerScope scope, IEvent evt)
	{
		foreach (var interceptor in _interceptors)
		{
			var _task = interceptor.PreReceive(scope, evt);
			// Awaiting inside the loop keeps the interceptors sequential; an exception stops the
			// remaining ones.
			await _task;
		}
	}

	public Task Receive(IContainerScope scope, IEvent evt, Func<Task> dispatch)
	{
		// When the builder yields no chain, dispatch is invoked directly.
		if (_eventReceiving == null)
			return dispatch();
		return _eventReceiving.InterceptEventAsync(scope, evt, dispatch);
	}

	public async Task PostReceive(IContainerScope scope, IEvent evt)
	{
		foreach (var interceptor in _interceptors)
		{
			var _task = interceptor.PostReceive(scope, evt);
			await _task;
		}
	}
}
