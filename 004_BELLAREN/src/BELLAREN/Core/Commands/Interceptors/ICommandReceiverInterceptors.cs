using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Wszystkie interceptory odbioru komendy razem.
    /// </summary>
    public interface ICommandReceiverInterceptors
    {
        Task PreReceive(IContainerScope containerScope, ICommandDto commandDto);

        Task<object> Receive(IContainerScope containerScope, ICommandDto commandDto, Func<Task<object>> processCommand);

        Task PostReceive(IContainerScope containerScope, ICommandDto commandDto);
    }
}
