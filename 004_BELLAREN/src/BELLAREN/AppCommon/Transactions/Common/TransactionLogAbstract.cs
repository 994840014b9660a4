/*
 * Holds the values shared by the command and repositories transaction logs: transaction id, date,
 * timeout, owner and queue, PodmiotId, UzytkownikId, a command id, a creation time,
 * IdPodmiotWlascicielBiznesowy, a Command string and a service name. Each value is a plain get/set
 * pair with no validation. Date and timeout are kept as strings, so any parsing happens where they
 * are read. Only Command and TransactionCommandServiceName carry DataMember, and only the first
 * eight properties are virtual, so derived logs can override just those.
 */
#region using

using System;
using System.Runtime.Serialization;

#endregion

namespace BELLAREN.AppCommon.Transactions.Common
{
   /// <summary>
   /// Represents abstract database transaction log.
   /// </summary>
   public abstract class TransactionLogAbstract
   {
       /// <summary>
       /// Protected and empty, so an instance exists only through a derived log, and every field
       /// starts unset.
       /// </summary>
       protected TransactionLogAbstract()
       {
       }

       private string? _transactionDate;
       private string? _transactionTimeout;
       private string? _transactionId;
       private string? _transactionOwner;
       private string? _transactionQueue;
       private string? _podmiotId;
       private string? _uzytkownikId;
       private string? _commandId;
       /// <summary>
       /// A value type, unlike the string fields. When never assigned, it reads as
       /// default(DateTime), which is DateTime.MinValue, rather than null.
       /// </summary>
       private DateTime _dataUtworzenia;
       private string? _idPodmiotWlascicielBiznesowy;
       private string? _command;
       private string? _transactionCommandServiceName;

      public virtual string? TransactionDate
      {
         get => _transactionDate;
         set => _transactionDate = value;
      }

      public virtual string? TransactionTimeout
      {
         get => _transactionTimeout;
         set => _transactionTimeout = value;
      }

      public virtual string? TransactionId
      {
         get => _transactionId;
         set => _transactionId = value;
      }

      public virtual string? TransactionOwner
      {
         get => _transactionOwner;
         set => _transactionOwner = value;
      }

      public virtual string? TransactionQueue
      {
         get => _transactionQueue;
         set => _transactionQueue = value;
      }

      public virtual string? PodmiotId
      {
         get => _podmiotId;
         set => _podmiotId = value;
      }

      public virtual string? UzytkownikId
      {
         get => _uzytkownikId;
         set => _uzytkownikId = value;
      }

      public virtual string? CommandId
      {
         get => _commandId;
         set => _commandId = value;
      }


      public DateTime DataUtworzenia
      {
         get => _dataUtworzenia;
         set => _dataUtworzenia = value;
      }

      public string? IdPodmiotWlascicielBiznesowy
      {
         get => _idPodmiotWlascicielBiznesowy;
         set => _idPodmiotWlascicielBiznesowy = value;
      }
      
      [DataMember] 
      public string? Command
      {
         get => _command;
         set => _command = value;
      }

      [DataMember]
      public string? TransactionCommandServiceName
      {
         get => _transactionCommandServiceName;
         set => _transactionCommandServiceName = value;
      }
   }
}
