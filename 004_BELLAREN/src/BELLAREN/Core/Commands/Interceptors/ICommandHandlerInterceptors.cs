using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Wszystkie interceptory handlera komendy razem.
    /// </summary>
    public interface ICommandHandlerInterceptors
    {
        Task PreHandle(IContainerScope scope, ICommandDto command);

        Task<object> Handle(IContainerScope scope, ICommandDto command, Func<Task<object>> handle);

        Task<object> PostHandle(IContainerScope scope, ICommandDto command, object result);
    }
}
