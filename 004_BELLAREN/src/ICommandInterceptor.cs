using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

internal interface ICommandInterceptor : IConsumer<ICommandInterceptor>
{
    Task<object> HandleCommandAsync(IContainerScope scope, ICommandDto command, Func<Task<object>> next);
}
