/*
 * Carries the shared transaction log fields from TransactionLogAbstract plus a command's full type
 * name and a host string. RegisterTransactionCommandCommand sends it, and
 * TransactionLogContextValues reads and updates it.
 */
#region using

using System.Runtime.Serialization;

#endregion

namespace BELLAREN.AppCommon.Transactions.Common
{
   /// <summary>
   /// Transaction log for command inside commands gateway.
   /// </summary>
   public class CommandTransactionLog: TransactionLogAbstract
   {
      private string? _transactionCommandFullType;
      private string? _host;

      [DataMember]
      public string? TransactionCommandFullType
      {
         get => _transactionCommandFullType;
         set => _transactionCommandFullType = value;
      }

      [DataMember]
      public string? Host
      {
         get => _host;
         set => _host = value;
      }
   }
}
