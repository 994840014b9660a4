/*
 * Exposes a transaction's owner, queue and id as named context values, and always reports Message
 * as the action source. Both constructors copy plain values, so later changes to the source
 * transaction do not show up here.
 */
using System;
using BELLAREN.AppCommon.Transactions.Coordinator;
using BELLAREN.Infrastructure;
using JetBrains.Annotations;

class TransactionContextValues: IContextValuesProvider
{
    private readonly string _userName;
    private readonly string _queueId;
    private readonly string _transactionId;

    public TransactionContextValues([NotNull]ITransactionBase transaction)
    {
        _userName = transaction.TransactionOwner;
        _queueId = transaction.TransactionQueue;
        _transactionId = transaction.TransactionId;
    }

    /// <summary>
    /// This constructor leaves the transaction id null, so asking for that key returns null.
    /// </summary>
    public TransactionContextValues([NotNull]string userName, string queueId)
    {
        _userName = userName;
        _queueId = queueId;
    }

    public ActionSource ActionSource => ActionSource.Message;

    /// <summary>
    /// Answers the user-name, queue-id and transaction-id keys; every other name yields null.
    /// </summary>
    public string GetValue(string name)
    {
        // Names are matched with ordinal, case-sensitive string equality. The transaction-id key
        // is checked first.
        if (name == context.TransactionId)
        {
            return _transactionId;
        }
        if (name == ContextValuesNames.UserName)
        { 
            return _userName;
        }
        if (name == ContextValuesNames.QueueId)
        {
            return _queueId;
        }
        return null;
    }    

    public event EventHandler Disposed;

    /// <summary>
    /// Dispose only raises Disposed and holds nothing else, so each call raises the event again.
    /// </summary>
    public void Dispose() 
    {
        Disposed?.Invoke(this, EventArgs.Empty);
    }
}
