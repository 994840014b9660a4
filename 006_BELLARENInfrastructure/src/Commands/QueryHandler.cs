using System.Collections.Generic;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Commands
{
    /// <summary>
    /// Wzorzec handlera zapytania typu T.
    /// </summary>
    public abstract class QueryHandler<T> : CommandHandler<T> where T : ICommandDto
    {
        public abstract Task<object> QueryAsync(T input, Dictionary<string, string> properties);

        public sealed override Task<object> InvokeAsync(T input, Dictionary<string, string> properties)
        {
            return QueryAsync(input, properties);
        }
    }
}
