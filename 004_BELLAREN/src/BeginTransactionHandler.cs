/*
 * Handles a begin-transaction command by persisting a new transaction record built from the
 * ambient context, the clock and the command's description, then returns the command itself as the
 * result.
 */
using BELLAREN.AppCommon.Transactions.Coordinator;
using BELLAREN.AppCommon.Transactions.Coordinator.Commands;
using BELLAREN.Infrastructure;
using BELLAREN.Infrastructure.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

internal class BeginTransactionHandler : CommandHandler<BeginTransactionCommand>
{
    private readonly IClock clock;
    private readonly IContext context;
    private readonly ITransactionStore transactionStore;

    public BeginTransactionHandler(IClock clock, IContext context, ITransactionStore transactionStore)
    {
        this.clock = clock;
        this.context = context;
        this.transactionStore = transactionStore;
    }

    public async override Task<object> InvokeAsync(BeginTransactionCommand command, Dictionary<string, string> customHeaders)
    {
        await transactionStore.Persist(new Transaction(
            this.context.TransactionId, this.context.TransactionQueue,
            this.context.TransactionDate ?? this.clock.UtcNow, this.context.TransactionOwner, this.clock.UtcNow, this.context.PodmiotId,
            command.Description, this.context.TransactionTimeout));
        return command;
    }
}
