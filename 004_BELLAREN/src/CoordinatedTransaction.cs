/*
 * Implements ITransaction by forwarding each operation to TransactionControllerActions with the
 * held controller, and rolls back when disposed. ScheduleCommit goes through CommitIfActive rather
 * than Commit.
 */
#region using

using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Transactions;

#endregion

/// <summary>
/// Transaction whose operations are delegated to the transaction controller. Rolls back when disposed.
/// </summary>
internal class CoordinatedTransaction : ITransaction, IDisposable
{
   private readonly TransactionController _controller;

   public CoordinatedTransaction(TransactionController controller)
   {
      _controller = controller;
   }

   public Task Commit()
   {
       return TransactionControllerActions.Commit(_controller);
   }

   public Task Rollback()
   {
       return TransactionControllerActions.Rollback(_controller);
   }

   public Task ScheduleCommit()
   {
       return TransactionControllerActions.CommitIfActive(_controller);
   }

   #region IDisposable Members

   /// <summary>
   /// Issues a rollback on every dispose, even after a commit. The returned task is not awaited, so
   /// Dispose returns before the rollback finishes.
   /// </summary>
   public void Dispose()
   {
      Rollback();
   }
   #endregion
}
