using System.Threading.Tasks;
using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.Infrastructure.Transactions
{
    /// <summary>
    /// Begins, commits and rolls back the distributed transaction of the current context.
    /// </summary>
    public interface ITransactionController
    {
        Task<ITransaction> Begin(string description = null, int? timeoutSeconds = null);

        Task<ITransaction> Begin(ICommandDto dto, int? timeoutSeconds = null);

        Task Commit();

        Task CommitIfActive();

        Task Rollback();
    }
}
