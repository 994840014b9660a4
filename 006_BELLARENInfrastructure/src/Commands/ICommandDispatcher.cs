using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Przekazuje komendę do jej handlera w bieżącym procesie.
    /// </summary>
    public interface ICommandDispatcher
    {
        Task<object> Handle(ICommandDto commandDto, Dictionary<string, string> headers = null);
    }
}
