/*
 * Describes a sent message for the transaction log as a full type name, a raw byte body and a
 * host. Unlike the other logs, it does not derive from TransactionLogAbstract, so it carries none
 * of the shared transaction fields.
 */
#region using

using System.Runtime.Serialization;

#endregion

namespace BELLAREN.AppCommon.Transactions.Common
{
   /// <summary>
   /// Transaction log form sended message.
   /// </summary>
   [DataContract]
   public class MessageTransactionLog
   {
      private string?   _fullType;
      private byte[]?  _body;
      private string?  _host;

      [DataMember]
      public string? FullType
      {
         get => _fullType;
         set => _fullType = value;
      }

      [DataMember]
      public byte[]? Body
      {
         get => _body;
         set => _body = value;
      }

      [DataMember]
      public string? Host
      {
         get => _host;
         set => _host = value;
      }
   }
}
