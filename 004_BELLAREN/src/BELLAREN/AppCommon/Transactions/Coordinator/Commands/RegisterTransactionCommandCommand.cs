#region using

using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Command to register common transaction log values, command type, and name in command type sent with command as command
   /// transaction log.
   /// </summary>
   [DataContract]
   [HttpCommand("/transactions/transaction-log/register/command")]
   public class RegisterTransactionCommandCommand : TransactionCommandBase
   {
      /// <summary>
      /// Carries the log built for one transactional command; it may be null, and nothing here
      /// checks it before sending.
      /// </summary>
      private CommandTransactionLog? _command;

      [DataMember]
      public CommandTransactionLog? Command
      {
         get => _command;
         set => _command = value;
      }
   }
}
