#region using

using System.Runtime.Serialization;
using BELLAREN.Infrastructure.Commands;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Command to expire transaction.
   /// </summary>
   [DataContract]
   [HttpCommand("/transactions/transaction/expire")]
   public class ExpireTransactionCommand: CommandDtoBase
   {
   }
}
