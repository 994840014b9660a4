/*
 * Intercepts a command within a container scope, receiving a next delegate that yields a result
 * and returning its own result.
 */
using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

internal interface IAsyncCommandInterceptor : IConsumer<IAsyncCommandInterceptor>
{
    Task<object> InterceptAsync(IContainerScope scope, ICommandDto command, Func<Task<object>> next);
}
