/*
 * Carries the shared transaction log fields plus a list of entity type names and a host.
 * TransactionLogRegistrar.RegisterDomain sends it inside RegisterTransactionRepositoriesCommand.
 */
#region using

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace BELLAREN.AppCommon.Transactions.Common
{
   /// <summary>
   /// Transaction log for persistence layer.
   /// </summary>
   public class RepositoriesTransactionLog : TransactionLogAbstract
   {
      private List<string>? _transactionEntityName;
      private string? _host;

      [DataMember]
      public List<string>? TransactionEntityFullType
      {
         // The property and its field have different names but hold the same list, which may be
         // null as well as empty.
         get => _transactionEntityName;
         set => _transactionEntityName = value;
      }

      [DataMember]
      public string? Host
      {
         get => _host;
         set => _host = value;
      }
   }
}
