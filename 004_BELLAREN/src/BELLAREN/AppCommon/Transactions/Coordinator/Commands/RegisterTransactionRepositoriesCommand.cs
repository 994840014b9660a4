#region using

using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Command to register common transaction log values and repositories names sent with entities as repository transaction
   /// log.
   /// </summary>
   [DataContract]
   [HttpCommand("/transactions/transaction-log/register/repositories")]
   public class RegisterTransactionRepositoriesCommand : TransactionCommandBase
   {
      /// <summary>
      /// Carries the repository log; it may be null, and nothing here checks it before sending.
      /// </summary>
      private RepositoriesTransactionLog? _command;

      [DataMember]
      public RepositoriesTransactionLog? Command
      {
         get => _command;
         set => _command = value;
      }
   }
}
