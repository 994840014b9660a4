/*
 * Mutable property bag with a transaction's identity fields, one log object, its context provider
 * and command type, and the fields for scheduling retries.
 */
using System;
using BELLAREN.Infrastructure;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public  class TransactionEntry : ITransactionBase
    {
        public  string TransactionDescription { get; set; }
        public  string TransactionId { get; set; }
        public  string TransactionQueue { get; set; }
        public  DateTime TransactionDate { get; set; }
        public  int? TransactionTimeout { get; set; }
        public  string TransactionOwner { get; set; }
        public  object Log { get; set; }
        public  IContextValuesProvider ContextValuesProvider { get; set; }
        public  string CommandType { get; set; }
        public  DateTime? NextTry { get; set; }
        /// <summary>
        /// Retry scheduling starts with an interval of 1 and a count of 0. NextTry stays null until
        /// it is set.
        /// </summary>
        public  int  TryInterval { get; set; } = 1;
        public  int  TryCount { get; set; } = 0;

    }
}
