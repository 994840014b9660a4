/*
 * Serializable request sent to the transaction-log message invoke route, carrying one logged
 * message. Unlike the command and repository requests it has no command type, and its Host is
 * taken from the message log.
 */
using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Core.Transactions;
using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.AppCommon.Transactions.Client.Commands;

[HttpCommand("/transactions/transaction-log/invoke/message")]
[DataContract]
public class InvokeTransactionMessageCommand : TransactionCommandBase, ICommandHostOverride
{
    private MessageTransactionLog _message;
    
    [DataMember]
    public MessageTransactionLog Message
    {
        get => _message;
        set => _message = value;
    }

    /// <inheritdoc/>
    public string Host => Message.GetHostFromCommandOrMessageTransactionLog();
}
