/*
 * Sends a transaction's recorded logs through the command gateway, using one gateway command per
 * log kind, and records the outcome of each. Send walks all logs of a transaction and hands each
 * failing log to the repeater rather than throwing. Resend retries a single stored entry and
 * rethrows on failure. Both paths end in LogTransaction, which writes one info entry listing the
 * outcomes.
 */
using BELLAREN.AppCommon.Transactions.Client.Commands;
using BELLAREN.AppCommon.Transactions.Common;
using BELLAREN.AppCommon.Transactions.Coordinator;
using BELLAREN.Infrastructure.Commands;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

internal class TransactionLogInvoker : ITransactionLogInvoker
{
    private static ILogger Logger = LogManager.Get("Bellaren.Transactions");

    private readonly ICommandGateway commandGateway;
    private readonly ITransactionLogInvokeRepeater failedLogInvokeRepeater;

    public TransactionLogInvoker(ITransactionLogInvokeRepeater failedLogInvokeRepeater, ICommandGateway commandGateway)
    {
        this.failedLogInvokeRepeater = failedLogInvokeRepeater;
        this.commandGateway = commandGateway;
    }

    public async Task Resend(TransactionEntry transaction)
    {
        var logsExecuted = new List<LogExecutionDto>();
        try
        {
            // A success is recorded inside the inner Send; the catch adds the failure record, and
            // the finally logs either outcome with SendingState set.
            await Send(transaction.Log, transaction.CommandType, logsExecuted);
        }
        catch (Exception ex)
        {
            Logger?.Error(ex, ex.Message);
            logsExecuted.Add(new LogExecutionDto(transaction.Log, transaction.CommandType, false));
            // Rethrowing lets the caller see the failure; the repeater relies on this to schedule
            // a later attempt.
            throw;
        }
        finally
        {
            LogTransaction(logsExecuted, transaction, transaction.CommandType, false, true);
        }
    }

    public async Task Send(Transaction transaction, string commandType)
    {
        var logsExecuted = new List<LogExecutionDto>();
        // Logs are sorted by their runtime type using TransactionLogComparer before any of them is
        // sent.
        var orderedLogs = transaction.Logs.OrderBy(a => a.GetType(), TransactionLogComparer.Comparer).ToList();
        foreach (var log in orderedLogs)
        {
            try
            {
                await Send(log, commandType, logsExecuted);
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, ex.Message);
                // A failed log is queued for retry and the loop goes on, so one failure does not
                // stop the remaining logs and send failures are not rethrown to the caller.
                failedLogInvokeRepeater.Add(log, transaction, commandType);
                logsExecuted.Add(new LogExecutionDto(log, commandType, false));
            }
        }

        // The Expired flag is set only when the transaction is in the EXPIRING state.
        LogTransaction(logsExecuted, transaction, commandType, transaction.State == TransactionState.EXPIRING, false);
    }

    private async Task Send(object log, string commandType, List<LogExecutionDto> logsExecuted)
    {
        // An entry is appended only after its send completes; a log of any other type is logged as
        // an error and leaves no entry.
        switch (log)
        {
            case CommandTransactionLog command:
                await SendCommand(command, commandType);
                logsExecuted.Add(new LogExecutionDto(command, commandType));
                break;

            case RepositoriesTransactionLog repository:
                await SendRepository(repository, commandType);
                logsExecuted.Add(new LogExecutionDto(repository, commandType));
                break;

            case MessageTransactionLog message:
                await SendMessage(message, commandType);
                logsExecuted.Add(new LogExecutionDto(message, commandType));
                break;

            default:
                Logger?.Error("Received transaction log of non-supporting type.");
                break;
        }
    }

    private Task SendCommand(CommandTransactionLog command, string commandType)
        => commandGateway.Send(new InvokeTransactionCommandCommand { Command = command, CommandType = commandType });

    private Task SendRepository(RepositoriesTransactionLog repository, string commandType)
        => commandGateway.Send(new InvokeTransactionRepositoriesCommand { Repository = repository, CommandType = commandType });

    private Task SendMessage(MessageTransactionLog message, string commandType)
    {
        // Message logs are forwarded only on commit; for any other command type nothing is sent,
        // yet the caller still records the log as executed.
        if (commandType == TransactionLogHeaders.COMMIT)
            return commandGateway.Send(new InvokeTransactionMessageCommand { Message = message });

        return Task.CompletedTask;
    }

    private void LogTransaction(List<LogExecutionDto> logs, ITransactionBase transaction, string commandType, bool expired, bool sendingState)
    {
        // The command type and the whole outcome list are attached as structured fields of a
        // single info entry rather than one entry per log.
        var logger = Logger?
            .ForContent("CommandType", commandType)
            .ForObject("Logs", logs);

        if (expired)
        {
            logger = logger.ForContent("Expired", true);
        }

        if (sendingState)
        {
            logger = logger.ForContent("SendingState", true);
        }

        logger.Info("Executed transaction logs");
    }
}
