#region using

using BELLAREN.Infrastructure;

#endregion

namespace BELLAREN.AppCommon.Transactions.Coordinator.Commands
{
   /// <summary>
   /// Shared infrastructure name for transaction engine.
   /// </summary>
   public class TransactionsServiceName
      : ICommandsServiceName
   {
      public string Name
      {
         get
         {
            // The service name comes from the string table on every read, not from a cached field.
            return StringTable.GetString(31826);
         }
      }
   }
}
