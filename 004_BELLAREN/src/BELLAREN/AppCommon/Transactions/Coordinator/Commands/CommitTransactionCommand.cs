#region using

using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Command to commit transaction.
   /// </summary>
   [DataContract]
   [HttpCommand("/transactions/transaction/commit")]
   public class CommitTransactionCommand: TransactionCommandBase
   {
   }
}
