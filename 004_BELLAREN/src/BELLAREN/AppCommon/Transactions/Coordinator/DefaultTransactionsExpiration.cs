/*
 * Runs a background loop that expires transactions still in state NEW once they outlive their own
 * timeout or a configured default, provided the default interval is positive. StartAsync reads the
 * interval setting, resolves the clock, container scope and transaction store, and starts
 * ExpireTransactions on the thread pool. Each pass loads the stored transactions, picks the
 * overdue NEW ones and sends an ExpireTransactionCommand for each in its own scope, then sleeps
 * one second. Stop cancels the shared token and waits up to five seconds for the loop, and
 * DisposeImpl just calls Stop.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BELLAREN.AppCommon.Transactions.Coordinator.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;

namespace BELLAREN.AppCommon.Transactions.Coordinator;

public class DefaultTransactionsExpiration: StartupModuleBase
{
    public override string Name => nameof(DefaultTransactionsExpiration);

    public override async Task StartAsync(IStartupContext context)
    {
        var cloudSetting = await context.Container.Resolve<Infrastructure.Configuration.IServiceConfiguration>().GetSetting(Constants.rc_Settings_ExpiresNotStartedTransactionsIntervalAfterSeconds);
        var setting = cloudSetting?.GetValue();
        // A missing, blank or non-numeric setting keeps the 10-second default.
        if (!string.IsNullOrWhiteSpace(setting) && int.TryParse(setting, out var iv))
        {
            _expiresNotStartedTransactionsAfterSeconds = iv;
        }
        
        // Zero or a negative value disables expiry: nothing is resolved and no task starts, so
        // Stop meets null fields, which its null-conditional calls tolerate.
        if (_expiresNotStartedTransactionsAfterSeconds > 0)
        {
            _clock = context.Container.Resolve<Infrastructure.IClock>();
            _scope = context.Container.Resolve<IContainerScope>();
            _repository = context.Container.Resolve<ITransactionStore>();
            _cancellationTokenSource = new CancellationTokenSource();
            _task = Task.Run(ExpireTransactions);
        }
    }

    public override void Stop()
    {
        try
        {
            _cancellationTokenSource?.Cancel();
            // When cancellation interrupts the one-second delay, the loop ends by throwing, so
            // Wait rethrows; the empty catch absorbs that during shutdown.
            _task?.Wait(5000);
        }
        catch
        {
        }
    }

    public override void DisposeImpl()
    {
        Stop();
    }

    private void ExpireTransactions()
    {
        while (!_cancellationTokenSource.IsCancellationRequested)
        {
            try
            {
                var utcNow = _clock.UtcNow;
                var transactions = _repository.GetAll().GetAwaiter().GetResult().ToList();
                // A transaction's own TransactionTimeout overrides the default, and the comparison
                // is strict. With the default of 10, one created 12 s ago expires, but with
                // TransactionTimeout 30 it stays.
                var tranToExpire = transactions.Where(o => o.State == TransactionState.NEW &&
                                                           (utcNow - o.DataUtworzenia).TotalSeconds > (o.TransactionTimeout ?? _expiresNotStartedTransactionsAfterSeconds)).ToList();

                foreach (var transaction in tranToExpire)
                {
                    // Checked between commands so Stop need not wait for a long batch to finish.
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    try
                    {
                        // A fresh scope per transaction keeps the context set below confined to
                        // that one command.
                        using (var scope = _scope.CreateScope())
                        {
                            var transactionContext = new TransactionContextValues(transaction);
                            // ExpireTransactionCommand is created empty, so the transaction it
                            // applies to reaches the command only through this context, which must
                            // be set before Send.
                            scope.Resolve<Infrastructure.IContextProvider>().Set(transactionContext);
                            scope.Resolve<Infrastructure.Commands.ICommandGateway>().Send(new ExpireTransactionCommand()).GetAwaiter().GetResult();
                        }
                    }
                    catch (Exception pe)
                    {
                        // One failing transaction is logged with its id and state, and the loop
                        // moves on to the next.
                        _log.ForContent("Transaction", transaction.TransactionId).ForContent("Status", transaction.State).Error(pe, pe.Message);
                    }
                }
            }
            catch(Exception e)
            {
                // A failure while loading or filtering is logged as a warning and the whole pass
                // is retried after the delay.
                _log.Warn(e, e.Message);
            }
            
            // Cancelling the token during this delay throws out of the while loop, ending the
            // task.
            Task.Delay(1000, _cancellationTokenSource.Token).GetAwaiter().GetResult();
        }
    }

    private Task _task;
    private Infrastructure.IClock _clock;
    private IContainerScope _scope;
    private ITransactionStore _repository;
    private CancellationTokenSource _cancellationTokenSource;

    private static readonly BELLAREN.Infrastructure.Logging.ILogger _log = BELLAREN.Infrastructure.Logging.LogManager.Get("TransactionExpire");
    /// <summary>
    /// Value in seconds; a numeric setting read in StartAsync replaces it.
    /// </summary>
    private int _expiresNotStartedTransactionsAfterSeconds = 10;
}
