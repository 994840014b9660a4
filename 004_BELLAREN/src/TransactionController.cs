/*
 * Starts, commits and rolls back transactions by keeping their state in the ambient context values
 * from the context provider. Begin stamps a new id, group, timeout, host and date into the context
 * and logs a BeginTransactionCommand. A call made while a transaction is already running gets a
 * NullTransaction instead. Commit and Rollback send their command through the command gateway only
 * while an id is present, and then clear the transaction keys.
 */
using BELLAREN.AppCommon.Commands;
using BELLAREN.AppCommon.Hosts;
using BELLAREN.AppCommon.Transactions;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.AppCommon.Transactions.Coordinator.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Transactions;
using System;
using System.Threading.Tasks;

internal class TransactionController : ITransactionController
{
    private readonly IContextProvider _contextProvider;
    private readonly ITransactionLog _transactionLog;
    private readonly ICommandGateway _commandGateway;
    private readonly ITextNormalizer _groupResolver;
    private readonly IClock _clock;
    private readonly IServiceIdentity _serviceIdentity;

    public TransactionController(
        IContextProvider contextProvider,
        ITransactionLog transactionLog,
        ICommandGateway commandGateway,
        ITextNormalizer groupResolver,
        IClock clock,
        IServiceIdentity serviceIdentity)
    {
        _contextProvider = contextProvider;
        _transactionLog = transactionLog;
        _commandGateway = commandGateway;
        _groupResolver = groupResolver;
        _clock = clock;
        _serviceIdentity = serviceIdentity;
    }
    
    public async Task<ITransaction> Begin(string description = null, int? timeoutSeconds = null)
    {
        var dto = _contextProvider.Get();
        // A non-blank id already in the context means a transaction is running; the caller gets a
        // NullTransaction, and no context values or log entries are written.
        if (!string.IsNullOrWhiteSpace(dto.GetValue(context.TransactionId)))
            return new NullTransaction();
        var transactionId = Guid.NewGuid();
        var transactionIdString = transactionId.ToString(dataFormats.Guid);
        // The group is derived from the id text, so it stays fixed for the life of the
        // transaction.
        var transactionGroup = _groupResolver.Normalize(transactionIdString);

        var transactionDate = _clock.UtcNow;
        var transactionDateText = transactionDate.ToString(dataFormats.DateTime);

        // Values are written only when the context exposes IContextValuesProviderAccess; a context
        // without it keeps no id, so a later Commit or Rollback finds none and sends nothing.
        if (dto is IContextValuesProviderAccess intputAccess)
        {
            intputAccess.SetValue(context.TransactionId, transactionIdString);   
        }

        if (dto is IContextValuesProviderAccess outputAccess)
        {
            outputAccess?.SetValue(context.TransactionGroup, transactionGroup);
            outputAccess?.SetValue(context.TransactionTimeoutSeconds, timeoutSeconds?.ToString());

            outputAccess?.SetValue(context.HostName, _serviceIdentity.UniqueServiceId);
            outputAccess?.SetValue(context.TransactionDate, transactionDateText);
        }


        await _transactionLog.RegisterCommand(new BeginTransactionCommand
        {
            Description = description
        });


        return new CoordinatedTransaction(this);
    }

    public async Task<ITransaction> Begin(ICommandDto dto, int? timeoutSeconds = null)
    {
        // Runs the description-less Begin first and then logs the given command; if a transaction
        // was already running, the command is still logged and a NullTransaction is returned.
        var transaction = await Begin((string)null, timeoutSeconds);

        await _transactionLog.RegisterCommand(dto);

        return transaction;
    }

    public async Task Commit()
    {
        await SendTransactionCommand(new CommitTransactionCommand());

        ClearTransactionContext();
    }

    /// <summary>
    /// Unlike Commit, this only registers a CommitTransactionCommand in the transaction log, sends
    /// nothing through the gateway and leaves the context as it is; with no id it completes at
    /// once.
    /// </summary>
    public Task CommitIfActive()
    {
        var providerAccess = _contextProvider.Get();

        var transactionId = providerAccess.GetValue(context.TransactionId);
        var transactionCreated = providerAccess.GetValue(context.TransactionCreated);

        if (!string.IsNullOrWhiteSpace(transactionId))
            return _transactionLog.RegisterCommand(new CommitTransactionCommand());
        else
            return Task.CompletedTask;
    }


    public async Task Rollback()
    {
        await SendTransactionCommand(new RollbackTransactionCommand());
        
        ClearTransactionContext();
    }

    private async Task SendTransactionCommand<T>(T command)
        where T : TransactionCommandBase
    {
        var providerAccess = _contextProvider.Get();

        var commandId = providerAccess.GetValue(context.TransactionId);
        var transactionCreated = providerAccess.GetValue(context.TransactionCreated);

        // The command is sent only inside a transaction (Begin stamps its id); without one, Commit
        // and Rollback send nothing but still clear the context.
        if (!string.IsNullOrWhiteSpace(commandId))
            await _commandGateway.Send(command);
    }

    /// <summary>
    /// Resets the owner, group and id keys plus the lock, user messages, session identifier and one
    /// table-defined key to null; a context without IContextValuesProviderAccess is left untouched.
    /// </summary>
    private void ClearTransactionContext()
    {
        if (_contextProvider.Get() is not IContextValuesProviderAccess providerAccess)
            return;

        providerAccess.SetValue(context.TransactionOwner, null);
        providerAccess.SetValue(context.TransactionGroup, null);
        providerAccess.SetValue(context.TransactionId, null);

        providerAccess.SetValue(context.Lock, null);
        providerAccess.SetValue(context.UserMessages, null);
        providerAccess.SetValue(context.SessionIdentifier, null);
        providerAccess.SetValue(StringTable.GetString(16634), null);
    }
}
