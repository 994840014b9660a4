/*
 * Serializable request sent to the transaction-log repositories invoke route, naming the
 * repositories to act on and whether to commit or roll them back. Host is taken from the
 * repository log.
 */
using System.Runtime.Serialization;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.Core.Transactions;
using BELLAREN.Infrastructure.Commands;

namespace BELLAREN.AppCommon.Transactions.Client.Commands;

[HttpCommand("/transactions/transaction-log/invoke/repositories")]
[DataContract]
public class InvokeTransactionRepositoriesCommand : TransactionCommandBase, ICommandHostOverride
{
    private RepositoriesTransactionLog  _repository;
    
    [DataMember]
    public RepositoriesTransactionLog Repository
    {
        get => _repository;
        set => _repository = value;
    }

    /// <summary>
    /// The repositories handler accepts only TransactionCommandTypes.Commit or Rollback here and
    /// throws ArgumentOutOfRangeException for any other value.
    /// </summary>
    private string _commandType;
    
    [DataMember]
    public string CommandType
    {
        get => _commandType;
        set => _commandType = value;
    }

    /// <inheritdoc/>
    public string Host => Repository.GetHostFromCommandOrMessageTransactionLog();
}
