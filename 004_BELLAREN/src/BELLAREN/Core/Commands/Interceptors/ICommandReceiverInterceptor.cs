using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Interceptor odbioru komendy (HTTP, kolejka): przed, wokół i po przetworzeniu.
    /// </summary>
    public interface ICommandReceiverInterceptor
    {
        int Order { get; }

        Task PreReceive(IContainerScope scope, ICommandDto command);

        Task<object> Receive(IContainerScope scope, ICommandDto command, Func<Task<object>> next);

        Task PostReceive(IContainerScope scope, ICommandDto command);
    }
}
