/*
 * Turns an ICommandReceiverInterceptor into a link of an asynchronous interceptor chain.
 * InterceptAsync hands Receive a next delegate built by _nextFactory. That delegate is the
 * caller's own until Consume links a successor. After that it is a delegate that calls the
 * successor's InterceptAsync with the original next, so calls pass down the chain in link order.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

internal class CommandReceiverInterceptorAdapter : IAsyncCommandInterceptor, IConsumer<IAsyncCommandInterceptor>
{
    private readonly ICommandReceiverInterceptor _commandReceiverInterceptor;
    private IAsyncCommandInterceptor? _nextInterceptor;
    private Func<IContainerScope, ICommandDto, Func<Task<object?>>, Func<Task<object?>>> _nextFactory;

    public CommandReceiverInterceptorAdapter(ICommandReceiverInterceptor commandReceiverInterceptor)
    {
        this._commandReceiverInterceptor = commandReceiverInterceptor;
        // The identity factory makes an unlinked adapter terminal: Receive calls the caller's next
        // directly.
        this._nextFactory = (scope, commandDto, next) => next;
    }

    public Task<object?> InterceptAsync(IContainerScope scope, ICommandDto commandDto, Func<Task<object?>> next)
    {
        return this._commandReceiverInterceptor.Receive(scope, commandDto, this._nextFactory(scope, commandDto, next));
    }

    public void Consume(IAsyncCommandInterceptor nextInterceptor)
    {
        this._nextInterceptor = nextInterceptor;
        // The swap is permanent, and a second Consume call replaces the previous successor.
        this._nextFactory = this.ChainNext;
    }

    private Func<Task<object?>> ChainNext(IContainerScope scope, ICommandDto commandDto, Func<Task<object?>> next)
    {
        // Nothing runs until the receiver interceptor calls this delegate, so skipping it skips
        // the rest of the chain.
        return () => this._nextInterceptor!.InterceptAsync(scope, commandDto, next);
    }
}
