/*
 * Read-only view of a transaction's identifying data, such as its id, queue, owner and date. The
 * timeout is nullable, so a transaction may carry none.
 */
using System;

namespace BELLAREN.AppCommon.Transactions.Coordinator
{
    public interface ITransactionBase
    {
        string TransactionDescription { get; }
        string TransactionId { get; }
        string TransactionQueue { get; }
        DateTime TransactionDate { get; }
        int? TransactionTimeout { get; }
        string TransactionOwner { get; }
    }
}
