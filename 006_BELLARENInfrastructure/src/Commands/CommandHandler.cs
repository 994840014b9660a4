using System.Collections.Generic;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Wzorzec handlera komendy typu T.
    /// </summary>
    public abstract class CommandHandler<T> : ICommandHandlerBase, IScope where T : ICommandDto
    {
        /// <summary>
        /// Zakres kontenera ustawiany przez dyspozytor przed wywołaniem.
        /// </summary>
        public IContainerScope Scope { get; set; }

        public abstract Task<object> InvokeAsync(T input, Dictionary<string, string> properties);

        /// <summary>
        /// Zatwierdzenie transakcji rozproszonej; domyślnie nic do zrobienia.
        /// </summary>
        public virtual Task<object> CommitAsync(T input, Dictionary<string, string> properties)
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Wycofanie transakcji rozproszonej; domyślnie nic do zrobienia.
        /// </summary>
        public virtual Task<object> RollbackAsync(T input, Dictionary<string, string> properties)
        {
            return Task.FromResult<object>(null);
        }

        Task ICommandHandlerBase.InvokeAsync(ICommandDto command, Dictionary<string, string> headers)
        {
            return InvokeAsync((T)command, headers);
        }

        Task<object> ICommandHandlerBase.CommitAsync(ICommandDto command, Dictionary<string, string> headers)
        {
            return CommitAsync((T)command, headers);
        }

        Task<object> ICommandHandlerBase.RollbackAsync(ICommandDto command, Dictionary<string, string> headers)
        {
            return RollbackAsync((T)command, headers);
        }
    }
}
