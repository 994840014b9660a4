/*
 * Implements the same ITransaction and IDisposable contracts as CoordinatedTransaction, but each
 * call returns an already completed task and nothing happens.
 */
#region using

using System;
using System.Threading.Tasks;
using BELLAREN.Infrastructure.Transactions;

#endregion

/// <summary>
/// Transaction whose operations do nothing.
/// </summary>
internal class NullTransaction : ITransaction, IDisposable
{
   public Task Commit()
   {
       return Task.CompletedTask;
   }

   public Task Rollback()
   {
       return Task.CompletedTask;
   }

   public Task ScheduleCommit()
   {
       return Task.CompletedTask;
   }

   #region IDisposable Members

   public void Dispose()
   {
   }
   #endregion
}
