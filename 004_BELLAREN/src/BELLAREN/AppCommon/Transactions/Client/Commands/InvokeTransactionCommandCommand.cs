/*
 * Serializable request sent to the transaction-log command invoke route, carrying a logged command
 * and a command-type string. Host is taken from the logged command through
 * GetHostFromCommandOrMessageTransactionLog, so Command must be set before Host is read.
 */
using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Core.Transactions;
using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.AppCommon.Transactions.Client.Commands;

[HttpCommand("/transactions/transaction-log/invoke/command")]
[DataContract]
public class InvokeTransactionCommandCommand : TransactionCommandBase, ICommandHostOverride
{
    private CommandTransactionLog _command;
    
    [DataMember]
    public CommandTransactionLog Command
    {
        get => _command;
        set => _command = value;
    }

    private string _commandType;
    
    [DataMember]
    public string CommandType
    {
        get => _commandType;
        set => _commandType = value;
    }

    /// <inheritdoc/>
    public string Host => Command.GetHostFromCommandOrMessageTransactionLog();
}
