using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Core.Commands.Interceptors
{
    /// <summary>
    /// Interceptor, który niczego nie zmienia; podklasy nadpisują tylko potrzebne etapy.
    /// </summary>
    public abstract class CommandHandlerInterceptorAbstract : ICommandHandlerInterceptor
    {
        public virtual int Order => 0;

        public virtual Task PreHandle(IContainerScope scope, ICommandDto command) => Task.CompletedTask;

        public virtual Task<object> Handle(IContainerScope scope, ICommandDto command, Func<Task<object>> next) => next();

        public virtual Task<object> PostHandle(IContainerScope scope, ICommandDto command, object result) => Task.FromResult(result);
    }
}
