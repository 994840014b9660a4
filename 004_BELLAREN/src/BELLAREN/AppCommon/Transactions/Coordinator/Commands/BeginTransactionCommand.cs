/*
 * Defines the command that starts a transaction, bound by HttpCommand to the begin route and
 * carrying an optional description. Because it derives from TransactionCommandBase,
 * TransactionLogRegistrar sends it as-is instead of wrapping it.
 */
#region using

using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Command staring new transaction.
   /// </summary>
   [DataContract]
   [HttpCommand("/transactions/transaction/begin")]
   public class BeginTransactionCommand : TransactionCommandBase
   {
      private string? _description;
      [DataMember]
      public string? Description
      {
         get => _description;
         set => _description = value;
      }
   }
}
