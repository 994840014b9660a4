using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Handler komendy widziany bez typu komendy; InvokeAsync zwraca Task&lt;object&gt;.
    /// </summary>
    public interface ICommandHandlerBase
    {
        Task InvokeAsync(ICommandDto command, Dictionary<string, string> headers);

        Task<object> CommitAsync(ICommandDto command, Dictionary<string, string> headers);

        Task<object> RollbackAsync(ICommandDto command, Dictionary<string, string> headers);
    }
}
