/*
 * Holds failed transaction log sends in memory and retries them on a background loop that starts
 * in the constructor and wakes about once a second. Repeat picks the due entries and resends each
 * through a fresh container scope. On success the entry is dropped; on failure its next attempt is
 * pushed back. Dispose cancels the loop and waits a bounded time.
 */
using BELLAREN.AppCommon.Transactions.Coordinator;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.IoC;
using BELLAREN.Infrastructure.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal class TransactionLogRepeater : ITransactionLogInvokeRepeater, IDisposable
{
    private static ILogger Logger = LogManager.Get("Transaction");

    private readonly Task task;
    private readonly IContainerAccess container;
    private readonly object syncObj = new object();
    private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();

    private readonly HashSet<TransactionEntry> transactions = new HashSet<TransactionEntry>();

    public TransactionLogRepeater(IContainerAccess container)
    {
        this.container = container;
        this.task = Task.Run(Process);
    }

    public bool Add(object log, ITransactionBase transaction, string commandType)
    {
        lock (syncObj)
        {
            // Returns the HashSet result, so false means an equal entry was already held; the
            // context values are captured now so a later retry can restore them.
            return transactions.Add(new TransactionEntry
            {
                TransactionId = transaction.TransactionId,
                TransactionDate = transaction.TransactionDate,
                TransactionTimeout = transaction.TransactionTimeout,
                TransactionOwner = transaction.TransactionOwner,
                TransactionQueue = transaction.TransactionQueue,
                TransactionDescription = transaction.TransactionDescription,
                Log = log,
                CommandType = commandType,
                ContextValuesProvider = new TransactionContextValues(transaction)
            });
        }
    }

    public void Dispose()
    {
        cancellationTokenSource.Cancel();
        try
        {
            // Waits at most 10 seconds, and any exception from the wait is swallowed so disposal
            // itself does not throw.
            task.Wait(10000);
        }
        catch { }
    }

    private void Process()
    {
        while (!cancellationTokenSource.Token.IsCancellationRequested)
        {
            try
            {
                Repeat();
                // A cancellation during the delay surfaces as an exception caught below, after
                // which the loop condition ends the loop.
                Task.Delay(1000, cancellationTokenSource.Token).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, ex.Message);
            }
        }
    }

    private void Repeat()
    {
        var du = DateTime.UtcNow;

        List<TransactionEntry> tries;

        lock (syncObj)
            tries = transactions.Where(a => !a.NextTry.HasValue || a.NextTry.Value < du).ToList();

        if (!tries.Any())
            return;

        foreach (var transaction in tries)
        {
            if (cancellationTokenSource.Token.IsCancellationRequested)
                return;

            try
            {
                Repeat(transaction).GetAwaiter().GetResult();
            }
            catch
            {
                // Backoff triples the interval in seconds, capped at one hour: for example, 10
                // becomes 30, 90, 270, 810 and 2430, then 3600 instead of 7290.
                transaction.TryInterval = transaction.TryInterval * 3 > 3600 ? 3600 : transaction.TryInterval * 3;
                transaction.NextTry = DateTime.UtcNow.AddSeconds(transaction.TryInterval);
                continue;
            }
            finally
            {
                transaction.TryCount = transaction.TryCount + 1;
            }

            // Reached only on success, because the catch continues; TryCount has already grown for
            // both outcomes.
            lock (syncObj)
                transactions.Remove(transaction);
        }
    }

    private async Task Repeat(TransactionEntry transaction)
    {
        using var scope = container.Container.CreateScope();
        // The stored values are set in the new scope before the invoker is resolved, so services
        // from this scope see the stored transaction's values.
        scope.Resolve<IContextProvider>().Set(transaction.ContextValuesProvider);

        await scope.Resolve<ITransactionLogInvoker>().Resend(transaction);
    }

}
