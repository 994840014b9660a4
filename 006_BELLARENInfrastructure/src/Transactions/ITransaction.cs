using System;
using System.Threading.Tasks;

namespace BELLAREN.Infrastructure.Transactions
{
    /// <summary>
    /// A transaction begun by ITransactionController; disposing it without Commit rolls it back.
    /// </summary>
    public interface ITransaction : IDisposable
    {
        Task Commit();

        Task Rollback();

        Task ScheduleCommit();
    }
}
