#region using

using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Command to register common transaction log values, and serialized message sent with message as message transaction log.
   /// </summary>
   [DataContract]
   [HttpCommand("/transactions/transaction-log/register/message")]
   public class RegisterTransactionMessageCommand: TransactionCommandBase
   {
      /// <summary>
      /// Carries the log built for one sent message; it may be null, and nothing here checks it
      /// before sending.
      /// </summary>
      private MessageTransactionLog? _message;

      [DataMember]
      public MessageTransactionLog? Message
      {
         get => _message;
         set => _message = value;
      }
   }
}
