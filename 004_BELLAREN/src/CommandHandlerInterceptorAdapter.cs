/*
 * Wraps an ICommandHandlerInterceptor so it can act as one link in a chain of command
 * interceptors. Until Consume is called, the wrapped interceptor gets the caller's next delegate
 * as is. After Consume, it gets a delegate that runs the following interceptor, which in turn
 * receives the original next. Consume must therefore run before handling starts for the chain to
 * take effect.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Core.Commands.Interceptors;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

internal class CommandHandlerInterceptorAdapter : ICommandInterceptor, IConsumer<ICommandInterceptor>
{
    private readonly ICommandHandlerInterceptor _commandHandlerInterceptor;
    private ICommandInterceptor? _nextInterceptor;
    private Func<IContainerScope, ICommandDto, Func<Task<object?>>, Func<Task<object?>>> _nextFactory;

    public CommandHandlerInterceptorAdapter(ICommandHandlerInterceptor commandHandlerInterceptor)
    {
        this._commandHandlerInterceptor = commandHandlerInterceptor;
        // With no successor, the caller's next is passed through unchanged, so this adapter acts
        // as the last link.
        this._nextFactory = (scope, commandDto, next) => next;
    }

    public Task<object?> HandleCommandAsync(IContainerScope scope, ICommandDto commandDto, Func<Task<object?>> next)
    {
        return this._commandHandlerInterceptor.Handle(scope, commandDto, this._nextFactory(scope, commandDto, next));
    }

    public void Consume(ICommandInterceptor nextInterceptor)
    {
        this._nextInterceptor = nextInterceptor;
        // From here on, HandleCommandAsync wraps next with the successor instead of passing it
        // straight through.
        this._nextFactory = this.ChainNext;
    }

    private Func<Task<object?>> ChainNext(IContainerScope scope, ICommandDto commandDto, Func<Task<object?>> next)
    {
        // The successor only runs if and when the wrapped interceptor calls the returned delegate.
        return () => this._nextInterceptor!.HandleCommandAsync(scope, commandDto, next);
    }
}
