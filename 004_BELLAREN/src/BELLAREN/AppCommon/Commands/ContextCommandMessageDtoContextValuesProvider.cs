/*
 * Exposes a message DTO's command and transaction fields as string context values keyed by short
 * codes. Any other key is looked up in the DTO's additional key/value pairs and then in the
 * message context. Writes go back into the DTO only for transaction keys, so later reads through
 * this provider see them. Dispose only raises Disposed, which ContextProvider uses to pop the
 * provider off its stack.
 */
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BELLAREN.AppCommon.Commands;

public class ContextCommandMessageDtoContextValuesProvider : IContextValuesProvider, IDisposable, IContextValuesProviderAccess
{
    private readonly MessageBaseDto context;
    private readonly IMessageContext messageContext;

    /// <summary>
    /// Create new instance ContextCommandMessageDtoContextValuesProvider.
    /// </summary>
    public ContextCommandMessageDtoContextValuesProvider(
        MessageBaseDto context,
        IMessageContext messageContext)
    {
        this.context = context;
        this.messageContext = messageContext;
    }

    public ActionSource ActionSource => ActionSource.Message;

    /// <summary>
    /// Get context value by key
    /// </summary>
    /// <param name="key">Key</param>
    public string GetValue(string key)
    {
        switch (key)
        {
            case "CID":
                return this.context.CommandId;
            case "PID":
                return this.context.PodmiotId;
            case "UID":
                return this.context.UzytkownikId;
            case "TID":
                return this.context.TransactionId;
            case "TRC":
                return this.context.TransactionCommand;
            case "TRO":
                return this.context.TransactionOwner;
            case "TRD":
                return this.context.TransactionDate;
            case "TRQ":
                return this.context.TransactionQueue;
            case "TRT":
                // TRT is the only non-string field, and a missing timeout reads as null rather
                // than as an empty string.
                int? transactionTimeout = this.context.TransactionTimeout;
                if (!transactionTimeout.HasValue)
                    return null;
                return transactionTimeout.Value.ToString();
            default:
                KeyValuePair<string, string>[] additionalData = this.context.AdditionalData;
                // FirstOrDefault over KeyValuePair structs returns a default pair with a null Key
                // when nothing matches, so a null Key below means "not found"; a null array gives
                // a null nullable.
                KeyValuePair<string, string>? nullable = additionalData != null ? additionalData.FirstOrDefault(x => x.Key == key) : null;
                // A matched pair's value wins even when that value is null; otherwise the message
                // context is asked, and a missing message context yields null.
                return nullable?.Key != null ? nullable.Value.Value : this.messageContext?.GetValue(key);
        }
    }

    /// <summary>
    /// Set key value
    /// </summary>
    public void SetValue(string key, string value)
    {
        // Only the six transaction keys are writable; CID, PID, UID and unknown keys are ignored
        // without error.
        switch (key)
        {
            case "TID":
                this.context.TransactionId = value;
                break;
            case "TRD":
                this.context.TransactionDate = value;
                break;
            case "TRO":
                this.context.TransactionOwner = value;
                break;
            case "TRT":
                // A blank timeout leaves the stored timeout unchanged rather than clearing it, and
                // non-numeric text makes int.Parse throw FormatException.
                if (string.IsNullOrWhiteSpace(value))
                    break;
                this.context.TransactionTimeout = int.Parse(value);
                break;
            case "TRQ":
                this.context.TransactionQueue = value;
                break;
            case "TRC":
                this.context.TransactionCommand = value;
                break;
            default:
                break;
        }
    }

    public event EventHandler Disposed;

    /// <summary>
    /// Dispose object
    /// </summary>
    public void Dispose()
    {
        this.Disposed?.Invoke(this, EventArgs.Empty);
    }
}
