using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Interceptor handlera komendy: przed, wokół i po wywołaniu handlera. Wyższy Order działa pierwszy.
    /// </summary>
    public interface ICommandHandlerInterceptor
    {
        int Order { get; }

        Task PreHandle(IContainerScope scope, ICommandDto command);

        Task<object> Handle(IContainerScope scope, ICommandDto command, Func<Task<object>> next);

        Task<object> PostHandle(IContainerScope scope, ICommandDto command, object result);
    }
}
